using System.Diagnostics;
using System.ServiceProcess;

namespace WinUpdates;

/// <summary>
/// State of one service Windows Update depends on (wuauserv, bits, cryptsvc, ...).
/// </summary>
public sealed record UpdateServiceStatus(
    string Name,
    string DisplayName,
    string Importance,
    string Detail,
    string StartMode,
    string State);

/// <summary>
/// The services Windows Update depends on: reads their start mode and state, and repairs the
/// required ones (a disabled one gets its needed start mode back through sc.exe, a stopped one is
/// started).
/// </summary>
public sealed class UpdateServices
{
    private sealed record Dependency(string Name, string Importance, string NeededStartMode, string Role);

    private static readonly Dependency[] Dependencies =
    [
        new("wuauserv", "Required", "demand", "Searches for, downloads and installs updates."),
        new("bits", "Required", "demand", "Transfers update files in the background."),
        new("cryptsvc", "Required", "auto", "Checks the signatures of update packages."),
        new("UsoSvc", "Required", "delayed-auto", "Schedules scans and installs and manages restarts."),
        new("WaaSMedicSvc", "Recommended", "demand", "Repairs Windows Update components."),
        new("DoSvc", "Recommended", "delayed-auto", "Delivery Optimization: shares update downloads."),
    ];

    public IReadOnlyList<UpdateServiceStatus> Services { get; private set; } = [];

    /// <summary>Reads every service; one that cannot be read shows the state "Unavailable" with the reason.</summary>
    public void CheckStatus()
    {
        List<UpdateServiceStatus> services = [];
        foreach (Dependency dependency in Dependencies)
        {
            try
            {
                using ServiceController controller = new(dependency.Name);
                services.Add(new UpdateServiceStatus(
                    dependency.Name,
                    controller.DisplayName,
                    dependency.Importance,
                    dependency.Role,
                    controller.StartType.ToString(),
                    controller.Status.ToString()));
            }
            catch (Exception error)
            {
                services.Add(new UpdateServiceStatus(dependency.Name, dependency.Name, dependency.Importance, error.Message, "Unknown", "Unavailable"));
            }
        }

        Services = services;
    }

    /// <summary>
    /// Gives every disabled required service its needed start mode and starts every stopped one,
    /// then reads the state again. Throws, after that read, with the failures joined when any
    /// service could not be repaired.
    /// </summary>
    public void EnsureRunning()
    {
        List<string> failures = [];
        foreach (Dependency dependency in Dependencies.Where(dependency => dependency.Importance == "Required"))
        {
            try
            {
                using ServiceController controller = new(dependency.Name);
                if (controller.StartType == ServiceStartMode.Disabled)
                {
                    RunSc("config", dependency.Name, "start=", dependency.NeededStartMode);
                }

                controller.Refresh();
                if (controller.Status == ServiceControllerStatus.Stopped)
                {
                    controller.Start();
                    controller.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(30));
                }
            }
            catch (Exception error)
            {
                failures.Add($"{dependency.Name}: {error.Message}");
            }
        }

        CheckStatus();
        if (failures.Count > 0)
        {
            throw new InvalidOperationException(string.Join(" ", failures));
        }
    }

    /// <summary>
    /// "Healthy" when running, "Critical" when a required service is disabled or unavailable,
    /// "Warning" when a recommended one is, and "Idle" for a stopped service that Windows starts on
    /// demand.
    /// </summary>
    public static string Health(UpdateServiceStatus service) =>
        service.State == nameof(ServiceControllerStatus.Running) ? "Healthy"
        : service.StartMode == nameof(ServiceStartMode.Disabled) || service.State == "Unavailable"
            ? service.Importance == "Required" ? "Critical" : "Warning"
        : "Idle";

    private static void RunSc(params string[] arguments)
    {
        ProcessStartInfo startInfo = new("sc.exe") { UseShellExecute = false, CreateNoWindow = true, RedirectStandardOutput = true };
        foreach (string argument in arguments)
        {
            startInfo.ArgumentList.Add(argument);
        }

        using Process process = Process.Start(startInfo) ?? throw new InvalidOperationException("sc.exe did not start.");
        string output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        if (process.ExitCode != 0)
        {
            throw new InvalidOperationException($"sc.exe {string.Join(' ', arguments)} failed ({process.ExitCode}): {output.Trim()}");
        }
    }
}
