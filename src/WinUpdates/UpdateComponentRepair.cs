/*
 * Clears the Windows Update cache by stopping three services, renaming two cache folders to
 * timestamped backups and starting the services again. The services are stopped first so the
 * renames are not blocked by files still in use. The finally block always runs the restart, even
 * after a stop failure. Every step adds a line to one combined message.
 */
using System.ServiceProcess;

namespace WinUpdates;

/// <summary>
/// Resets the Windows Update cache: stops wuauserv, bits and cryptsvc, renames
/// %windir%\SoftwareDistribution and %windir%\System32\catroot2 to timestamped backup names, and
/// starts the services again (also when a rename failed).
/// </summary>
public sealed class UpdateComponentRepair
{
    /// <summary>
    /// The services are stopped and later restarted in this order.
    /// </summary>
    private static readonly string[] CacheServices = ["wuauserv", "bits", "cryptsvc"];

    public UpdateOperationResult ResetUpdateCache()
    {
        string windows = Environment.GetFolderPath(Environment.SpecialFolder.Windows);
        // GetFolderPath returns an empty string when the folder cannot be found.
        if (string.IsNullOrEmpty(windows))
        {
            return UpdateOperationResult.Failure("Windows Update cache reset", "the Windows folder could not be found.");
        }

        List<string> lines = [];
        bool success = true;
        try
        {
            foreach (string name in CacheServices)
            {
                using ServiceController controller = new(name);
                // If a service is not stopped within 60 seconds, WaitForStatus throws; the catch
                // then skips both renames. A service name that does not exist throws when Status
                // is read.
                if (controller.Status != ServiceControllerStatus.Stopped)
                {
                    controller.Stop();
                    controller.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(60));
                }
            }

            // One timestamp for both folders, so both backups share the same suffix.
            DateTime now = DateTime.Now;
            foreach (string folder in new[] { Path.Combine(windows, "SoftwareDistribution"), Path.Combine(windows, "System32", "catroot2") })
            {
                (bool renamed, string message) = RenameFolder(folder, now);
                // A failed rename clears success but does not stop the next folder from being
                // renamed.
                success &= renamed;
                lines.Add(message);
            }
        }
        catch (Exception error)
        {
            success = false;
            lines.Add(UpdateOperationResult.FromException("Stopping the update services", error).Result);
        }
        finally
        {
            foreach (string name in CacheServices)
            {
                try
                {
                    using ServiceController controller = new(name);
                    // Starts every service that is stopped at this point, including one that was
                    // already stopped before the reset began.
                    if (controller.Status == ServiceControllerStatus.Stopped)
                    {
                        controller.Start();
                    }
                }
                catch (Exception error)
                {
                    success = false;
                    lines.Add($"{name} could not be started again: {error.Message}");
                }
            }
        }

        // Never asks for a restart and carries no agent codes; success is false if any stop,
        // rename or start failed.
        return new UpdateOperationResult(success, string.Join(Environment.NewLine, lines), false, 0, 0);
    }

    /// <summary>"C:\Windows\catroot2" at 2024-05-01 13:45:10 becomes "C:\Windows\catroot2.bak-20240501134510".</summary>
    public static string BackupName(string folder, DateTime now) =>
        $"{folder.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)}.bak-{now:yyyyMMddHHmmss}";

    /// <summary>
    /// Renames the folder to its backup name. A folder that does not exist counts as done; a
    /// failed rename returns false with the reason.
    /// </summary>
    internal static (bool Renamed, string Message) RenameFolder(string folder, DateTime now)
    {
        // A folder that does not exist has nothing to back up, so it counts as success.
        if (!Directory.Exists(folder))
        {
            return (true, $"{folder} does not exist; nothing to rename.");
        }

        string backup = BackupName(folder, now);
        try
        {
            // Fails if the backup name already exists, for example after two resets within the
            // same second.
            Directory.Move(folder, backup);
            return (true, $"{folder} renamed to {backup}.");
        }
        catch (Exception error)
        {
            return (false, $"{folder} could not be renamed: {error.Message}");
        }
    }
}
