using System.Management;
using Vortice.DXGI;

namespace Hardware;

/// <summary>
/// One hardware display adapter as DXGI reports it. Memory sizes are bytes; the budgets and
/// usages come from IDXGIAdapter3 and are null where the adapter does not expose it.
/// </summary>
public sealed record GpuAdapter(
    string Name,
    uint VendorId,
    uint DeviceId,
    string Luid,
    ulong DedicatedVideoMemory,
    ulong DedicatedSystemMemory,
    ulong SharedSystemMemory,
    ulong? LocalUsage,
    ulong? LocalBudget,
    ulong? NonLocalUsage,
    ulong? NonLocalBudget)
{
    public string Vendor => GpuSnapshot.VendorName(VendorId);

    /// <summary>
    /// How Windows sizes this adapter's memory (see <see cref="GpuSnapshot.MemoryClass"/>).
    /// </summary>
    public string MemoryClass => GpuSnapshot.MemoryClass(DedicatedVideoMemory);

    public string MemoryExplanation => DedicatedVideoMemory >= 1UL << 30
        ? "The card has its own VRAM; shared system memory is RAM Windows lends it when VRAM runs out."
        : "This GPU works from system RAM; the dedicated figure is a firmware carve-out of that RAM.";
}

/// <summary>
/// The driver of one video controller from Win32_VideoController.
/// </summary>
public sealed record GpuDriver(string Name, string PnpDeviceId, string Version, DateTime? Date);

/// <summary>
/// Enumerates the display adapters through DXGI (software adapters left out) and their drivers
/// through WMI when constructed. A DXGI failure throws; a WMI failure leaves Drivers empty and
/// its message in DriverError.
/// </summary>
public sealed class GpuSnapshot
{
    public IReadOnlyList<GpuAdapter> Adapters { get; }

    public IReadOnlyList<GpuDriver> Drivers { get; } = [];

    public string? DriverError { get; }

    public GpuSnapshot()
    {
        Adapters = ReadAdapters();
        try
        {
            using ManagementObjectSearcher searcher = new("SELECT Name, PNPDeviceID, DriverVersion, DriverDate FROM Win32_VideoController");
            Drivers = searcher.Get().Cast<ManagementObject>().Select(video => new GpuDriver(
                video["Name"]?.ToString() ?? "Unknown",
                video["PNPDeviceID"]?.ToString() ?? "",
                video["DriverVersion"]?.ToString() ?? "Unknown",
                video["DriverDate"] is string date ? ManagementDateTimeConverter.ToDateTime(date) : null)).ToList();
        }
        catch (Exception ex)
        {
            DriverError = ex.Message;
        }
    }

    /// <summary>
    /// The driver whose PnP id carries the adapter's vendor and device ids, else one of the same
    /// name; null when neither is found.
    /// </summary>
    public static GpuDriver? FindDriver(IReadOnlyList<GpuDriver> drivers, GpuAdapter adapter) =>
        drivers.FirstOrDefault(driver => driver.PnpDeviceId.Contains($"VEN_{adapter.VendorId:X4}&DEV_{adapter.DeviceId:X4}", StringComparison.OrdinalIgnoreCase))
        ?? drivers.FirstOrDefault(driver => driver.Name.Equals(adapter.Name, StringComparison.OrdinalIgnoreCase));

    /// <summary>
    /// The hardware adapters of the first DXGI factory, in DXGI order (the primary first).
    /// </summary>
    public static List<GpuAdapter> ReadAdapters()
    {
        List<GpuAdapter> adapters = [];
        using IDXGIFactory1 factory = DXGI.CreateDXGIFactory1<IDXGIFactory1>();
        for (uint index = 0; factory.EnumAdapters1(index, out IDXGIAdapter1? adapter).Success; index++)
        {
            using (adapter)
            {
                AdapterDescription1 description = adapter!.Description1;
                if ((description.Flags & AdapterFlags.Software) != 0)
                {
                    continue;
                }

                using IDXGIAdapter3? adapter3 = adapter.QueryInterfaceOrNull<IDXGIAdapter3>();
                QueryVideoMemoryInfo? local = adapter3?.QueryVideoMemoryInfo(0, MemorySegmentGroup.Local);
                QueryVideoMemoryInfo? nonLocal = adapter3?.QueryVideoMemoryInfo(0, MemorySegmentGroup.NonLocal);
                adapters.Add(new GpuAdapter(
                    description.Description.TrimEnd('\0'),
                    description.VendorId,
                    description.DeviceId,
                    FormatLuid(description.Luid.HighPart, description.Luid.LowPart),
                    description.DedicatedVideoMemory,
                    description.DedicatedSystemMemory,
                    description.SharedSystemMemory,
                    local?.CurrentUsage,
                    local?.Budget,
                    nonLocal?.CurrentUsage,
                    nonLocal?.Budget));
            }
        }

        return adapters;
    }

    /// <summary>
    /// The LUID as the GPU performance counters name it: "0x00000000_0x0000D1E5" (high, low).
    /// </summary>
    public static string FormatLuid(int highPart, uint lowPart) => $"0x{highPart:X8}_0x{lowPart:X8}";

    public static string VendorName(uint vendorId) => vendorId switch
    {
        0x10DE => "NVIDIA",
        0x1002 or 0x1022 => "AMD",
        0x8086 => "Intel",
        0x1414 => "Microsoft",
        0x5143 => "Qualcomm",
        _ => $"Unknown (0x{vendorId:X4})"
    };

    /// <summary>
    /// No dedicated video memory means the adapter uses shared system memory only; under 1 GiB it
    /// is an integrated GPU with a firmware carve-out (UMA); otherwise it has its own VRAM.
    /// </summary>
    public static string MemoryClass(ulong dedicatedVideoMemory) => dedicatedVideoMemory switch
    {
        0 => "Integrated (shared system memory)",
        < 1UL << 30 => "Integrated (UMA carve-out)",
        _ => "Dedicated VRAM"
    };
}
