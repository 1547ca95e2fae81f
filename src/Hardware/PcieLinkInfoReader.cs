using System;
using System.Collections.Generic;
using System.Management;
using System.Runtime.InteropServices;

namespace Hardware;

/// <summary>
/// Reads the PCI Express link properties Windows keeps for a PCI device (DEVPKEY_PciDevice_*)
/// through Win32_PnPEntity.GetDeviceProperties. The WMI class and its method parameters are
/// fetched once and reused for every device; Dispose releases them.
/// </summary>
public sealed class PcieLinkInfoReader : IDisposable
{
	internal const string CurrentLinkSpeedKey = "DEVPKEY_PciDevice_CurrentLinkSpeed";
	internal const string CurrentLinkWidthKey = "DEVPKEY_PciDevice_CurrentLinkWidth";
	internal const string MaxLinkSpeedKey = "DEVPKEY_PciDevice_MaxLinkSpeed";
	internal const string MaxLinkWidthKey = "DEVPKEY_PciDevice_MaxLinkWidth";
	internal const string ExpressSpecVersionKey = "DEVPKEY_PciDevice_ExpressSpecVersion";
	internal const string CurrentPayloadSizeKey = "DEVPKEY_PciDevice_CurrentPayloadSize";
	internal const string MaxPayloadSizeKey = "DEVPKEY_PciDevice_MaxPayloadSize";
	internal const string AerCapabilityKey = "DEVPKEY_PciDevice_AERCapabilityPresent";

	private static readonly string[] PropertyKeys =
	[
		CurrentLinkSpeedKey, CurrentLinkWidthKey, MaxLinkSpeedKey, MaxLinkWidthKey,
		ExpressSpecVersionKey, CurrentPayloadSizeKey, MaxPayloadSizeKey, AerCapabilityKey,
	];

	private readonly ManagementClass entityClass = new("Win32_PnPEntity");
	private ManagementBaseObject? parameters;

	/// <summary>
	/// A device WMI cannot find or answer for gets PcieLinkInfo.Unknown, so one device does not
	/// stop the inventory.
	/// </summary>
	public PcieLinkInfo Read(string deviceId)
	{
		try
		{
			parameters ??= entityClass.GetMethodParameters("GetDeviceProperties");
			parameters["devicePropertyKeys"] = PropertyKeys;
			using ManagementObject device = new(PnpDeviceDetailsReader.EntityPath(deviceId));
			using ManagementBaseObject result = device.InvokeMethod("GetDeviceProperties", parameters, null);
			Dictionary<string, object?> values = new(StringComparer.OrdinalIgnoreCase);
			foreach (ManagementBaseObject property in result["deviceProperties"] as ManagementBaseObject[] ?? [])
			{
				values[property["KeyName"]?.ToString() ?? ""] = PnpDeviceDetailsReader.DataOf(property);
			}

			return FromProperties(values);
		}
		catch (Exception exception) when (exception is ManagementException or COMException or UnauthorizedAccessException)
		{
			return PcieLinkInfo.Unknown;
		}
	}

	/// <summary>
	/// Builds the link text from the property values by key name. A value that is missing reads
	/// "Not reported"; a link below its maximum speed or width is named as such (graphics cards
	/// lower their link speed while idle, so that alone is not a fault).
	/// </summary>
	internal static PcieLinkInfo FromProperties(IReadOnlyDictionary<string, object?> values)
	{
		uint? currentSpeed = ToUInt(values, CurrentLinkSpeedKey);
		uint? currentWidth = ToUInt(values, CurrentLinkWidthKey);
		uint? maxSpeed = ToUInt(values, MaxLinkSpeedKey);
		uint? maxWidth = ToUInt(values, MaxLinkWidthKey);
		uint? currentPayload = ToUInt(values, CurrentPayloadSizeKey);
		uint? maxPayload = ToUInt(values, MaxPayloadSizeKey);
		uint? specVersion = ToUInt(values, ExpressSpecVersionKey);

		string status;
		if (currentSpeed is null || currentWidth is null || maxSpeed is null || maxWidth is null)
		{
			status = "Not reported";
		}
		else
		{
			bool slower = currentSpeed < maxSpeed;
			bool narrower = currentWidth < maxWidth;
			status = (slower, narrower) switch
			{
				(true, true) => "Below maximum speed and width",
				(true, false) => "Below maximum speed",
				(false, true) => "Below maximum width",
				_ => "At maximum",
			};
		}

		string payload = currentPayload is null && maxPayload is null
			? "Not reported"
			: $"{FormatPayload(currentPayload)} (max {FormatPayload(maxPayload)})";
		string spec = specVersion switch
		{
			null => "Not reported",
			1 => "1.0",
			2 => "1.1 or later",
			_ => "Version code " + specVersion,
		};
		string aer = values.TryGetValue(AerCapabilityKey, out object? aerValue) && aerValue is bool present
			? (present ? "Present" : "Not present")
			: "Not reported";

		return new PcieLinkInfo(FormatLink(currentSpeed, currentWidth), FormatLink(maxSpeed, maxWidth), status, payload, spec, aer);
	}

	/// <summary>
	/// Speed codes 1-6 are PCIe generations 1-6 (2.5 to 64 GT/s), e.g. "x4 Gen3 (8 GT/s)".
	/// </summary>
	internal static string FormatLink(uint? speed, uint? width)
	{
		if (speed is null && width is null)
		{
			return "Not reported";
		}

		string rate = speed switch
		{
			1 => "Gen1 (2.5 GT/s)",
			2 => "Gen2 (5 GT/s)",
			3 => "Gen3 (8 GT/s)",
			4 => "Gen4 (16 GT/s)",
			5 => "Gen5 (32 GT/s)",
			6 => "Gen6 (64 GT/s)",
			null => "speed not reported",
			_ => "speed code " + speed,
		};
		return width is null ? rate : $"x{width} {rate}";
	}

	private static string FormatPayload(uint? code) => code is null or > 5 ? "?" : $"{128 << (int)code} B";

	private static uint? ToUInt(IReadOnlyDictionary<string, object?> values, string key)
	{
		return values.TryGetValue(key, out object? value) && value is IConvertible convertible
			? Convert.ToUInt32(convertible)
			: null;
	}

	public void Dispose()
	{
		parameters?.Dispose();
		entityClass.Dispose();
	}
}
