/*
 * Queries WMI's Win32_PhysicalMemory once, inside the RamInfo constructor, and turns each returned
 * module into a StickInfo. Each StickInfo carries labelled display strings and the raw type code
 * and speeds. Module capacities are summed as the loop runs, and the total is formatted into
 * Capacity once the loop ends. Nothing is re-queried afterwards, so the results show the memory
 * installed when the object was built.
 */
using System;
using System.Collections.Generic;
using System.Management;
namespace Hardware;
    public class RamInfo
    {
        public List<StickInfo> RamModules { get; private set; } = new();
        public string Capacity { get; private set; }

        public RamInfo()
        {
            // The searcher and collection are disposed when the constructor returns, and each
            // module is disposed at the end of its loop pass.
            using var searcher = new ManagementObjectSearcher("SELECT * FROM Win32_PhysicalMemory");
            using ManagementObjectCollection modules = searcher.Get();

            // A 1-based counter that follows enumeration order, independent of the physical slot
            // reported in DeviceLocator.
            int ramStickId=0;
            double TotalRamSizeInBytes=0;
            foreach (ManagementObject module in modules)
            {
                using var obj = module;
                ramStickId ++;
                var EachRamStick=new StickInfo{
                    Manufacturer = "Manufacturer: " + (obj["Manufacturer"]?.ToString() ?? "Unknown"),
                    MemoryTypeCode = Convert.ToInt32(obj["SMBIOSMemoryType"]),
                };
                // Maps the SMBIOS memory type code to a name. A null property converts to 0,
                // giving "Unknown", and codes above 37 fall through to "Unknown (n)" with the raw
                // value.
                EachRamStick.TypeName = EachRamStick.MemoryTypeCode switch
                {
                    0 => "Unknown",
                    1 => "Other",
                    2 => "Unknown",
                    3 => "DRAM",
                    4 => "EDRAM",
                    5 => "VRAM",
                    6 => "SRAM",
                    7 => "RAM",
                    8 => "ROM",
                    9 => "Flash",
                    10 => "EEPROM",
                    11 => "FEPROM",
                    12 => "EPROM",
                    13 => "CDRAM",
                    14 => "3DRAM",
                    15 => "SDRAM",
                    16 => "SGRAM",
                    17 => "RDRAM",
                    18 => "DDR",
                    19 => "DDR2",
                    20 => "DDR2 FB-DIMM",
                    21 => "Reserved",
                    22 => "Reserved",
                    23 => "Reserved",
                    24 => "DDR3",
                    25 => "FBD2",
                    26 => "DDR4",
                    27 => "LPDDR",
                    28 => "LPDDR2",
                    29 => "LPDDR3",
                    30 => "LPDDR4",
                    31 => "Logical non-volatile",
                    32 => "HBM",
                    33 => "HBM2",
                    34 => "DDR5",
                    35 => "LPDDR5",
                    36 => "HBM3",
                    37 => "MRDIMM",
                    _ => $"Unknown ({obj["SMBIOSMemoryType"]})"
                };
                EachRamStick.Type = "Type: "+EachRamStick.TypeName;
                // Integer division truncates to whole GiB, so a 1610612736-byte (1.5 GiB) module
                // shows "1 GB".
                EachRamStick.Capacity = "Capacity: " + (Convert.ToInt64(obj["Capacity"]) / 1073741824).ToString()+ " GB";
                EachRamStick.ReportedSpeed = Convert.ToInt32(obj["Speed"] ?? 0);
                // Uses ConfiguredClockSpeed if present, otherwise Speed, otherwise 0.
                EachRamStick.ConfiguredSpeed = Convert.ToInt32(obj["ConfiguredClockSpeed"] ?? obj["Speed"] ?? 0);
                EachRamStick.Speed = "Speed: " + EachRamStick.ConfiguredSpeed+" MT/s";
                EachRamStick.PartNumber = "Part Number: " + (obj["PartNumber"]?.ToString().Trim() ?? "Unknown");
                EachRamStick.serialnumber = "Serial Number: " + (obj["SerialNumber"]?.ToString() ?? "Unknown");
                EachRamStick.Module = "Module: " + ramStickId;
                EachRamStick.Slot = "Slot: " + (obj["DeviceLocator"]?.ToString() ?? "Unknown");
                
                RamModules.Add(EachRamStick);
                TotalRamSizeInBytes += Convert.ToInt64(obj["Capacity"]);
            }
            // Floating-point division keeps fractions, so a 1.5 GiB module plus an 8 GiB module
            // gives "9.5 GB".
            Capacity = "TotalCapacity: " + (TotalRamSizeInBytes / 1073741824.0).ToString() + " GB";
        }

    }
/// <summary>
/// Per-module data: the string properties hold prefixed labels ready for display, and the int
/// properties keep the raw values.
/// </summary>
public class StickInfo
{
    public string Module { get; set; }
    public string Slot { get; set; }
    public string Manufacturer { get; set; }
    public string Type { get; set; }
    public string Capacity { get; set; }
    public string Speed { get; set; }
    public string PartNumber { get; set; }
    public string serialnumber { get; set; }
    
    public int MemoryTypeCode { get; set; }
    public int ReportedSpeed { get; set; }
    public int ConfiguredSpeed { get; set; }
    /// <summary>
    /// The RamInfo constructor always overwrites this default.
    /// </summary>
    public string TypeName { get; set; }= "Unknown";

}
