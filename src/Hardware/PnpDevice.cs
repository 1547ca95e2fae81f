/*
 * Holds one Plug and Play device's identity, state, problem code and driver details as read-only
 * values that are set once through the constructor. PnpDeviceInventory builds one per WMI entity
 * and puts "Unknown" in any text value it could not read.
 */
namespace Hardware;

public class PnpDevice
{
	public string DeviceId { get; private set; }

	public string DeviceName { get; private set; }

	public string DeviceManufacturer { get; private set; }

	public string PnpClass { get; private set; }

	public string Service { get; private set; }

	public string Status { get; private set; }

	/// <summary>
	/// Kept as text rather than bool, so it can hold "Unknown" when the property is missing.
	/// </summary>
	public string Present { get; private set; }

	public string DriverInstallDate { get; private set; }

	/// <summary>
	/// The raw problem code; Severity and Code are the text PnpProblemCode derives from it, so all
	/// three must be passed together to stay consistent.
	/// </summary>
	public uint ConfigCode { get; private set; }

	public string Severity { get; private set; }

	public string Code { get; private set; }

	public string InfName { get; private set; }

	public string DriverProvider { get; private set; }

	public string DriverVersion { get; private set; }

	public bool IsPci { get; private set; }

	/// <summary>
	/// PcieLinkInfo.Unknown when IsPci is false, because the inventory only reads link info for PCI
	/// device IDs.
	/// </summary>
	public PcieLinkInfo LinkInfo { get; private set; }

	public PnpDevice(
		string deviceId,
		string deviceName,
		string deviceManufacturer,
		string pnpClass,
		string service,
		string status,
		string present,
		string driverInstallDate,
		uint configCode,
		string severity,
		string code,
		string infName,
		string driverProvider,
		string driverVersion,
		bool isPci,
		PcieLinkInfo linkInfo)
	{
		DeviceId = deviceId;
		DeviceName = deviceName;
		DeviceManufacturer = deviceManufacturer;
		PnpClass = pnpClass;
		Service = service;
		Status = status;
		Present = present;
		DriverInstallDate = driverInstallDate;
		ConfigCode = configCode;
		Severity = severity;
		Code = code;
		InfName = infName;
		DriverProvider = driverProvider;
		DriverVersion = driverVersion;
		IsPci = isPci;
		LinkInfo = linkInfo;
	}
}
