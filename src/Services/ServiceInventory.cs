using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Text.RegularExpressions;

namespace Services;

/// <summary>
/// One service as Win32_Service reports it. StartMode is the raw mode ("Auto", "Manual",
/// ...); DependsOn and Dependents hold service and driver names; Hint is a short note on what
/// stands out (empty when nothing does).
/// </summary>
public sealed record ServiceInfo(
	string Name,
	string DisplayName,
	string Description,
	string State,
	string StartMode,
	bool DelayedAutoStart,
	string StartName,
	uint ProcessId,
	string PathName,
	string ServiceType,
	bool DesktopInteract,
	bool AcceptPause,
	bool AcceptStop,
	IReadOnlyList<string> DependsOn,
	IReadOnlyList<string> Dependents,
	string Hint);

/// <summary>
/// Every service of the target computer, read from Win32_Service and Win32_DependentService
/// in root\cimv2 when constructed, in the order WMI returns them.
/// </summary>
public sealed class ServiceInventory
{
	public List<ServiceInfo> Services { get; } = [];

	public ServiceInventory(ServiceTarget target)
	{
		ManagementScope scope = target.Connect();
		Dictionary<string, List<string>> dependsOn = new(StringComparer.OrdinalIgnoreCase);
		Dictionary<string, List<string>> dependents = new(StringComparer.OrdinalIgnoreCase);
		using (ManagementObjectSearcher links = new(scope, new ObjectQuery("SELECT Antecedent, Dependent FROM Win32_DependentService")))
		{
			foreach (ManagementBaseObject link in links.Get())
			{
				string? antecedent = NameFromPath(link["Antecedent"]?.ToString());
				string? dependent = NameFromPath(link["Dependent"]?.ToString());
				if (antecedent is not null && dependent is not null)
				{
					Add(dependsOn, dependent, antecedent);
					Add(dependents, antecedent, dependent);
				}
			}
		}

		// SELECT * so that a Windows without the DelayedAutoStart property still answers; the
		// property is then read as false.
		using ManagementObjectSearcher searcher = new(scope, new ObjectQuery("SELECT * FROM Win32_Service"));
		foreach (ManagementBaseObject service in searcher.Get())
		{
			Dictionary<string, object?> values = service.Properties.Cast<PropertyData>().ToDictionary(data => data.Name, data => (object?)data.Value);
			string name = values.GetValueOrDefault("Name")?.ToString() ?? string.Empty;
			Services.Add(Create(
				property => values.GetValueOrDefault(property),
				dependsOn.TryGetValue(name, out List<string>? uses) ? uses : [],
				dependents.TryGetValue(name, out List<string>? usedBy) ? usedBy : []));
		}
	}

	/// <summary>
	/// Builds a service from its Win32_Service property values (missing ones read as empty,
	/// false or 0).
	/// </summary>
	internal static ServiceInfo Create(Func<string, object?> property, IReadOnlyList<string> dependsOn, IReadOnlyList<string> dependents)
	{
		string Text(string name) => property(name)?.ToString() ?? string.Empty;
		bool Flag(string name) => property(name) is true;
		string state = Text("State");
		string startMode = Text("StartMode");
		bool delayed = Flag("DelayedAutoStart");
		string pathName = Text("PathName");
		return new ServiceInfo(
			Text("Name"),
			Text("DisplayName"),
			Text("Description"),
			state,
			startMode,
			delayed,
			Text("StartName"),
			Convert.ToUInt32(property("ProcessId") ?? 0u),
			pathName,
			Text("ServiceType"),
			Flag("DesktopInteract"),
			Flag("AcceptPause"),
			Flag("AcceptStop"),
			dependsOn,
			dependents,
			Hint(state, startMode, delayed, pathName, dependents.Count));
	}

	/// <summary>
	/// Notes, joined with "; ": an automatic (not delayed) service that is stopped, a disabled
	/// service that others depend on, and a service hosted in svchost.exe.
	/// </summary>
	internal static string Hint(string state, string startMode, bool delayedAutoStart, string pathName, int dependentCount)
	{
		List<string> notes = [];
		if (state == "Stopped" && startMode == "Auto" && !delayedAutoStart)
		{
			notes.Add("Starts automatically but is not running");
		}
		if (startMode == "Disabled" && dependentCount > 0)
		{
			notes.Add($"Disabled, but {dependentCount} service(s) depend on it");
		}
		if (pathName.Contains("svchost.exe", StringComparison.OrdinalIgnoreCase))
		{
			notes.Add("Shares an svchost.exe host process");
		}
		return string.Join("; ", notes);
	}

	/// <summary>
	/// The Name key of a WMI object path such as
	/// \\PC\root\cimv2:Win32_Service.Name="RpcSs"; null when the path has no Name key.
	/// </summary>
	internal static string? NameFromPath(string? path)
	{
		Match match = Regex.Match(path ?? string.Empty, "Name=\"((?:[^\"\\\\]|\\\\.)*)\"");
		return match.Success ? Regex.Unescape(match.Groups[1].Value) : null;
	}

	private static void Add(Dictionary<string, List<string>> map, string key, string value)
	{
		if (!map.TryGetValue(key, out List<string>? values))
		{
			map[key] = values = [];
		}
		values.Add(value);
	}
}
