using System.Collections.Generic;
using System.Linq;
using System.Management;

namespace Services;

/// <summary>
/// The services and drivers a service depends on and the services that depend on it, each as
/// "Display name (Name)", sorted.
/// </summary>
public sealed record ServiceDependencies(
	IReadOnlyList<string> DependsOn,
	IReadOnlyList<string> Dependents);

/// <summary>
/// Reads a service's dependencies on the target through Win32_DependentService associations.
/// </summary>
public sealed class ServiceDependencyReader(ServiceTarget target)
{
	public ServiceDependencies Get(string serviceName)
	{
		ManagementScope scope = target.Connect();
		return new ServiceDependencies(Query(scope, serviceName, "Antecedent"), Query(scope, serviceName, "Dependent"));
	}

	/// <summary>
	/// The associated services or drivers that play resultRole: "Antecedent" gives what the
	/// service depends on, "Dependent" what depends on it.
	/// </summary>
	private static List<string> Query(ManagementScope scope, string serviceName, string resultRole)
	{
		ObjectQuery query = new($"ASSOCIATORS OF {{Win32_Service.Name='{ServiceWmi.EscapeWql(serviceName)}'}} WHERE AssocClass = Win32_DependentService ResultRole = {resultRole}");
		using ManagementObjectSearcher searcher = new(scope, query);
		return searcher.Get()
			.Cast<ManagementBaseObject>()
			.Select(item => $"{item["DisplayName"]} ({item["Name"]})")
			.Order()
			.ToList();
	}
}
