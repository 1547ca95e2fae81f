using System;

namespace Services;

/// <summary>
/// The Log On choice for a service: the Local System account (optionally interacting with
/// the desktop) or an account with its password. AccountChanged says whether AccountName is
/// new; a blank Password with an unchanged account keeps the stored password.
/// </summary>
public sealed record ServiceLogonSettings(
	string ServiceName,
	bool UseLocalSystem,
	string AccountName,
	string? Password,
	bool DesktopInteract,
	bool AccountChanged);

/// <summary>
/// Changes the account a service of the target logs on as.
/// </summary>
public sealed class ServiceLogonConfiguration(ServiceTarget target)
{
	/// <summary>
	/// Applies the settings through Win32_Service.Change (StartName, StartPassword,
	/// DesktopInteract). Throws ArgumentException when a changed account is blank.
	/// </summary>
	public ServiceOperationResult Apply(ServiceLogonSettings settings)
	{
		(string? startName, string? password, bool desktopInteract) = BuildChange(settings);
		return ServiceWmi.Invoke(target, settings.ServiceName, "Change", input =>
		{
			if (startName is not null)
			{
				input["StartName"] = startName;
			}
			if (password is not null)
			{
				input["StartPassword"] = password;
			}
			input["DesktopInteract"] = desktopInteract;
		});
	}

	/// <summary>
	/// The Change arguments: Local System is "LocalSystem" with an empty password and the
	/// desktop choice; a changed account is passed with its password (empty for built-in
	/// accounts); an unchanged account passes only a new password, or nothing (null) when none
	/// was typed. Only Local System may interact with the desktop.
	/// </summary>
	internal static (string? StartName, string? Password, bool DesktopInteract) BuildChange(ServiceLogonSettings settings)
	{
		if (settings.UseLocalSystem)
		{
			return ("LocalSystem", string.Empty, settings.DesktopInteract);
		}
		if (settings.AccountChanged)
		{
			if (string.IsNullOrWhiteSpace(settings.AccountName))
			{
				throw new ArgumentException("Enter the account the service should log on as.");
			}
			return (settings.AccountName.Trim(), settings.Password ?? string.Empty, false);
		}
		return (null, string.IsNullOrEmpty(settings.Password) ? null : settings.Password, false);
	}
}
