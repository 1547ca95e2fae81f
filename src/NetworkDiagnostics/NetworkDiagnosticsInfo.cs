/*
 * Gathers a one-time snapshot of the Windows machine's network state when the object is
 * constructed. It covers adapters, firewall and proxy settings, the public address, DNS, ping and
 * traceroute results, listening ports, ARP neighbours and routing tables. Each section is read by
 * its own static helper, and Collect runs them in a fixed order through TryCollect. A section that
 * throws leaves its placeholder value and adds a warning instead of stopping the rest. Data comes
 * from System.Net.NetworkInformation, WMI, the registry, an HTTP lookup, and console tools run by
 * RunCommand. Their text output goes to internal parsers that take the captured output as a plain
 * string, separate from the methods that run the tools.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Management;
using System.Net;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.Win32;

namespace NetworkDiagnostics
{
    /// <summary>
    /// Every result property has a private setter and is filled only during construction; nothing
    /// refreshes them afterwards.
    /// </summary>
    public class NetworkDiagnosticsInfo
    {
        public List<NetworkAdapterInfo> Adapters { get; private set; } = new List<NetworkAdapterInfo>();
        public string PublicIp { get; private set; } = "Unknown";
        public NetworkDnsTestResult DnsTest { get; private set; }
        public NetworkPingSummary PingSummary { get; private set; }
        public List<NetworkTraceHop> TraceRoute { get; private set; } = new List<NetworkTraceHop>();
        public List<NetworkEndpointInfo> ListeningPorts { get; private set; } = new List<NetworkEndpointInfo>();
        public List<LocalNetworkDeviceInfo> LocalDevices { get; private set; } = new List<LocalNetworkDeviceInfo>();
        public List<NetworkRouteInfo> Routes { get; private set; } = new List<NetworkRouteInfo>();
        public NetworkProxyInfo Proxy { get; private set; }
        public NetworkFirewallInfo Firewall { get; private set; }
        public bool VpnDetected { get; private set; }
        public string VpnReason { get; private set; } = "No VPN adapter detected";
        /// <summary>
        /// Holds one entry per section that threw, in the form "Section: ExceptionType - message";
        /// it stays empty when every section completed.
        /// </summary>
        public List<string> Warnings { get; private set; } = new List<string>();

        public NetworkDiagnosticsInfo()
        {
            // Placeholders are set before Collect so that, when a section throws, its property
            // still holds a "Not tested" or "Unknown" result rather than null.
            DnsTest = new NetworkDnsTestResult("www.microsoft.com", false, "", 0, "Not tested");
            PingSummary = new NetworkPingSummary("1.1.1.1", 0, 0, 0, 0, "Not tested");
            Proxy = new NetworkProxyInfo(false, "", false, "", "", "Unknown");
            Firewall = new NetworkFirewallInfo("Unknown", "Unknown", "Unknown");

            // Collect runs synchronously, so constructing the object blocks until every test and
            // command finishes or times out. The ping alone can take four one-second waits, the
            // traceroute up to ten 900 ms waits, and each console command up to four seconds.
            Collect();
        }

        private void Collect()
        {
            // Sections run one after another; only the VPN check below depends on an earlier
            // section.
            TryCollect("Adapters", delegate { Adapters = ReadAdapters(); });
            TryCollect("Firewall", delegate { Firewall = ReadFirewall(); });
            TryCollect("Proxy", delegate { Proxy = ReadProxy(); });
            TryCollect("Public IP", delegate { PublicIp = ReadPublicIp(); });
            TryCollect("DNS test", delegate { DnsTest = RunDnsTest("www.microsoft.com"); });
            TryCollect("Ping test", delegate { PingSummary = RunPingTest("1.1.1.1", 4); });
            TryCollect("Traceroute", delegate { TraceRoute = RunTraceRoute("1.1.1.1", 10); });
            TryCollect("Listening ports", delegate { ListeningPorts = ReadListeningPorts(); });
            TryCollect("Local devices", delegate { LocalDevices = ReadArpCache(); });
            TryCollect("Routes", delegate { Routes = ReadRoutes(); });

            // VPN detection reuses the adapter list. If the adapter section failed, Adapters is
            // still the empty initial list, so VpnDetected stays false and the default reason is
            // kept.
            NetworkAdapterInfo vpnAdapter = Adapters.FirstOrDefault(adapter => adapter.IsPossibleVpn);
            VpnDetected = vpnAdapter != null;
            VpnReason = vpnAdapter == null ? "No VPN adapter detected" : "Possible VPN adapter: " + vpnAdapter.Name + " (" + vpnAdapter.Description + ")";
        }

        /// <summary>
        /// Catches every exception type, so a missing tool, a WMI failure or a network timeout in
        /// one section still lets later sections run. For example, an unresolvable DNS name yields
        /// a warning starting "DNS test: SocketException - ".
        /// </summary>
        private void TryCollect(string section, Action collect)
        {
            try
            {
                collect();
            }
            catch (Exception exception)
            {
                Warnings.Add(section + ": " + exception.GetType().Name + " - " + exception.Message);
            }
        }

        /// <summary>
        /// Builds one entry per interface that NetworkInterface reports, with Up interfaces first
        /// and then sorted by name. Each is enriched with DHCP data from the WMI configuration
        /// whose MAC matches. Disabled adapters found only through WMI are appended after them with
        /// placeholder values.
        /// </summary>
        private static List<NetworkAdapterInfo> ReadAdapters()
        {
            Dictionary<string, ManagementObject> configurationByMac = ReadAdapterConfigurationByMac();
            List<NetworkAdapterInfo> adapters = new List<NetworkAdapterInfo>();

            foreach (NetworkInterface networkInterface in NetworkInterface.GetAllNetworkInterfaces()
                         .OrderByDescending(item => item.OperationalStatus == OperationalStatus.Up)
                         .ThenBy(item => item.Name))
            {
                IPInterfaceProperties properties = networkInterface.GetIPProperties();
                string mac = FormatMacAddress(networkInterface.GetPhysicalAddress());
                ManagementObject wmi;
                // Interfaces without a physical address format to an empty string, which never
                // matches because blank MACs are skipped when the dictionary is built. wmi then
                // stays null, and the helpers below treat it as absent.
                configurationByMac.TryGetValue(NormalizeMac(mac), out wmi);

                bool dhcpEnabled = TryReadDhcpEnabled(properties, wmi);
                DateTime? leaseObtained = ReadWmiDate(wmi, "DHCPLeaseObtained");
                DateTime? leaseExpires = ReadWmiDate(wmi, "DHCPLeaseExpires");

                adapters.Add(new NetworkAdapterInfo(
                    networkInterface.Name,
                    networkInterface.Description,
                    networkInterface.NetworkInterfaceType.ToString(),
                    networkInterface.OperationalStatus.ToString(),
                    FormatSpeed(networkInterface.Speed),
                    mac,
                    properties.DnsSuffix ?? "",
                    dhcpEnabled,
                    ReadAddresses(properties),
                    ReadGateways(properties),
                    ReadDnsServers(properties),
                    ReadDhcpServers(properties),
                    leaseObtained,
                    leaseExpires,
                    IsPossibleVpnAdapter(networkInterface)));
            }

            // The WMI objects are disposed only after the loop, because TryReadDhcpEnabled and
            // ReadWmiDate read them while each adapter is built.
            foreach (ManagementObject configuration in configurationByMac.Values)
            {
                configuration.Dispose();
            }

            // NetworkInterface leaves disabled adapters out; WMI lists them, last, under the
            // connection name that netsh takes.
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(
                "SELECT NetConnectionID, Name, AdapterType, MACAddress FROM Win32_NetworkAdapter WHERE NetEnabled = FALSE AND NetConnectionID IS NOT NULL"))
            using (ManagementObjectCollection items = searcher.Get())
            {
                foreach (ManagementObject item in items.Cast<ManagementObject>().OrderBy(adapter => (string)adapter["NetConnectionID"]))
                {
                    // Colons become dashes so disabled entries use the same separator as the MACs
                    // produced by FormatMacAddress.
                    string mac = (item["MACAddress"]?.ToString() ?? "").Replace(':', '-');
                    // Disabled adapters get status "Disabled", unknown speed, empty address,
                    // gateway, DNS and DHCP lists, and a false VPN flag, so they can never set
                    // VpnDetected.
                    adapters.Add(new NetworkAdapterInfo((string)item["NetConnectionID"], item["Name"]?.ToString() ?? "", item["AdapterType"]?.ToString() ?? "Unknown",
                        "Disabled", "Unknown", mac, "", false, new List<string>(), new List<string>(), new List<string>(), new List<string>(), null, null, false));
                }
            }

            return adapters;
        }

        /// <summary>
        /// Keys are MACs with separators removed and compared ignoring case, so the colon form and
        /// the dash form meet on the same key. When two configurations share a MAC, the later one
        /// overwrites the earlier entry.
        /// </summary>
        private static Dictionary<string, ManagementObject> ReadAdapterConfigurationByMac()
        {
            Dictionary<string, ManagementObject> result = new Dictionary<string, ManagementObject>(StringComparer.OrdinalIgnoreCase);

            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_NetworkAdapterConfiguration"))
            using (ManagementObjectCollection items = searcher.Get())
            {
                foreach (ManagementObject item in items)
                {
                    string mac = item["MACAddress"]?.ToString() ?? "";
                    if (string.IsNullOrWhiteSpace(mac))
                    {
                        continue;
                    }

                    result[NormalizeMac(mac)] = item;
                }
            }

            return result;
        }

        private static NetworkFirewallInfo ReadFirewall()
        {
            return new NetworkFirewallInfo(
                ReadFirewallProfile("DomainProfile"),
                ReadFirewallProfile("StandardProfile"),
                ReadFirewallProfile("PublicProfile"));
        }

        /// <summary>
        /// Reads the profile's EnableFirewall value: 1 gives "Enabled" and any other integer gives
        /// "Disabled". A missing key, a missing value or a non-DWORD value gives "Unknown".
        /// </summary>
        private static string ReadFirewallProfile(string profile)
        {
            object value = Registry.GetValue(
                @"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\SharedAccess\Parameters\FirewallPolicy\" + profile,
                "EnableFirewall",
                null);

            if (!(value is int))
            {
                return "Unknown";
            }

            return (int)value == 1 ? "Enabled" : "Disabled";
        }

        /// <summary>
        /// Reads the current user's Internet Settings values. Missing values fall back to 0 or an
        /// empty string, so an unset ProxyEnable or AutoDetect counts as off, and the
        /// null-conditional handles a key that is absent entirely. The WinHTTP setting comes from
        /// netsh instead.
        /// </summary>
        private static NetworkProxyInfo ReadProxy()
        {
            object enableValue = Registry.GetValue(@"HKEY_CURRENT_USER\Software\Microsoft\Windows\CurrentVersion\Internet Settings", "ProxyEnable", 0);
            bool manualProxyEnabled = enableValue is int && (int)enableValue == 1;
            string manualProxyServer = Registry.GetValue(@"HKEY_CURRENT_USER\Software\Microsoft\Windows\CurrentVersion\Internet Settings", "ProxyServer", "")?.ToString() ?? "";
            string autoConfigurationUrl = Registry.GetValue(@"HKEY_CURRENT_USER\Software\Microsoft\Windows\CurrentVersion\Internet Settings", "AutoConfigURL", "")?.ToString() ?? "";
            object autoDetectValue = Registry.GetValue(@"HKEY_CURRENT_USER\Software\Microsoft\Windows\CurrentVersion\Internet Settings", "AutoDetect", 0);
            bool autoDetectEnabled = autoDetectValue is int && (int)autoDetectValue == 1;
            string winHttpProxy = ReadWinHttpProxy();
            string status = GetProxyStatus(manualProxyEnabled, autoDetectEnabled, autoConfigurationUrl, winHttpProxy);

            return new NetworkProxyInfo(
                manualProxyEnabled,
                manualProxyServer,
                autoDetectEnabled,
                autoConfigurationUrl,
                winHttpProxy,
                status);
        }

        /// <summary>
        /// Any one signal marks the proxy as configured. The WinHTTP text is only searched for the
        /// phrase "Direct access", so "Unknown" from a failed netsh run also yields "Proxy
        /// configured".
        /// </summary>
        internal static string GetProxyStatus(bool manualProxyEnabled, bool autoDetectEnabled, string autoConfigurationUrl, string winHttpProxy)
        {
            return manualProxyEnabled || autoDetectEnabled || !string.IsNullOrWhiteSpace(autoConfigurationUrl) || !winHttpProxy.Contains("Direct access", StringComparison.OrdinalIgnoreCase)
                ? "Proxy configured"
                : "Direct access";
        }

        private static string ReadWinHttpProxy()
        {
            CommandResult result = RunCommand("netsh.exe", "winhttp show proxy", 4000);
            if (!result.Succeeded)
            {
                return "Unknown";
            }

            return ParseWinHttpProxy(result.Output);
        }

        /// <summary>
        /// Trims the netsh report and joins its lines with spaces so it fits in one field; blank
        /// output becomes "Unknown". Only Environment.NewLine is replaced, so bare line feeds stay
        /// in the text.
        /// </summary>
        internal static string ParseWinHttpProxy(string output)
        {
            string value = output.Trim();
            return string.IsNullOrWhiteSpace(value) ? "Unknown" : value.Replace(Environment.NewLine, " ");
        }

        /// <summary>
        /// Blocks on the HTTP call with a four-second timeout. GetAwaiter().GetResult() rethrows
        /// the original exception (such as HttpRequestException, or TaskCanceledException on
        /// timeout) rather than an AggregateException, so TryCollect records a readable type name.
        /// </summary>
        private static string ReadPublicIp()
        {
            using (HttpClient client = new HttpClient())
            {
                client.Timeout = TimeSpan.FromSeconds(4);
                client.DefaultRequestHeaders.UserAgent.ParseAdd("SysDiag/1.0");
                return client.GetStringAsync("https://api.ipify.org").GetAwaiter().GetResult().Trim();
            }
        }

        /// <summary>
        /// Times only the resolution call. A name that cannot be resolved throws rather than
        /// returning an empty array, so a failure keeps the constructor's "Not tested" result plus
        /// a warning. The "No addresses returned" branch covers only an empty success.
        /// </summary>
        private static NetworkDnsTestResult RunDnsTest(string hostName)
        {
            Stopwatch stopwatch = Stopwatch.StartNew();
            IPAddress[] addresses = Dns.GetHostAddresses(hostName);
            stopwatch.Stop();

            bool succeeded = addresses.Length > 0;
            return new NetworkDnsTestResult(
                hostName,
                succeeded,
                string.Join(", ", addresses.Select(address => address.ToString())),
                stopwatch.ElapsedMilliseconds,
                succeeded ? "Resolved" : "No addresses returned");
        }

        /// <summary>
        /// Sends count echo requests one after another, each waiting up to 1000 ms, and counts any
        /// status other than Success as failed. With count 4 and three replies, failed is 1 and the
        /// text reads "25% packet loss". The average covers successful replies only and is rounded
        /// by Convert.ToInt64, which rounds halves to even, so 12.5 becomes 12. A count of 0 sends
        /// nothing and reports 0% loss.
        /// </summary>
        internal static NetworkPingSummary RunPingTest(string target, int count)
        {
            using (Ping ping = new Ping())
            {
                List<long> roundTrips = new List<long>();

                for (int i = 0; i < count; i++)
                {
                    PingReply reply = ping.Send(target, 1000);
                    if (reply.Status == IPStatus.Success)
                    {
                        roundTrips.Add(reply.RoundtripTime);
                    }
                }

                int failed = count - roundTrips.Count;
                double loss = count == 0 ? 0 : (failed / (double)count) * 100;
                long average = roundTrips.Count == 0 ? 0 : Convert.ToInt64(roundTrips.Average());

                return new NetworkPingSummary(target, count, roundTrips.Count, failed, average, loss.ToString("0.#", CultureInfo.InvariantCulture) + "% packet loss");
            }
        }

        /// <summary>
        /// Sends echo requests with TTL 1, 2, 3 and so on up to maximumHops; each router that drops
        /// the packet answers TtlExpired from its own address, which becomes that hop. Time comes
        /// from a stopwatch around the whole Send call and is kept only for Success or TtlExpired;
        /// other statuses record 0. A target reached at TTL 6 gives six hops, and an unreached
        /// target gives exactly maximumHops entries. A Send that throws loses the whole list.
        /// </summary>
        private static List<NetworkTraceHop> RunTraceRoute(string target, int maximumHops)
        {
            List<NetworkTraceHop> hops = new List<NetworkTraceHop>();
            byte[] buffer = new byte[32];

            using (Ping ping = new Ping())
            {
                for (int ttl = 1; ttl <= maximumHops; ttl++)
                {
                    // Each request uses a 32-byte zero-filled payload with the don't-fragment flag
                    // set.
                    PingOptions options = new PingOptions(ttl, true);
                    Stopwatch stopwatch = Stopwatch.StartNew();
                    PingReply reply = ping.Send(target, 900, buffer, options);
                    stopwatch.Stop();

                    hops.Add(new NetworkTraceHop(
                        ttl,
                        reply.Address?.ToString() ?? "*",
                        reply.Status.ToString(),
                        reply.Status == IPStatus.Success || reply.Status == IPStatus.TtlExpired ? stopwatch.ElapsedMilliseconds : 0));

                    if (reply.Status == IPStatus.Success)
                    {
                        break;
                    }
                }
            }

            return hops;
        }

        /// <summary>
        /// Lists active TCP and UDP listeners sorted by protocol text, port and address text, then
        /// keeps the first 300. Because "TCP" sorts before "UDP", UDP entries are the first to be
        /// cut when the total exceeds 300.
        /// </summary>
        private static List<NetworkEndpointInfo> ReadListeningPorts()
        {
            IPGlobalProperties properties = IPGlobalProperties.GetIPGlobalProperties();
            List<NetworkEndpointInfo> endpoints = new List<NetworkEndpointInfo>();

            endpoints.AddRange(properties.GetActiveTcpListeners()
                .Select(endpoint => new NetworkEndpointInfo("TCP", endpoint.Address.ToString(), endpoint.Port)));
            endpoints.AddRange(properties.GetActiveUdpListeners()
                .Select(endpoint => new NetworkEndpointInfo("UDP", endpoint.Address.ToString(), endpoint.Port)));

            return endpoints
                .OrderBy(endpoint => endpoint.Protocol)
                .ThenBy(endpoint => endpoint.Port)
                .ThenBy(endpoint => endpoint.Address)
                .Take(300)
                .ToList();
        }

        private static List<LocalNetworkDeviceInfo> ReadArpCache()
        {
            // A failed or timed-out arp run yields an empty list rather than a warning.
            CommandResult result = RunCommand("arp.exe", "-a", 4000);
            if (!result.Succeeded)
            {
                return new List<LocalNetworkDeviceInfo>();
            }

            return ParseArpCache(result.Output);
        }

        /// <summary>
        /// Walks the arp -a text line by line. An "Interface:" header sets the interface recorded
        /// for the entries that follow it. An entry line needs an IPv4 address, a 17-character
        /// hex-and-dash MAC and a one-word type; all other lines are skipped. Entries before any
        /// header get an empty interface.
        /// </summary>
        internal static List<LocalNetworkDeviceInfo> ParseArpCache(string output)
        {
            List<LocalNetworkDeviceInfo> devices = new List<LocalNetworkDeviceInfo>();
            string currentInterface = "";
            // Captures only the first token after "Interface:", which is the local address shown
            // in that header.
            Regex interfaceRegex = new Regex(@"Interface:\s+(?<interface>[^\s]+)", RegexOptions.IgnoreCase);
            Regex deviceRegex = new Regex(@"^\s*(?<ip>(\d{1,3}\.){3}\d{1,3})\s+(?<mac>[0-9a-fA-F-]{17})\s+(?<type>\w+)\s*$", RegexOptions.Compiled);

            foreach (string line in output.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None))
            {
                Match interfaceMatch = interfaceRegex.Match(line);
                if (interfaceMatch.Success)
                {
                    currentInterface = interfaceMatch.Groups["interface"].Value;
                    continue;
                }

                Match deviceMatch = deviceRegex.Match(line);
                if (!deviceMatch.Success)
                {
                    continue;
                }

                devices.Add(new LocalNetworkDeviceInfo(
                    deviceMatch.Groups["ip"].Value,
                    deviceMatch.Groups["mac"].Value,
                    deviceMatch.Groups["type"].Value,
                    currentInterface));
            }

            // Entries repeated under several interfaces keep only their first occurrence, keyed by
            // IP and MAC ignoring case. They are then ordered by IP as text, so the comparison is
            // character by character rather than numeric.
            return devices
                .GroupBy(device => device.IpAddress + "|" + device.MacAddress, StringComparer.OrdinalIgnoreCase)
                .Select(group => group.First())
                .OrderBy(device => device.IpAddress)
                .ToList();
        }

        /// <summary>
        /// Merges both families and sorts by family text (IPv4 before IPv6), destination text and
        /// metric. It keeps 500 entries, so IPv6 routes are dropped first when the total is larger.
        /// </summary>
        private static List<NetworkRouteInfo> ReadRoutes()
        {
            List<NetworkRouteInfo> routes = new List<NetworkRouteInfo>();
            routes.AddRange(ReadIpv4Routes());
            routes.AddRange(ReadIpv6Routes());

            return routes
                .OrderBy(route => route.Family)
                .ThenBy(route => route.Destination)
                .ThenBy(route => route.Metric)
                .Take(500)
                .ToList();
        }

        private static List<NetworkRouteInfo> ReadIpv4Routes()
        {
            CommandResult result = RunCommand("route.exe", "print -4", 4000);
            if (!result.Succeeded)
            {
                return new List<NetworkRouteInfo>();
            }

            return ParseIpv4Routes(result.Output);
        }

        /// <summary>
        /// Starts after the first "Network Destination" header and stops at "Persistent Routes", so
        /// only the active table is read. A row needs a destination, a mask, a gateway (an address
        /// or "On-link"), an interface address and a numeric metric; other lines in that range are
        /// skipped.
        /// </summary>
        internal static List<NetworkRouteInfo> ParseIpv4Routes(string output)
        {
            List<NetworkRouteInfo> routes = new List<NetworkRouteInfo>();
            bool insideTable = false;
            Regex routeRegex = new Regex(@"^\s*(?<destination>(\d{1,3}\.){3}\d{1,3})\s+(?<mask>(\d{1,3}\.){3}\d{1,3})\s+(?<gateway>(\d{1,3}\.){3}\d{1,3}|On-link)\s+(?<interface>(\d{1,3}\.){3}\d{1,3})\s+(?<metric>\d+)\s*$", RegexOptions.IgnoreCase | RegexOptions.Compiled);

            foreach (string line in SplitLines(output))
            {
                if (line.Contains("Network Destination", StringComparison.OrdinalIgnoreCase))
                {
                    insideTable = true;
                    continue;
                }

                if (!insideTable)
                {
                    continue;
                }

                if (line.Contains("Persistent Routes", StringComparison.OrdinalIgnoreCase))
                {
                    break;
                }

                Match match = routeRegex.Match(line);
                if (!match.Success)
                {
                    continue;
                }

                // IPv4 rows have no publish column, so the last argument is always false here.
                routes.Add(new NetworkRouteInfo(
                    "IPv4",
                    match.Groups["destination"].Value,
                    match.Groups["mask"].Value,
                    match.Groups["gateway"].Value,
                    match.Groups["interface"].Value,
                    ParseInt(match.Groups["metric"].Value),
                    ClassifyRoute(match.Groups["destination"].Value, match.Groups["mask"].Value),
                    false));
            }

            return routes;
        }

        private static List<NetworkRouteInfo> ReadIpv6Routes()
        {
            CommandResult result = RunCommand("netsh.exe", "interface ipv6 show route", 4000);
            if (!result.Succeeded)
            {
                return new List<NetworkRouteInfo>();
            }

            return ParseIpv6Routes(result.Output);
        }

        /// <summary>
        /// A row must start with Yes or No, then a type word, a numeric metric, a prefix without
        /// spaces and a numeric interface index. The rest of the line, spaces included, becomes the
        /// gateway or interface name. There is no end marker, so every matching row after the
        /// header is taken.
        /// </summary>
        internal static List<NetworkRouteInfo> ParseIpv6Routes(string output)
        {
            List<NetworkRouteInfo> routes = new List<NetworkRouteInfo>();
            bool insideTable = false;
            Regex routeRegex = new Regex(@"^\s*(?<publish>Yes|No)\s+(?<type>\w+)\s+(?<metric>\d+)\s+(?<prefix>\S+)\s+(?<interfaceIndex>\d+)\s+(?<gatewayOrInterface>.+?)\s*$", RegexOptions.IgnoreCase | RegexOptions.Compiled);

            foreach (string line in SplitLines(output))
            {
                // The table starts at the header line that contains Publish and Prefix ("Publish
                // Type Met Prefix Idx Gateway/Interface Name"); earlier lines are ignored.
                if (line.Contains("Publish", StringComparison.OrdinalIgnoreCase) &&
                    line.Contains("Prefix", StringComparison.OrdinalIgnoreCase))
                {
                    insideTable = true;
                    continue;
                }

                if (!insideTable)
                {
                    continue;
                }

                Match match = routeRegex.Match(line);
                if (!match.Success)
                {
                    continue;
                }

                string prefix = match.Groups["prefix"].Value;
                // IPv6 rows have no mask, so that field is empty. The interface column holds the
                // index as "Idx " plus its number, such as "Idx 12".
                routes.Add(new NetworkRouteInfo(
                    "IPv6",
                    prefix,
                    "",
                    match.Groups["gatewayOrInterface"].Value,
                    "Idx " + match.Groups["interfaceIndex"].Value,
                    ParseInt(match.Groups["metric"].Value),
                    ClassifyIpv6Route(prefix),
                    match.Groups["publish"].Value.Equals("Yes", StringComparison.OrdinalIgnoreCase)));
            }

            return routes;
        }

        private static string[] SplitLines(string value)
        {
            return value.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None);
        }

        private static int ParseInt(string value)
        {
            int parsed;
            // Text that is not an integer or is outside int range, such as an eleven-digit metric,
            // gives 0.
            return int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out parsed) ? parsed : 0;
        }

        /// <summary>
        /// Checks run in order and the first match wins. Only the all-zero destination with an
        /// all-zero mask is the default route. The other tests match by text, so every destination
        /// beginning with "127." is loopback.
        /// </summary>
        private static string ClassifyRoute(string destination, string mask)
        {
            if (destination == "0.0.0.0" && mask == "0.0.0.0")
            {
                return "Default gateway";
            }

            if (destination.StartsWith("127.", StringComparison.Ordinal))
            {
                return "Loopback";
            }

            if (destination.StartsWith("224.", StringComparison.Ordinal))
            {
                return "Multicast";
            }

            if (destination == "255.255.255.255")
            {
                return "Broadcast";
            }

            return "Network route";
        }

        /// <summary>
        /// Prefix text is tested ignoring case, in order: "::/0" is default, "::1/" is loopback,
        /// "ff" is multicast and "fe80" is link-local. Anything else is a network route.
        /// </summary>
        private static string ClassifyIpv6Route(string prefix)
        {
            if (prefix.StartsWith("::/0", StringComparison.OrdinalIgnoreCase))
            {
                return "Default gateway";
            }

            if (prefix.StartsWith("::1/", StringComparison.OrdinalIgnoreCase))
            {
                return "Loopback";
            }

            if (prefix.StartsWith("ff", StringComparison.OrdinalIgnoreCase))
            {
                return "Multicast";
            }

            if (prefix.StartsWith("fe80", StringComparison.OrdinalIgnoreCase))
            {
                return "Link-local";
            }

            return "Network route";
        }

        /// <summary>
        /// Holds the outcome of one console run. Succeeded is true only for exit code 0 within the
        /// time limit, Output is the captured stdout, and Error is stderr or "Command timed out.".
        /// </summary>
        internal sealed class CommandResult
        {
            public bool Succeeded { get; private set; }
            public string Output { get; private set; }
            public string Error { get; private set; }

            public CommandResult(bool succeeded, string output, string error)
            {
                Succeeded = succeeded;
                Output = output;
                Error = error;
            }
        }

        /// <summary>
        /// Starts the tool without a window or shell, with both streams redirected. A start
        /// failure, such as a missing executable, throws to the calling section's TryCollect.
        /// </summary>
        internal static CommandResult RunCommand(string fileName, string arguments, int timeoutMilliseconds)
        {
            using (Process process = new Process())
            {
                process.StartInfo = new ProcessStartInfo
                {
                    FileName = fileName,
                    Arguments = arguments,
                    CreateNoWindow = true,
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true
                };

                process.Start();
                // Both streams are read in the background, so the timed wait below applies even
                // when the command hangs with its output open, and a full stderr pipe cannot block
                // the command while stdout is being read.
                Task<string> outputTask = process.StandardOutput.ReadToEndAsync();
                Task<string> errorTask = process.StandardError.ReadToEndAsync();

                // On timeout the process is killed and the result is marked failed. Whatever
                // stdout has arrived is still returned if the read completes within one more
                // second.
                if (!process.WaitForExit(timeoutMilliseconds))
                {
                    try
                    {
                        // Kill can throw when the process exits between the wait and the call;
                        // this is ignored because the result is failed either way.
                        process.Kill();
                    }
                    catch
                    {
                    }

                    return new CommandResult(false, outputTask.Wait(1000) ? outputTask.Result : "", "Command timed out.");
                }

                // After a normal exit both reads complete once the streams close, so Result
                // returns the full text.
                string output = outputTask.Result;
                string error = errorTask.Result;

                return new CommandResult(process.ExitCode == 0, output, error);
            }
        }

        /// <summary>
        /// Prefers the IPv4 setting from NetworkInterface. If there are no IPv4 properties or
        /// reading them throws, it falls back to WMI's DHCPEnabled. With no WMI match or a
        /// non-boolean value, the adapter counts as not using DHCP.
        /// </summary>
        private static bool TryReadDhcpEnabled(IPInterfaceProperties properties, ManagementObject wmi)
        {
            try
            {
                IPv4InterfaceProperties ipv4Properties = properties.GetIPv4Properties();
                if (ipv4Properties != null)
                {
                    return ipv4Properties.IsDhcpEnabled;
                }
            }
            catch
            {
            }

            object value = wmi?["DHCPEnabled"];
            return value is bool && (bool)value;
        }

        /// <summary>
        /// Keeps only IPv4 and IPv6 unicast addresses, each written as the address, a slash and the
        /// prefix length, such as "/24" or "/64".
        /// </summary>
        private static List<string> ReadAddresses(IPInterfaceProperties properties)
        {
            return properties.UnicastAddresses
                .Where(address =>
                {
                    AddressFamily family = address.Address.AddressFamily;
                    return family == AddressFamily.InterNetwork || family == AddressFamily.InterNetworkV6;
                })
                .Select(address => address.Address + "/" + address.PrefixLength)
                .ToList();
        }

        /// <summary>
        /// Gateway, DNS and DHCP server lists follow one pattern: convert to text, drop blanks, and
        /// remove duplicates ignoring case, so an address reported twice appears once.
        /// </summary>
        private static List<string> ReadGateways(IPInterfaceProperties properties)
        {
            return properties.GatewayAddresses
                .Select(address => address.Address.ToString())
                .Where(address => !string.IsNullOrWhiteSpace(address))
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .ToList();
        }

        private static List<string> ReadDnsServers(IPInterfaceProperties properties)
        {
            return properties.DnsAddresses
                .Select(address => address.ToString())
                .Where(address => !string.IsNullOrWhiteSpace(address))
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .ToList();
        }

        private static List<string> ReadDhcpServers(IPInterfaceProperties properties)
        {
            return properties.DhcpServerAddresses
                .Select(address => address.ToString())
                .Where(address => !string.IsNullOrWhiteSpace(address))
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .ToList();
        }

        /// <summary>
        /// WMI lease times are DMTF datetime strings that ManagementDateTimeConverter turns into
        /// DateTime. A missing configuration, a missing value or an unparsable string gives null.
        /// </summary>
        private static DateTime? ReadWmiDate(ManagementObject wmi, string propertyName)
        {
            string value = wmi?[propertyName]?.ToString();
            if (string.IsNullOrWhiteSpace(value))
            {
                return null;
            }

            try
            {
                return ManagementDateTimeConverter.ToDateTime(value);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Flags an adapter when its type is Ppp, or when its name, description or type name
        /// contains any marker ignoring case. Markers are plain substrings and the type name is
        /// part of the text, so a Tunnel-type interface matches "tun" by its type alone.
        /// </summary>
        private static bool IsPossibleVpnAdapter(NetworkInterface adapter)
        {
            string text = adapter.Name + " " + adapter.Description + " " + adapter.NetworkInterfaceType.ToString();
            string[] markers = new[]
            {
                "vpn",
                "wireguard",
                "openvpn",
                "anyconnect",
                "globalprotect",
                "fortinet",
                "nord",
                "surfshark",
                "tap",
                "tun",
                "ppp"
            };

            return adapter.NetworkInterfaceType == NetworkInterfaceType.Ppp ||
                markers.Any(marker => text.Contains(marker, StringComparison.OrdinalIgnoreCase));
        }

        private static string FormatMacAddress(PhysicalAddress address)
        {
            byte[] bytes = address.GetAddressBytes();
            // Writes each byte as two uppercase hex digits joined by dashes, giving the
            // 17-character form for a six-byte MAC. An interface without a hardware address gives
            // an empty string.
            return bytes.Length == 0 ? "" : string.Join("-", bytes.Select(item => item.ToString("X2")));
        }

        /// <summary>
        /// Strips dash and colon separators so both MAC formats compare equal; case is left to the
        /// dictionary's case-insensitive comparer.
        /// </summary>
        private static string NormalizeMac(string mac)
        {
            return mac.Replace("-", "").Replace(":", "").Trim();
        }

        /// <summary>
        /// Speed is in bits per second, and zero or negative means it was not reported. For
        /// example, 100000000 gives "100 Mbps", 1000000000 gives "1 Gbps" and 2500000000 gives "2.5
        /// Gbps", with at most two decimals.
        /// </summary>
        private static string FormatSpeed(long speed)
        {
            if (speed <= 0)
            {
                return "Unknown";
            }

            double mbps = speed / 1000000.0;
            if (mbps >= 1000)
            {
                return (mbps / 1000.0).ToString("0.##", CultureInfo.InvariantCulture) + " Gbps";
            }

            return mbps.ToString("0.##", CultureInfo.InvariantCulture) + " Mbps";
        }
    }
}
