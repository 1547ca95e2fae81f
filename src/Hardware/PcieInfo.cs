using System.Collections.Generic;
using System.Linq;

namespace Hardware;

/// <summary>
/// One device as the problem timeline reads it.
/// </summary>
public sealed record PCIe(
	string DeviceId,
	string DeviceName,
	string Service,
	string Status,
	string DriverInstallDate,
	uint ConfigCode,
	string Code,
	string CurrentLink,
	string MaximumLink);

/// <summary>
/// Collects the device inventory (PnpDeviceInventory) when constructed.
/// </summary>
public sealed class PcieInfo
{
	/// <summary>
	/// Devices grouped by severity ("Healthy", "Warning", "Critical", "Error").
	/// </summary>
	public IReadOnlyDictionary<string, IReadOnlyList<PCIe>> PcieDevices { get; }

	public PcieInfo()
	{
		PcieDevices = GroupBySeverity(new PnpDeviceInventory().Devices);
	}

	internal static IReadOnlyDictionary<string, IReadOnlyList<PCIe>> GroupBySeverity(IEnumerable<PnpDevice> devices)
	{
		return devices
			.GroupBy(device => device.Severity)
			.ToDictionary(
				group => group.Key,
				group => (IReadOnlyList<PCIe>)group.Select(device => new PCIe(
					device.DeviceId,
					device.DeviceName,
					device.Service,
					device.Status,
					device.DriverInstallDate,
					device.ConfigCode,
					device.Code,
					device.LinkInfo.CurrentLink,
					device.LinkInfo.MaximumLink)).ToList());
	}
}
