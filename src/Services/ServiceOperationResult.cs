namespace Services;

/// <summary>
/// The outcome of one change or control request. ReturnCode is the Win32_Service method's
/// return value (or sc.exe's exit code); State and StartMode are the service's values read
/// back afterwards (empty when the step did not read them); AcceptStop and AcceptPause are the
/// controls the service accepts in that state.
/// </summary>
public sealed record ServiceOperationResult(
	bool Success,
	uint ReturnCode,
	string Message,
	string State,
	string StartMode,
	bool AcceptStop = false,
	bool AcceptPause = false);
