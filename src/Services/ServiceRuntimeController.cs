using System;
using System.Threading;

namespace Services;

/// <summary>
/// Starts, stops, restarts, pauses and resumes services of the target through the
/// Win32_Service methods.
/// </summary>
public sealed class ServiceRuntimeController(ServiceTarget target)
{
	private static readonly TimeSpan StateTimeout = TimeSpan.FromSeconds(30);

	public ServiceOperationResult Start(string serviceName) => Control(serviceName, "StartService", "Running");

	public ServiceOperationResult Stop(string serviceName) => Control(serviceName, "StopService", "Stopped");

	public ServiceOperationResult Pause(string serviceName) => Control(serviceName, "PauseService", "Paused");

	public ServiceOperationResult Resume(string serviceName) => Control(serviceName, "ResumeService", "Running");

	/// <summary>
	/// Stops the service and, once it has stopped, starts it again; a failed stop is returned
	/// without starting.
	/// </summary>
	public ServiceOperationResult Restart(string serviceName)
	{
		ServiceOperationResult stop = Stop(serviceName);
		return stop.Success ? Start(serviceName) : stop;
	}

	/// <summary>
	/// Whether a control ("Start", "Stop", "Restart", "Pause", "Resume") can reasonably be tried
	/// on a service in the given Win32_Service state with the given accepted controls.
	/// </summary>
	public static bool IsAvailable(string operation, string state, bool acceptStop, bool acceptPause) => operation switch
	{
		"Start" => state == "Stopped",
		"Stop" => acceptStop && state is "Running" or "Paused",
		"Restart" => acceptStop && state == "Running",
		"Pause" => acceptPause && state == "Running",
		"Resume" => acceptPause && state == "Paused",
		_ => false,
	};

	/// <summary>
	/// Sends the control, then polls for up to 30 seconds until the service reaches the
	/// expected state. A request Windows accepted but the service has not finished in time is
	/// reported as a failure with the state last seen.
	/// </summary>
	private ServiceOperationResult Control(string serviceName, string method, string expectedState)
	{
		ServiceOperationResult result = ServiceWmi.Invoke(target, serviceName, method);
		if (!result.Success)
		{
			return result;
		}
		DateTime deadline = DateTime.UtcNow + StateTimeout;
		while (result.State != expectedState && DateTime.UtcNow < deadline)
		{
			Thread.Sleep(500);
			result = ServiceWmi.Describe(target, serviceName, 0);
		}
		return result.State == expectedState
			? result
			: result with { Success = false, Message = $"Windows accepted the request, but the service is still {result.State} after {StateTimeout.TotalSeconds:0} seconds." };
	}
}
