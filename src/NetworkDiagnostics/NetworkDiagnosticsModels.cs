using System;
using System.Collections.Generic;

namespace NetworkDiagnostics
{
    /// <summary>
    /// One network interface as NetworkInterface reports it, or a disabled one from WMI with
    /// Status "Disabled". Addresses are "address/prefix" text (IPv4 and IPv6); the lease dates come
    /// from WMI and are null when no DHCP lease is known.
    /// </summary>
    public sealed record NetworkAdapterInfo(
        string Name,
        string Description,
        string Type,
        string Status,
        string Speed,
        string MacAddress,
        string DnsSuffix,
        bool DhcpEnabled,
        List<string> Addresses,
        List<string> Gateways,
        List<string> DnsServers,
        List<string> DhcpServers,
        DateTime? DhcpLeaseObtained,
        DateTime? DhcpLeaseExpires,
        bool IsPossibleVpn);

    /// <summary>
    /// Outcome of one name lookup; Addresses is the comma-joined list of resolved addresses.
    /// </summary>
    public sealed record NetworkDnsTestResult(
        string HostName,
        bool Succeeded,
        string Addresses,
        long ElapsedMilliseconds,
        string Status);

    /// <summary>
    /// Echo test summary. The average covers answered echoes only; Status is the packet loss text
    /// (for example "25% packet loss") or "Not tested".
    /// </summary>
    public sealed record NetworkPingSummary(
        string Target,
        int Sent,
        int Received,
        int Failed,
        long AverageMilliseconds,
        string Status);

    /// <summary>
    /// One hop of the trace; Address is "*" when nothing answered at that hop.
    /// </summary>
    public sealed record NetworkTraceHop(
        int Hop,
        string Address,
        string Status,
        long ElapsedMilliseconds);

    /// <summary>
    /// A listening TCP or UDP endpoint.
    /// </summary>
    public sealed record NetworkEndpointInfo(
        string Protocol,
        string Address,
        int Port);

    /// <summary>
    /// One entry of the ARP cache; Interface is the local address of the interface that holds it.
    /// </summary>
    public sealed record LocalNetworkDeviceInfo(
        string IpAddress,
        string MacAddress,
        string Type,
        string Interface);

    /// <summary>
    /// One route. Family is "IPv4" or "IPv6"; IPv6 routes have an empty Mask (the prefix length is
    /// part of Destination), and Published is always false for IPv4 routes.
    /// </summary>
    public sealed record NetworkRouteInfo(
        string Family,
        string Destination,
        string Mask,
        string Gateway,
        string Interface,
        int Metric,
        string Kind,
        bool Published);

    /// <summary>
    /// The current user's WinINet proxy settings, the machine's WinHTTP proxy text, and a status
    /// of "Proxy configured", "Direct access" or "Unknown".
    /// </summary>
    public sealed record NetworkProxyInfo(
        bool ManualProxyEnabled,
        string ManualProxyServer,
        bool AutoDetectEnabled,
        string AutoConfigurationUrl,
        string WinHttpProxy,
        string Status);

    /// <summary>
    /// Each profile reads "Enabled", "Disabled" or "Unknown"; the registry's StandardProfile is
    /// the Private profile.
    /// </summary>
    public sealed record NetworkFirewallInfo(
        string DomainProfile,
        string PrivateProfile,
        string PublicProfile);
}
