using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace NetworkDiagnostics
{
    /// <summary>
    /// Outcome of an adapter, IP, DNS or proxy action of the Network page; Message is the command
    /// transcript or the error text.
    /// </summary>
    public sealed record NetworkAdapterActionResult(
        string Operation,
        bool Success,
        string Message);

    /// <summary>
    /// Builds the actions on one adapter (addressing, DNS servers, DHCP lease, enable/disable) as
    /// netsh and ipconfig command lines, and holds the checks their inputs must pass first. The
    /// adapter is named by its interface name, as NetworkInterface.Name reports it.
    /// </summary>
    public static class NetworkIpRepairActionCatalog
    {
        /// <summary>
        /// Label and Description are the confirmation texts; Commands run in order.
        /// </summary>
        public sealed record NetworkIpAction(
            string Label,
            string Description,
            IReadOnlyList<NetworkCommand> Commands);

        /// <summary>
        /// An empty gateway removes the default gateway of the adapter. The values are expected
        /// to have passed ValidateStaticIpv4.
        /// </summary>
        public static NetworkIpAction SetStaticIpv4(string interfaceName, string address, string mask, string gateway)
        {
            string gatewayText = string.IsNullOrWhiteSpace(gateway) ? "none" : gateway.Trim();
            return new NetworkIpAction(
                "Set static IPv4",
                $"{interfaceName} gets the fixed address {address.Trim()}, mask {mask.Trim()} and gateway {gatewayText}, and stops using DHCP for IPv4. A wrong value can cut this PC off the network.",
                new[] { new NetworkCommand("netsh.exe", $"interface ipv4 set address name={NetworkCommands.Quote(interfaceName)} source=static address={address.Trim()} mask={mask.Trim()} gateway={gatewayText}") });
        }

        public static NetworkIpAction SetIpv4Dhcp(string interfaceName)
        {
            return new NetworkIpAction(
                "Use DHCP for IPv4",
                $"{interfaceName} drops its fixed IPv4 address and asks the network's DHCP server for one.",
                new[] { new NetworkCommand("netsh.exe", $"interface ipv4 set address name={NetworkCommands.Quote(interfaceName)} source=dhcp") });
        }

        /// <summary>
        /// Releases the adapter's lease, then asks for a new one; the renew runs even when the
        /// release fails.
        /// </summary>
        public static NetworkIpAction RenewDhcp(string interfaceName)
        {
            return new NetworkIpAction(
                "Renew DHCP lease",
                $"{interfaceName} releases its DHCP lease and requests a new one. Its connections drop for a moment.",
                new[]
                {
                    new NetworkCommand("ipconfig.exe", "/release " + NetworkCommands.Quote(interfaceName)),
                    new NetworkCommand("ipconfig.exe", "/renew " + NetworkCommands.Quote(interfaceName))
                });
        }

        /// <summary>
        /// Sets the preferred server and, when one is given, adds the alternate as the second
        /// entry. The values are expected to have passed ValidateDnsServers.
        /// </summary>
        public static NetworkIpAction SetDnsServers(string interfaceName, string primary, string secondary)
        {
            string name = NetworkCommands.Quote(interfaceName);
            List<NetworkCommand> commands = new List<NetworkCommand>
            {
                new NetworkCommand("netsh.exe", $"interface ipv4 set dnsservers name={name} source=static address={primary.Trim()} register=primary validate=no")
            };
            if (!string.IsNullOrWhiteSpace(secondary))
            {
                commands.Add(new NetworkCommand("netsh.exe", $"interface ipv4 add dnsservers name={name} address={secondary.Trim()} index=2 validate=no"));
            }

            string servers = string.IsNullOrWhiteSpace(secondary) ? primary.Trim() : primary.Trim() + " and " + secondary.Trim();
            return new NetworkIpAction(
                "Set DNS servers",
                $"{interfaceName} resolves names through {servers} instead of the servers it has now.",
                commands);
        }

        public static NetworkIpAction SetDnsDhcp(string interfaceName)
        {
            return new NetworkIpAction(
                "Use DHCP for DNS",
                $"{interfaceName} drops its fixed IPv4 DNS servers and uses the ones DHCP hands out.",
                new[] { new NetworkCommand("netsh.exe", $"interface ipv4 set dnsservers name={NetworkCommands.Quote(interfaceName)} source=dhcp") });
        }

        public static NetworkIpAction SetAdapterEnabled(string interfaceName, bool enabled)
        {
            return new NetworkIpAction(
                enabled ? "Enable adapter" : "Disable adapter",
                enabled
                    ? $"{interfaceName} is switched on again."
                    : $"{interfaceName} is switched off. If this PC is connected through it, the connection ends until the adapter is enabled again.",
                new[] { new NetworkCommand("netsh.exe", $"interface set interface name={NetworkCommands.Quote(interfaceName)} admin={(enabled ? "enabled" : "disabled")}") });
        }

        /// <summary>
        /// Returns why the values cannot be set, or null when they can: the address and the mask
        /// are IPv4 addresses. Other faults netsh reports itself.
        /// </summary>
        public static string? ValidateStaticIpv4(string address, string mask, string gateway)
        {
            if (!TryParseIpv4(address, out _))
            {
                return "Enter the IPv4 address as four numbers from 0 to 255, for example 192.168.1.20.";
            }

            return TryParseIpv4(mask, out _) ? null : "Enter a subnet mask such as 255.255.255.0.";
        }

        /// <summary>
        /// Returns why the servers cannot be set, or null: the preferred server is a required IPv4
        /// address; the optional alternate netsh checks itself.
        /// </summary>
        public static string? ValidateDnsServers(string primary, string secondary)
        {
            return TryParseIpv4(primary, out _) ? null : "Enter the preferred DNS server as an IPv4 address, for example 1.1.1.1.";
        }

        /// <summary>
        /// Splits "192.168.1.20/24" into the address and the mask "255.255.255.0"; IPv6 or
        /// malformed text gives null.
        /// </summary>
        public static (string Address, string Mask)? SplitIpv4Address(string addressWithPrefix)
        {
            string[] parts = addressWithPrefix.Split('/');
            if (parts.Length != 2 ||
                !TryParseIpv4(parts[0], out _) ||
                !int.TryParse(parts[1], NumberStyles.None, CultureInfo.InvariantCulture, out int prefix) ||
                prefix > 32)
            {
                return null;
            }

            uint mask = prefix == 0 ? 0 : uint.MaxValue << (32 - prefix);
            return (parts[0], $"{mask >> 24}.{(mask >> 16) & 255}.{(mask >> 8) & 255}.{mask & 255}");
        }

        /// <summary>
        /// Accepts exactly four dot-separated decimal numbers of up to three digits, each 0-255;
        /// IPAddress.TryParse is not used because it also takes short forms such as "10.1".
        /// </summary>
        private static bool TryParseIpv4(string text, out uint value)
        {
            value = 0;
            string[] parts = (text ?? "").Trim().Split('.');
            if (parts.Length != 4)
            {
                return false;
            }

            foreach (string part in parts)
            {
                if (part.Length == 0 || part.Length > 3 || !part.All(char.IsAsciiDigit) ||
                    !byte.TryParse(part, NumberStyles.None, CultureInfo.InvariantCulture, out byte octet))
                {
                    return false;
                }

                value = (value << 8) | octet;
            }

            return true;
        }
    }

    /// <summary>
    /// Runs the commands of an adapter action on a pool thread; a failing or missing command is
    /// reported in the result, not thrown.
    /// </summary>
    public sealed class NetworkIpRepairActionService
    {
        public Task<NetworkAdapterActionResult> ApplyAsync(NetworkIpRepairActionCatalog.NetworkIpAction action)
        {
            return Task.Run(() =>
            {
                (bool success, string message) = NetworkCommands.RunAll(action.Commands);
                return new NetworkAdapterActionResult(action.Label, success, message);
            });
        }
    }
}
