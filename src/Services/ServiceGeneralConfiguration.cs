namespace Services;

/// <summary>
/// Changes the display name and description of a service of the target.
/// </summary>
public sealed class ServiceGeneralConfiguration(ServiceTarget target)
{
	/// <summary>
	/// Sets the display name through Win32_Service.Change, leaving every other setting as it is.
	/// </summary>
	public ServiceOperationResult ChangeDisplayName(string serviceName, string displayName) =>
		ServiceWmi.Invoke(target, serviceName, "Change", input => input["DisplayName"] = displayName);

	/// <summary>
	/// Sets the description with "sc description" (Win32_Service cannot change it); an empty
	/// text clears it.
	/// </summary>
	public ServiceOperationResult ChangeDescription(string serviceName, string description)
	{
		(int exitCode, string output) = ScCommand.Run(target, "description", serviceName, description);
		return ScCommand.ToResult(exitCode, output);
	}
}
