using System.Threading.Tasks;

namespace NetworkDiagnostics
{
    /// <summary>
    /// Outcome of one repair; Message is the command transcript, followed by a restart note for
    /// the resets that need one.
    /// </summary>
    public sealed record NetworkRepairResult(
        string Operation,
        bool Success,
        string Message);

    /// <summary>
    /// The machine-wide network repairs of the Network page. Each runs Windows' own tools on a
    /// pool thread and needs an elevated process to succeed.
    /// </summary>
    public sealed class NetworkRepairActions
    {
        public Task<NetworkRepairResult> FlushDns() => RunAsync("Flush DNS cache", "", new NetworkCommand("ipconfig.exe", "/flushdns"));

        public Task<NetworkRepairResult> RegisterDns() => RunAsync("Register DNS", "", new NetworkCommand("ipconfig.exe", "/registerdns"));

        /// <summary>
        /// Releases and renews the DHCP leases of every adapter; connections drop in between.
        /// </summary>
        public Task<NetworkRepairResult> ReleaseRenewDhcp() => RunAsync(
            "Release and renew DHCP",
            "",
            new NetworkCommand("ipconfig.exe", "/release"),
            new NetworkCommand("ipconfig.exe", "/renew"));

        public Task<NetworkRepairResult> ResetWinHttpProxy() => RunAsync("Reset WinHTTP proxy", "", new NetworkCommand("netsh.exe", "winhttp reset proxy"));

        public Task<NetworkRepairResult> ResetWinsock() => RunAsync("Reset Winsock", RestartNote, new NetworkCommand("netsh.exe", "winsock reset"));

        public Task<NetworkRepairResult> ResetTcpIp() => RunAsync("Reset TCP/IP", RestartNote, new NetworkCommand("netsh.exe", "int ip reset"));

        private const string RestartNote = "Restart Windows to finish the reset.";

        private static Task<NetworkRepairResult> RunAsync(string operation, string successNote, params NetworkCommand[] commands)
        {
            return Task.Run(() =>
            {
                (bool success, string message) = NetworkCommands.RunAll(commands);
                if (success && successNote.Length > 0)
                {
                    message = message + "\n" + successNote;
                }

                return new NetworkRepairResult(operation, success, message);
            });
        }
    }
}
