using System.Collections.Generic;
using System.Management;

namespace Services;

/// <summary>
/// An account a service can log on as; Caption is "DOMAIN\Name", the form Win32_Service
/// takes as StartName.
/// </summary>
public sealed record ServiceAccount(
	string Name,
	string Domain,
	string Caption);

/// <summary>
/// Lists the accounts offered in the Log On picker for the target computer.
/// </summary>
public sealed class ServiceAccountReader(ServiceTarget target)
{
	/// <summary>
	/// The built-in Local Service and Network Service accounts, then the enabled local user
	/// accounts of the target (Win32_UserAccount).
	/// </summary>
	public IReadOnlyList<ServiceAccount> GetLocalAccounts()
	{
		List<ServiceAccount> accounts =
		[
			new("LocalService", "NT AUTHORITY", @"NT AUTHORITY\LocalService"),
			new("NetworkService", "NT AUTHORITY", @"NT AUTHORITY\NetworkService"),
		];
		using ManagementObjectSearcher searcher = new(target.Connect(),
			new ObjectQuery("SELECT Name, Domain, Caption FROM Win32_UserAccount WHERE LocalAccount = TRUE AND Disabled = FALSE"));
		foreach (ManagementBaseObject account in searcher.Get())
		{
			accounts.Add(new ServiceAccount(
				account["Name"]?.ToString() ?? string.Empty,
				account["Domain"]?.ToString() ?? string.Empty,
				account["Caption"]?.ToString() ?? string.Empty));
		}
		return accounts;
	}
}
