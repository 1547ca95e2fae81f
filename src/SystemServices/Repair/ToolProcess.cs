using System;
using System.Diagnostics;
using System.Text;

namespace SystemServices.Repair
{
    /// <summary>
    /// What one command printed and how it ended; the command line is kept for display.
    /// </summary>
    public sealed record ToolRunResult(int ExitCode, string Output, string Command);

    /// <summary>
    /// Runs a Windows tool without a window and collects what it prints.
    /// </summary>
    internal static class ToolProcess
    {
        /// <summary>
        /// Environment variables in the file and arguments are expanded first. Never throws: a
        /// tool that cannot start gives exit code -1 with the reason as its output. Standard error
        /// follows standard output.
        /// </summary>
        public static ToolRunResult Run(string fileName, string arguments)
        {
            string file = Environment.ExpandEnvironmentVariables(fileName);
            string args = Environment.ExpandEnvironmentVariables(arguments);
            string command = (file + " " + args).Trim();
            try
            {
                using Process process = new()
                {
                    StartInfo = new ProcessStartInfo(file, args)
                    {
                        UseShellExecute = false,
                        RedirectStandardOutput = true,
                        RedirectStandardError = true,
                        CreateNoWindow = true,
                    },
                };
                process.Start();
                // Read whole, not by line events: those split at a bare carriage return as well.
                Task<string> output = process.StandardOutput.ReadToEndAsync();
                Task<string> error = process.StandardError.ReadToEndAsync();
                process.WaitForExit();
                return new ToolRunResult(process.ExitCode, CleanOutput(output.Result + Environment.NewLine + error.Result), command);
            }
            catch (Exception exception)
            {
                return new ToolRunResult(-1, exception.Message, command);
            }
        }

        /// <summary>
        /// sfc writes UTF-16 even when redirected, which reads back with a NUL after every
        /// character; NULs and blank lines go, and DISM's carriage-return progress keeps only its
        /// last state.
        /// </summary>
        internal static string CleanOutput(string text)
        {
            StringBuilder cleaned = new();
            foreach (string line in text.Replace("\0", "").Split('\n'))
            {
                string last = line.TrimEnd('\r').Split('\r')[^1].TrimEnd();
                if (last.Length > 0)
                {
                    cleaned.AppendLine(last);
                }
            }

            return cleaned.ToString().TrimEnd();
        }
    }
}
