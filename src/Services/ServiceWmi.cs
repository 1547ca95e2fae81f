using System;
using System.Management;

namespace Services;

/// <summary>
/// Win32_Service access shared by the service classes: one service instance on the target,
/// its methods and the meaning of their return codes.
/// </summary>
internal static class ServiceWmi
{
	/// <summary>
	/// Reads the Win32_Service instance of the named service; throws when the service does not
	/// exist or the computer cannot be reached.
	/// </summary>
	public static ManagementObject GetService(ServiceTarget target, string serviceName)
	{
		ManagementObject service = new(target.Connect(), new ManagementPath($"Win32_Service.Name='{EscapeWql(serviceName)}'"), null);
		service.Get();
		return service;
	}

	/// <summary>
	/// Calls a Win32_Service method (fill sets its input parameters; unset ones stay null,
	/// which leaves those settings unchanged) and reports its return value with the state read
	/// back afterwards.
	/// </summary>
	public static ServiceOperationResult Invoke(ServiceTarget target, string serviceName, string method, Action<ManagementBaseObject>? fill = null)
	{
		uint code;
		using (ManagementObject service = GetService(target, serviceName))
		{
			ManagementBaseObject? input = null;
			if (fill is not null)
			{
				input = service.GetMethodParameters(method);
				fill(input);
			}
			using ManagementBaseObject output = service.InvokeMethod(method, input, null);
			code = Convert.ToUInt32(output["ReturnValue"]);
		}
		return Describe(target, serviceName, code);
	}

	/// <summary>
	/// A result for the given return code, with the service's current state, start mode and
	/// accepted controls.
	/// </summary>
	public static ServiceOperationResult Describe(ServiceTarget target, string serviceName, uint code)
	{
		using ManagementObject service = GetService(target, serviceName);
		return new ServiceOperationResult(
			code == 0,
			code,
			ReturnCodeMessage(code),
			service["State"]?.ToString() ?? "Unknown",
			service["StartMode"]?.ToString() ?? "Unknown",
			service["AcceptStop"] is true,
			service["AcceptPause"] is true);
	}

	/// <summary>
	/// Escapes backslashes and single quotes for a quoted WQL string or object path key.
	/// </summary>
	public static string EscapeWql(string value) => value.Replace("\\", "\\\\").Replace("'", "\\'");

	/// <summary>
	/// The documented meaning of a Win32_Service method return value; an unlisted value is
	/// reported with its number.
	/// </summary>
	public static string ReturnCodeMessage(uint code) => code switch
	{
		0 => "The request was accepted.",
		1 => "The request is not supported.",
		2 => "Access denied.",
		3 => "Other running services depend on this service.",
		4 => "The requested control code is not valid or not acceptable to the service.",
		5 => "The service cannot accept the requested control in its current state.",
		6 => "The service is not running.",
		7 => "The service did not respond to the request in time.",
		8 => "Unknown failure when starting the service.",
		9 => "The directory path to the service executable was not found.",
		10 => "The service is already running.",
		11 => "The service database is locked.",
		12 => "A dependency of this service has been removed from the system.",
		13 => "The service failed to find the service needed from a dependent service.",
		14 => "The service is disabled.",
		15 => "The service does not have the correct authentication to run.",
		16 => "This service is being removed from the system.",
		17 => "The service has no execution thread.",
		18 => "The service has circular dependencies when it starts.",
		19 => "A service is running under the same name.",
		20 => "The service name has invalid characters.",
		21 => "Invalid parameters have been passed to the service.",
		22 => "The account under which this service runs is either invalid or lacks the permissions to run the service.",
		23 => "The service exists in the database of services available from the system.",
		24 => "The service is currently paused in the system.",
		_ => $"Windows returned code {code}.",
	};
}
