using System;
using System.Collections.Generic;
using System.Linq;

namespace Hardware;

/// <summary>
/// The device list's scope, class and search filter.
/// </summary>
public static class PnpDeviceFilter
{
	public const string AllDevices = "All devices";
	public const string PciDevices = "PCI devices";
	public const string ProblemDevices = "Devices with problems";
	public const string AllClasses = "All classes";

	public static IReadOnlyList<string> Scopes { get; } = [AllDevices, PciDevices, ProblemDevices];

	/// <summary>
	/// A scope naming "PCI" keeps PCI devices, one naming "problem" keeps devices that are not
	/// Healthy, any other keeps all. A class other than AllClasses must match exactly. The search
	/// text matches any searchable value, ignoring case; blank search matches all.
	/// </summary>
	public static bool Matches(string scope, string deviceClass, string search, bool isPci, string severity, string pnpClass, params string[] searchable)
	{
		if (scope.Contains("PCI", StringComparison.OrdinalIgnoreCase) && !isPci)
		{
			return false;
		}

		if (scope.Contains("problem", StringComparison.OrdinalIgnoreCase) && severity == "Healthy")
		{
			return false;
		}

		if (!string.IsNullOrEmpty(deviceClass) && deviceClass != AllClasses && !string.Equals(pnpClass, deviceClass, StringComparison.OrdinalIgnoreCase))
		{
			return false;
		}

		string term = search.Trim();
		return term.Length == 0 || searchable.Any(value => value?.Contains(term, StringComparison.OrdinalIgnoreCase) == true);
	}
}
