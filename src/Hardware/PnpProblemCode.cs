/*
 * Turns a Plug and Play configuration problem code, as the inventory reads it from
 * ConfigManagerErrorCode, into three separate texts: a severity label, a message and a recommended
 * action. The three switches are independent, so a new code must be added to each one. Codes none
 * of them list fall back to "Error", a generic message that repeats the number, and a generic
 * action.
 */
namespace Hardware;

internal static class PnpProblemCode
{
	/// <summary>
	/// Severity groups codes by the kind of state their messages describe. Codes 14, 15, 22, 25 and
	/// 26 are Warning: a restart is pending, re-enumeration is needed, the device is disabled, or
	/// setup is still running. Codes whose messages say the driver cannot load, the device failed
	/// or cannot start, or drivers are missing are Critical.
	/// </summary>
	public static string GetSeverity(uint code)
	{
		// Any value not listed, including everything above 31, is Error. For example, 12 (not
		// enough free resources) and 30 (shared IRQ) are Error, while 28 (drivers not installed)
		// is Critical.
		return code switch
		{
			0 => "Healthy",
			14 or 15 or 22 or 25 or 26 => "Warning",
			2 or 4 or 8 or 10 or 11 or 21 or 24 or 28 or 31 => "Critical",
			_ => "Error",
		};
	}

	/// <summary>
	/// Each message ends with its code in parentheses, so the number is shown alongside the text.
	/// The fallback interpolates the value, so 45 gives "Unknown Plug and Play configuration
	/// result. (45)".
	/// </summary>
	public static string GetMessage(uint code) => code switch
	{
		0 => "This device is working properly. (0)",
		1 => "This device is not configured correctly. (1)",
		2 => "Windows cannot load the driver for this device. (2)",
		3 => "The driver for this device might be corrupted, or your system may be running low on memory or other resources. (3)",
		4 => "This device is not working properly. One of its drivers or your registry might be corrupted. (4)",
		5 => "The driver for this device needs a resource that Windows cannot manage. (5)",
		6 => "The boot configuration for this device conflicts with other devices. (6)",
		7 => "Cannot filter. (7)",
		8 => "The driver loader for the device is missing. (8)",
		9 => "This device is not working properly because the controlling firmware is reporting the resources for the device incorrectly. (9)",
		10 => "This device cannot start. (10)",
		11 => "This device failed. (11)",
		12 => "This device cannot find enough free resources that it can use. (12)",
		13 => "Windows cannot verify this device's resources. (13)",
		14 => "This device cannot work properly until you restart your computer. (14)",
		15 => "This device is not working properly because there is probably a re-enumeration problem. (15)",
		16 => "Windows cannot identify all the resources this device uses. (16)",
		17 => "This device is asking for an unknown resource type. (17)",
		18 => "Reinstall the drivers for this device. (18)",
		19 => "Failure using the VxD loader. (19)",
		20 => "Your registry might be corrupted. (20)",
		21 => "System failure: Try changing the driver for this device. If that does not work, see your hardware documentation. Windows is removing this device. (21)",
		22 => "This device is disabled. (22)",
		23 => "System failure: Try changing the driver for this device. If that doesn't work, see your hardware documentation. (23)",
		24 => "This device is not present, is not working properly, or does not have all its drivers installed. (24)",
		25 => "Windows is still setting up this device. (25)",
		26 => "Windows is still setting up this device. (26)",
		27 => "This device does not have valid log configuration. (27)",
		28 => "The drivers for this device are not installed. (28)",
		29 => "This device is disabled because the firmware of the device did not give it the required resources. (29)",
		30 => "This device is using an Interrupt Request (IRQ) resource that another device is using. (30)",
		31 => "This device is not working properly because Windows cannot load the drivers required for this device. (31)",
		_ => $"Unknown Plug and Play configuration result. ({code})",
	};

	/// <summary>
	/// Returns advice text only and performs no action. Codes 25 and 26 share one entry because
	/// their messages are the same, and any code above 31 gets the generic troubleshooting steps.
	/// </summary>
	public static string GetRecommendedAction(uint code) => code switch
	{
		0 => "No action needed.",
		1 => "Open device properties, review the driver and resource tabs, then update or reinstall the driver.",
		2 => "Update or reinstall the driver package. If this started after an update, try a known-good driver from the vendor.",
		3 => "Restart first, then check memory/resource pressure and reinstall the device driver if the code remains.",
		4 => "Reinstall the driver. If it persists, inspect related services and registry-backed driver configuration.",
		5 => "Check vendor firmware/driver updates; Windows cannot manage one of the resources requested by the driver.",
		6 => "Review firmware settings and conflicting devices because boot-time resource assignment is clashing.",
		7 => "Check upper/lower filter drivers for the device class and remove only known-bad filter software.",
		8 => "Reinstall the driver package because Windows cannot find the device loader.",
		9 => "Update BIOS/UEFI or device firmware, then rescan hardware.",
		10 => "Restart the device, then update/reinstall the driver. If it still cannot start, check hardware connection and firmware.",
		11 => "Restart the device and review recent device events. Update the driver or firmware if the failure repeats.",
		12 => "Disable an unused conflicting device or change BIOS/UEFI resource settings; this is a resource conflict.",
		13 => "Restart and rescan hardware. If it persists, update firmware/driver because resources cannot be verified.",
		14 => "Restart Windows to finish the device change.",
		15 => "Scan for hardware changes or restart. If it returns, reinstall the device driver.",
		16 => "Update the driver and check firmware resource reporting.",
		17 => "Update the driver; it is requesting an unknown resource type.",
		18 => "Reinstall the driver package for this device.",
		19 => "Remove legacy driver/filter software and reinstall the current driver.",
		20 => "Run system repair checks and inspect device-class registry filters before reinstalling the driver.",
		21 => "Wait for removal to finish, then rescan hardware. If needed, reinstall the driver.",
		22 => "Enable the device if you need it. If it disables again, inspect policy, firmware, or driver errors.",
		23 => "Update/reinstall the driver and check hardware documentation if the system failure repeats.",
		24 => "Reconnect the device or rescan hardware. If present, reinstall the driver.",
		25 or 26 => "Wait for setup to complete or restart Windows, then rescan hardware.",
		27 => "Update the driver or firmware because the device has invalid log configuration.",
		28 => "Install a matching driver package from Windows Update, the vendor, or an INF folder.",
		29 => "Enable the device in BIOS/UEFI or update firmware; Windows says firmware did not provide resources.",
		30 => "Resolve the IRQ/resource conflict by changing firmware settings or disabling the conflicting device.",
		31 => "Update or reinstall the driver package. If this is a class driver, check related services and filter drivers.",
		_ => "Open properties, copy the problem details, then check the driver, firmware, connection, and recent device events.",
	};
}
