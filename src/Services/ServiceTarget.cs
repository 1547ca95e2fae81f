using System;
using System.Management;

namespace Services;

/// <summary>
/// The computer whose services are managed. Surrounding whitespace and leading backslashes
/// are removed, so "\\SERVER" and "SERVER" name the same machine; a blank name means the
/// local computer.
/// </summary>
public sealed record ServiceTarget
{
	public static ServiceTarget Local { get; } = new ServiceTarget((string?)null);

	public ServiceTarget(string? machineName)
	{
		string name = (machineName ?? string.Empty).Trim().TrimStart('\\').Trim();
		MachineName = name.Length == 0 ? null : name;
	}

	public string? MachineName { get; }

	public bool IsLocal => MachineName is null;

	public string DisplayName => MachineName ?? Environment.MachineName;

	/// <summary>
	/// The WMI namespace of the target: \\.\root\cimv2 for the local computer, otherwise
	/// \\computer\root\cimv2.
	/// </summary>
	internal string ScopePath => $@"\\{MachineName ?? "."}\root\cimv2";

	/// <summary>
	/// Connects to the target's root\cimv2 with the current Windows credentials; throws when
	/// the computer cannot be reached or WMI is not available.
	/// </summary>
	internal ManagementScope Connect()
	{
		ManagementScope scope = new(ScopePath, new ConnectionOptions
		{
			Impersonation = ImpersonationLevel.Impersonate,
			EnablePrivileges = true,
		});
		scope.Connect();
		return scope;
	}

	/// <summary>
	/// The sc.exe argument list for this target: a remote computer goes first as \\computer,
	/// the local computer adds nothing.
	/// </summary>
	internal string[] ScArguments(params string[] arguments) =>
		IsLocal ? arguments : [@"\\" + MachineName, .. arguments];
}
