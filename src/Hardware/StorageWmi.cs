using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;

namespace Hardware;

/// <summary>
/// Outcome of one Storage Management method call: the method's return value, its text, and the
/// provider's extended status message (empty when it gave none).
/// </summary>
internal sealed record StorageMethodOutcome(uint ReturnValue, string Message, string ExtendedStatus, ManagementBaseObject? Output = null)
{
    /// <summary>
    /// A call that could not be made (no WMI, object not found, exception) reports Failed (4)
    /// with the reason as its message.
    /// </summary>
    public static StorageMethodOutcome Failed(string message) => new(4, message, "");
}

/// <summary>
/// Shared access to the Windows Storage Management WMI namespace (root\Microsoft\Windows\Storage)
/// and the names of its numeric codes.
/// </summary>
internal static class StorageWmi
{
    public const string Namespace = @"root\Microsoft\Windows\Storage";

    /// <summary>
    /// Runs a WQL query in the storage namespace. Throws when WMI is unavailable.
    /// </summary>
    public static List<ManagementObject> Query(string wql)
    {
        using var searcher = new ManagementObjectSearcher(Namespace, wql);
        return searcher.Get().Cast<ManagementObject>().ToList();
    }

    public static ManagementObject? FindOne(string wql) => Query(wql).FirstOrDefault();

    /// <summary>
    /// Quotes a value for a WQL string literal: backslashes and single quotes are escaped.
    /// </summary>
    public static string Quote(string value) => "'" + value.Replace("\\", "\\\\").Replace("'", "\\'") + "'";

    /// <summary>
    /// Calls an instance method with the parameters set by fill. Never throws: an exception
    /// becomes a Failed outcome carrying its message.
    /// </summary>
    public static StorageMethodOutcome Invoke(ManagementObject target, string method, Action<ManagementBaseObject>? fill = null)
    {
        try
        {
            ManagementBaseObject input = target.GetMethodParameters(method);
            fill?.Invoke(input);
            ManagementBaseObject output = target.InvokeMethod(method, input, null);
            uint code = Convert.ToUInt32(output["ReturnValue"]);
            return new StorageMethodOutcome(code, ReturnValueText(code), ExtendedStatusText(output), output);
        }
        catch (Exception ex)
        {
            return StorageMethodOutcome.Failed(ex.Message);
        }
    }

    /// <summary>
    /// The ExtendedStatus out parameter holds an embedded MSFT_StorageExtendedStatus; its
    /// Message is returned, or the plain text when the provider gave a string.
    /// </summary>
    private static string ExtendedStatusText(ManagementBaseObject output)
    {
        try
        {
            return output["ExtendedStatus"] switch
            {
                ManagementBaseObject status => status["Message"]?.ToString() ?? "",
                object text => text.ToString() ?? "",
                null => ""
            };
        }
        catch (ManagementException)
        {
            return "";
        }
    }

    /// <summary>
    /// Text of the return values the Storage Management methods document.
    /// </summary>
    public static string ReturnValueText(uint code) => code switch
    {
        0 => "Success",
        1 => "Not supported",
        2 => "Unspecified error",
        3 => "Timeout",
        4 => "Failed",
        5 => "Invalid parameter",
        6 => "The disk is in use",
        4097 => "Size not supported",
        40001 => "Access denied (run SysDiag as administrator)",
        40002 => "There are not enough resources to complete the operation",
        40003 => "Cache out of date",
        41018 => "The object is managed by Failover Clustering",
        42002 => "The drive letter is not available",
        42008 => "Cannot shrink a partition containing a volume with errors",
        42009 => "Cannot resize a partition containing an unknown file system",
        _ => $"Error {code}"
    };

    public static T Get<T>(ManagementBaseObject item, string name, T fallback)
    {
        try
        {
            object? value = item[name];
            return value is null ? fallback : (T)Convert.ChangeType(value, typeof(T));
        }
        catch (Exception ex) when (ex is ManagementException or InvalidCastException or FormatException or OverflowException)
        {
            return fallback;
        }
    }

    public static string Text(ManagementBaseObject item, string name) => Get(item, name, "").Trim();

    /// <summary>
    /// Reads a uint16 that some providers publish as an array; each value is returned.
    /// </summary>
    public static ushort[] Codes(ManagementBaseObject item, string name)
    {
        try
        {
            return item[name] switch
            {
                Array values => values.Cast<object>().Select(Convert.ToUInt16).ToArray(),
                null => [],
                object value => [Convert.ToUInt16(value)]
            };
        }
        catch (Exception ex) when (ex is ManagementException or InvalidCastException or OverflowException)
        {
            return [];
        }
    }

    /// <summary>
    /// A CIM char16 drive letter; '\0' (no letter) gives null.
    /// </summary>
    public static char? DriveLetter(ManagementBaseObject item)
    {
        char letter = Get(item, "DriveLetter", '\0');
        return char.IsLetter(letter) ? char.ToUpperInvariant(letter) : null;
    }
}
