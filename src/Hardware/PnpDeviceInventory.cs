/*
 * Builds a list of the machine's Plug and Play devices from two WMI queries, all inside the
 * constructor, so creating an instance runs them. Signed-driver rows are read first into a lookup
 * keyed by device ID. Each Win32_PnPEntity then becomes a PnpDevice that joins its driver package,
 * the severity and message PnpProblemCode gives its problem code, and, for PCI devices, link info
 * from PcieLinkInfoReader. The list is finally sorted by class and then by name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;

namespace Hardware;

public class PnpDeviceInventory
{
	public List<PnpDevice> Devices { get; private set; } = [];

	public PnpDeviceInventory()
	{
		// Reading every driver up front turns each device's driver search into one dictionary
		// lookup.
		Dictionary<string, PnpDriverPackage> signedDrivers = ReadSignedDrivers();
		using ManagementObjectSearcher searcher = new("SELECT * FROM Win32_PnPEntity");
		using ManagementObjectCollection entities = searcher.Get();
		using PcieLinkInfoReader linkInfoReader = new();
		foreach (ManagementObject obj in entities)
		{
			// A missing code becomes 0, which PnpProblemCode reports as Healthy.
			uint configCode = Convert.ToUInt32(obj["ConfigManagerErrorCode"] ?? 0);
			string deviceId = obj["PNPDeviceID"]?.ToString() ?? "Unknown";
			// An ID that fell back to "Unknown" never starts with the PCI prefix, so no link read
			// is tried for it.
			bool isPci = deviceId.StartsWith(@"PCI\", StringComparison.OrdinalIgnoreCase);
			PcieLinkInfo linkInfo = isPci ? linkInfoReader.Read(deviceId) : PcieLinkInfo.Unknown;
			// When no signed-driver row matches, driver stays null and the INF, provider and
			// version all become "Unknown".
			signedDrivers.TryGetValue(deviceId, out PnpDriverPackage? driver);

			Devices.Add(new PnpDevice(
				deviceId,
				obj["Name"]?.ToString() ?? obj["Caption"]?.ToString() ?? "Unknown",
				obj["Manufacturer"]?.ToString() ?? "Unknown",
				obj["PNPClass"]?.ToString() ?? "Unknown",
				obj["Service"]?.ToString() ?? "Unknown",
				obj["Status"]?.ToString() ?? "Unknown",
				obj["Present"]?.ToString() ?? "Unknown",
				obj["InstallDate"] is string installDate && !string.IsNullOrWhiteSpace(installDate)
					? ManagementDateTimeConverter.ToDateTime(installDate).ToString()
					: "Unknown",
				configCode,
				PnpProblemCode.GetSeverity(configCode),
				PnpProblemCode.GetMessage(configCode),
				driver?.InfName ?? "Unknown",
				driver?.Provider ?? "Unknown",
				driver?.Version ?? "Unknown",
				isPci,
				linkInfo));
		}

		// Devices whose class is "Unknown" sort together under that name.
		Devices = Devices
			.OrderBy(device => device.PnpClass)
			.ThenBy(device => device.DeviceName)
			.ToList();
	}

	private static Dictionary<string, PnpDriverPackage> ReadSignedDrivers()
	{
		// Keys ignore case, so IDs from the two WMI classes match even when their casing differs.
		Dictionary<string, PnpDriverPackage> drivers = new(StringComparer.OrdinalIgnoreCase);
		using ManagementObjectSearcher searcher = new("SELECT DeviceID, InfName, DriverProviderName, DriverVersion FROM Win32_PnPSignedDriver");
		using ManagementObjectCollection results = searcher.Get();
		foreach (ManagementObject obj in results)
		{
			string deviceId = obj["DeviceID"]?.ToString() ?? "";
			// A row without an ID cannot be joined to any device, so it is dropped.
			if (string.IsNullOrWhiteSpace(deviceId))
			{
				continue;
			}

			// The indexer overwrites rather than throws, so for duplicate IDs the last row read
			// wins.
			drivers[deviceId] = new PnpDriverPackage(
				obj["InfName"]?.ToString() ?? "Unknown",
				obj["DriverProviderName"]?.ToString() ?? "Unknown",
				obj["DriverVersion"]?.ToString() ?? "Unknown");
		}

		return drivers;
	}
}
