using System;
using System.IO;
using Microsoft.Win32;

namespace SystemServices.Power
{
    /// <summary>
    /// The power page's changes: Fast Startup (registry), hibernation and the battery report
    /// (powercfg). Each needs administrator rights except the report, and none throws: a failure
    /// comes back as a nonzero exit code with its message.
    /// </summary>
    internal static class PowerActions
    {
        private const string SessionManagerPowerKey = @"SYSTEM\CurrentControlSet\Control\Session Manager\Power";

        /// <summary>
        /// Sets HKLM\...\Session Manager\Power HiberbootEnabled to 1 or 0. Fast Startup also needs
        /// hibernation on to take effect.
        /// </summary>
        public static CommandResult SetFastStartup(bool enabled)
        {
            try
            {
                using RegistryKey key = Registry.LocalMachine.OpenSubKey(SessionManagerPowerKey, writable: true)
                    ?? throw new InvalidOperationException($@"HKLM\{SessionManagerPowerKey} was not found.");
                key.SetValue("HiberbootEnabled", enabled ? 1 : 0, RegistryValueKind.DWord);
                return new CommandResult(0, enabled ? "Fast Startup turned on." : "Fast Startup turned off.");
            }
            catch (Exception exception)
            {
                return new CommandResult(-1, $"Fast Startup could not be changed: {exception.Message}");
            }
        }

        /// <summary>
        /// Runs powercfg /hibernate on|off. Turning hibernation off also turns Fast Startup off.
        /// </summary>
        public static CommandResult SetHibernate(bool enabled)
        {
            return PowerCommandRunner.Run("powercfg.exe", enabled ? "/hibernate on" : "/hibernate off");
        }

        /// <summary>
        /// Runs powercfg /batteryreport into <paramref name="outputPath"/> (an .html file). A zero
        /// exit code without the file counts as a failure.
        /// </summary>
        public static CommandResult CreateBatteryReport(string outputPath)
        {
            CommandResult result = PowerCommandRunner.Run("powercfg.exe", $"/batteryreport /output \"{outputPath}\"", 120000);
            return result.ExitCode == 0 && !File.Exists(outputPath)
                ? new CommandResult(-1, $"{result.Output}{Environment.NewLine}The report {outputPath} was not written.".Trim())
                : result;
        }
    }
}
