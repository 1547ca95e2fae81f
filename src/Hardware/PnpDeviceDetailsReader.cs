using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Management;
using System.Threading.Tasks;

namespace Hardware;

/// <summary>
/// One device property: Name is the key name without its "DEVPKEY_" prefix, Key the raw key
/// name, Type the property type, Source where it was read and Value the value as text.
/// </summary>
public sealed record PnpDeviceDetailProperty(string Name, string Key, string Type, string Source, string Value)
{
	/// <summary>
	/// The name, which is what the property picker shows for an item.
	/// </summary>
	public override string ToString() => Name;
}

/// <summary>
/// Every property Windows reports for one device, sorted by name.
/// </summary>
public sealed record PnpDeviceDetails(string DeviceId, IReadOnlyList<PnpDeviceDetailProperty> Properties);

/// <summary>
/// Reads every device property of one device through Win32_PnPEntity.GetDeviceProperties, the
/// same property store Device Manager's Details tab shows.
/// </summary>
public sealed class PnpDeviceDetailsReader
{
	internal const string PropertySource = "Win32_PnPEntity.GetDeviceProperties";

	/// <summary>
	/// Throws when WMI cannot find the device or the method returns a non-zero code.
	/// </summary>
	public Task<PnpDeviceDetails> Read(string deviceId)
	{
		return Task.Run(() =>
		{
			using ManagementObject device = new(EntityPath(deviceId));
			using ManagementBaseObject result = device.InvokeMethod("GetDeviceProperties", null, null);
			uint returnValue = Convert.ToUInt32(result["ReturnValue"] ?? 0u);
			if (returnValue != 0)
			{
				throw new InvalidOperationException($"GetDeviceProperties returned {returnValue} for {deviceId}.");
			}

			List<PnpDeviceDetailProperty> properties = [];
			foreach (ManagementBaseObject property in result["deviceProperties"] as ManagementBaseObject[] ?? [])
			{
				properties.Add(CreateProperty(
					property["KeyName"]?.ToString() ?? "",
					property["Key"]?.ToString() ?? "",
					Convert.ToUInt32(property["Type"] ?? 0u),
					DataOf(property)));
			}

			return new PnpDeviceDetails(deviceId, properties.OrderBy(property => property.Name, StringComparer.OrdinalIgnoreCase).ToList());
		});
	}

	/// <summary>
	/// The WMI object path of a device; backslashes and quotes in the ID are escaped.
	/// </summary>
	internal static string EntityPath(string deviceId)
	{
		return "Win32_PnPEntity.DeviceID=\"" + deviceId.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
	}

	/// <summary>
	/// The Data value of a returned property, or null for the empty property types that have none.
	/// </summary>
	internal static object? DataOf(ManagementBaseObject property)
	{
		return property.Properties.Cast<PropertyData>().FirstOrDefault(data => data.Name == "Data")?.Value;
	}

	/// <summary>
	/// A property whose key has no name (a driver's own key) is named by its key, e.g.
	/// "{GUID} 5".
	/// </summary>
	internal static PnpDeviceDetailProperty CreateProperty(string keyName, string key, uint type, object? data)
	{
		string name = string.IsNullOrWhiteSpace(keyName)
			? key
			: keyName.StartsWith("DEVPKEY_", StringComparison.OrdinalIgnoreCase) ? keyName[8..] : keyName;
		return new PnpDeviceDetailProperty(name, string.IsNullOrWhiteSpace(keyName) ? key : keyName, FormatType(type), PropertySource, FormatValue(data));
	}

	/// <summary>
	/// Names a DEVPROPTYPE: the base type from the low 12 bits, with "Array" (0x1000) or "List"
	/// (0x2000) appended; a byte array is "Binary". An unknown base type shows its number.
	/// </summary>
	internal static string FormatType(uint type)
	{
		uint baseType = type & 0x0FFF;
		if (baseType == 3 && (type & 0x1000) != 0)
		{
			return "Binary";
		}

		string name = baseType switch
		{
			0 => "Empty",
			1 => "Null",
			2 => "SByte",
			3 => "Byte",
			4 => "Int16",
			5 => "UInt16",
			6 => "Int32",
			7 => "UInt32",
			8 => "Int64",
			9 => "UInt64",
			10 => "Float",
			11 => "Double",
			12 => "Decimal",
			13 => "Guid",
			14 => "Currency",
			15 => "Date",
			16 => "FileTime",
			17 => "Boolean",
			18 => "String",
			19 => "SecurityDescriptor",
			20 => "SecurityDescriptorString",
			21 => "DevPropKey",
			22 => "DevPropType",
			23 => "Error",
			24 => "NTStatus",
			25 => "StringIndirect",
			_ => "Type " + type.ToString(CultureInfo.InvariantCulture),
		};
		return (type & 0x2000) != 0 ? name + "List" : (type & 0x1000) != 0 ? name + "Array" : name;
	}

	/// <summary>
	/// Text of a property value: null is empty, a byte array is space-separated hex, any other
	/// array puts one item per line.
	/// </summary>
	internal static string FormatValue(object? data)
	{
		return data switch
		{
			null => "",
			byte[] bytes => string.Join(" ", bytes.Select(value => value.ToString("X2", CultureInfo.InvariantCulture))),
			Array items => string.Join(Environment.NewLine, items.Cast<object?>().Select(item => Convert.ToString(item, CultureInfo.InvariantCulture))),
			_ => Convert.ToString(data, CultureInfo.InvariantCulture) ?? "",
		};
	}
}
