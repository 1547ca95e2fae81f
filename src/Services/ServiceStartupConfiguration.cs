namespace Services;

/// <summary>
/// Changes how Windows starts a service of the target.
/// </summary>
public sealed class ServiceStartupConfiguration(ServiceTarget target)
{
	/// <summary>
	/// Sets the start mode through Win32_Service.ChangeStartMode; for "Automatic" and
	/// "Automatic (Delayed Start)" sc.exe then sets or clears delayed start, which WMI cannot
	/// change. Throws ArgumentException for an unknown startup type.
	/// </summary>
	public ServiceOperationResult ChangeStartMode(string serviceName, string? startMode)
	{
		(string mode, bool? delayed) = ServiceStartModes.Parse(startMode);
		ServiceOperationResult result = ServiceWmi.Invoke(target, serviceName, "ChangeStartMode", input => input["StartMode"] = mode);
		if (!result.Success || delayed is null)
		{
			return result;
		}
		(int exitCode, string output) = ScCommand.Run(target, "config", serviceName, "start=", delayed.Value ? "delayed-auto" : "auto");
		return exitCode == 0
			? result
			: ScCommand.ToResult(exitCode, output) with { State = result.State, StartMode = result.StartMode };
	}
}
