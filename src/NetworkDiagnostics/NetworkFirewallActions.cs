using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace NetworkDiagnostics
{
    public enum NetworkFirewallProfile
    {
        Domain,
        Private,
        Public
    }

    /// <summary>
    /// Outcome of switching one firewall profile; Message is the netsh transcript.
    /// </summary>
    public sealed record NetworkFirewallActionResult(
        NetworkFirewallProfile Profile,
        bool Enabled,
        bool Success,
        string Message);

    /// <summary>
    /// Switches Windows Defender Firewall profiles with netsh advfirewall (needs elevation).
    /// </summary>
    public sealed class NetworkFirewallActions
    {
        /// <summary>
        /// A failure is returned in the result, never thrown.
        /// </summary>
        public Task<NetworkFirewallActionResult> SetProfileEnabled(NetworkFirewallProfile profile, bool enabled)
        {
            return Task.Run(() =>
            {
                (bool success, string message) = NetworkCommands.RunAll(new[] { GetCommand(profile, enabled) });
                return new NetworkFirewallActionResult(profile, enabled, success, message);
            });
        }

        internal static NetworkCommand GetCommand(NetworkFirewallProfile profile, bool enabled)
        {
            return new NetworkCommand("netsh.exe", "advfirewall set " + profile.ToString().ToLowerInvariant() + "profile state " + (enabled ? "on" : "off"));
        }

        /// <summary>
        /// Folds the results of several profiles into one action result: it succeeds only when
        /// every profile did, and its message holds one paragraph per profile.
        /// </summary>
        public static NetworkAdapterActionResult Combine(string operation, IReadOnlyList<NetworkFirewallActionResult> results)
        {
            return new NetworkAdapterActionResult(
                operation,
                results.Count > 0 && results.All(result => result.Success),
                string.Join("\n\n", results.Select(result =>
                    result.Profile + " profile " + (result.Enabled ? "on" : "off") + ": " + (result.Success ? "done" : "failed") + "\n" + result.Message)));
        }
    }
}
