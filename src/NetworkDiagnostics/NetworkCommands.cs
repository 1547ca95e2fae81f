using System;
using System.Collections.Generic;
using System.Text;

namespace NetworkDiagnostics
{
    /// <summary>
    /// One command line of a network action, for example netsh.exe with its arguments.
    /// </summary>
    public sealed record NetworkCommand(string FileName, string Arguments);

    internal static class NetworkCommands
    {
        /// <summary>
        /// Three minutes: a DHCP renew on an adapter without a reachable server can take over a
        /// minute before ipconfig gives up.
        /// </summary>
        private const int TimeoutMilliseconds = 180000;

        /// <summary>
        /// Runs every command in order, even after one fails, so a release is always followed by
        /// its renew. Success means every command exited with 0. The message is a transcript:
        /// each command line, then its output, its error text or the reason it could not start.
        /// </summary>
        internal static (bool Success, string Message) RunAll(IEnumerable<NetworkCommand> commands)
        {
            bool success = true;
            StringBuilder transcript = new StringBuilder();

            foreach (NetworkCommand command in commands)
            {
                transcript.AppendLine("> " + command.FileName + " " + command.Arguments);
                try
                {
                    NetworkDiagnosticsInfo.CommandResult result = NetworkDiagnosticsInfo.RunCommand(command.FileName, command.Arguments, TimeoutMilliseconds);
                    AppendText(transcript, result.Output);
                    AppendText(transcript, result.Error);
                    if (!result.Succeeded)
                    {
                        success = false;
                        transcript.AppendLine("The command did not succeed.");
                    }
                }
                catch (Exception exception)
                {
                    // A missing executable (for example on a system without netsh) lands here.
                    success = false;
                    transcript.AppendLine("The command could not run: " + exception.Message);
                }
            }

            return (success, transcript.ToString().Trim());
        }

        private static void AppendText(StringBuilder transcript, string text)
        {
            if (!string.IsNullOrWhiteSpace(text))
            {
                transcript.AppendLine(text.Trim());
            }
        }

        /// <summary>
        /// Puts a name in double quotes for netsh and ipconfig; embedded quotes are removed
        /// because neither tool accepts them inside a quoted name.
        /// </summary>
        internal static string Quote(string value)
        {
            return "\"" + value.Replace("\"", "") + "\"";
        }
    }
}
