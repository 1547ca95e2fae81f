using System;
using System.IO;
using System.Threading.Tasks;

namespace Hardware;

/// <summary>
/// Device and driver-store actions, each one pnputil run (the device verbs need Windows 10 2004
/// or later, and an elevated process).
/// </summary>
public sealed class PnpDeviceActions
{
	public Task<PnpDeviceActionResult> Enable(string deviceId) => RunAsync("Enable", "/enable-device", deviceId);

	public Task<PnpDeviceActionResult> Disable(string deviceId) => RunAsync("Disable", "/disable-device", deviceId);

	public Task<PnpDeviceActionResult> Restart(string deviceId) => RunAsync("Restart", "/restart-device", deviceId);

	public Task<PnpDeviceActionResult> Remove(string deviceId) => RunAsync("Remove", "/remove-device", deviceId);

	/// <summary>
	/// Adds the INF's package to the driver store and installs it on matching devices.
	/// </summary>
	public Task<PnpDeviceActionResult> InstallDriver(string infPath) => RunAsync("InstallDriver", "/add-driver", infPath, "/install");

	/// <summary>
	/// Adds and installs every *.inf in the folder and its subfolders.
	/// </summary>
	public Task<PnpDeviceActionResult> InstallDriversFromFolder(string folderPath)
	{
		return string.IsNullOrWhiteSpace(folderPath)
			? Task.FromResult(PnpDeviceActionResult.Refused("InstallDriversFromFolder", "No driver folder was chosen."))
			: RunAsync("InstallDriversFromFolder", "/add-driver", Path.Combine(folderPath, "*.inf"), "/subdirs", "/install");
	}

	/// <summary>
	/// Copies a published driver package (oem*.inf) to the folder; other packages are refused.
	/// </summary>
	public Task<PnpDeviceActionResult> ExportDriver(string infName, string destinationFolder)
	{
		return IsPublishedDriverPackage(infName)
			? RunAsync("ExportDriver", "/export-driver", infName, destinationFolder)
			: Task.FromResult(RefusePackage("ExportDriver", infName));
	}

	/// <summary>
	/// Removes a published driver package (oem*.inf) from the store, uninstalling it from devices
	/// that use it; other packages are refused.
	/// </summary>
	public Task<PnpDeviceActionResult> DeleteDriver(string infName)
	{
		return IsPublishedDriverPackage(infName)
			? RunAsync("DeleteDriver", "/delete-driver", infName, "/uninstall")
			: Task.FromResult(RefusePackage("DeleteDriver", infName));
	}

	/// <summary>
	/// Scans the whole system, or only below the device when an ID is given.
	/// </summary>
	public Task<PnpDeviceActionResult> ScanForHardwareChanges(string? deviceId)
	{
		return string.IsNullOrWhiteSpace(deviceId)
			? RunAsync("ScanForChanges", "/scan-devices")
			: RunAsync("ScanDeviceSubtree", "/scan-devices", "/instanceid", deviceId);
	}

	/// <summary>
	/// Only third-party packages published to the driver store (oem&lt;n&gt;.inf) can be exported or
	/// deleted by name; inbox INFs and "Unknown" cannot.
	/// </summary>
	internal static bool IsPublishedDriverPackage(string? infName)
	{
		return infName is not null
			&& infName.StartsWith("oem", StringComparison.OrdinalIgnoreCase)
			&& infName.EndsWith(".inf", StringComparison.OrdinalIgnoreCase);
	}

	private static PnpDeviceActionResult RefusePackage(string operation, string infName)
	{
		return PnpDeviceActionResult.Refused(operation, $"\"{infName}\" is not a third-party driver package in the driver store (oem*.inf), so pnputil cannot act on it by name.");
	}

	private static async Task<PnpDeviceActionResult> RunAsync(string operation, params string[] arguments)
	{
		if (Array.Exists(arguments, string.IsNullOrWhiteSpace))
		{
			return PnpDeviceActionResult.Refused(operation, "A device ID or path is missing.");
		}

		return PnpDeviceActionResult.FromRun(operation, await PnpUtilRunner.RunAsync(arguments));
	}
}
