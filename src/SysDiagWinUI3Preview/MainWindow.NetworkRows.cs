/*
 * Declares the immutable row records nested in MainWindow: one each for a network adapter, a trace
 * hop, a port, a local device and a route. The adapter row keeps text fields next to the raw
 * address, gateway and DNS lists and the DHCP flag, plus an optional status brush; the route row
 * carries a brush for its kind.
 */
using System;
using System.Collections.Generic;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Media;

namespace SysDiagWinUI3Preview;

public sealed partial class MainWindow : Window
{
    public sealed partial record NetworkAdapterRow
    {
        /// <summary>
        /// Every string here defaults to empty and each list to an empty array, so a row that sets
        /// only some properties has no null text or lists unless null is assigned explicitly.
        /// </summary>
        public string Name { get; init; } = "";
        public string Detail { get; init; } = "";
        public string Addresses { get; init; } = "";
        public string Gateways { get; init; } = "";
        public string DnsServers { get; init; } = "";
        public string Dhcp { get; init; } = "";
        public string Lease { get; init; } = "";
        /// <summary>
        /// Unlike the other properties, this has no default and stays null when not initialized.
        /// </summary>
        public SolidColorBrush? StatusBrush { get; init; }
        public string InterfaceName { get; init; } = "";
        public string Description { get; init; } = "";
        public IReadOnlyList<string> RawDnsServers { get; init; } = Array.Empty<string>();
        public string Status { get; init; } = "";
        public IReadOnlyList<string> RawIpAddresses { get; init; } = Array.Empty<string>();
        public IReadOnlyList<string> RawGateways { get; init; } = Array.Empty<string>();
        public bool DhcpEnabled { get; init; }
        /// <summary>
        /// Only Status equal to "Up" in any letter case counts: "up" gives true, while "Up " with a
        /// trailing space, "Down" or an empty Status gives false.
        /// </summary>
        public bool IsUp => Status.Equals("Up", StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// Supports tuple-style deconstruction into all 15 stored values in their declared order,
        /// leaving out the computed IsUp; reordering these parameters silently changes what
        /// positional deconstruction assigns at each call site.
        /// </summary>
        public void Deconstruct(
            out string Name,
            out string Detail,
            out string Addresses,
            out string Gateways,
            out string DnsServers,
            out string Dhcp,
            out string Lease,
            out SolidColorBrush? StatusBrush,
            out string InterfaceName,
            out string Description,
            out IReadOnlyList<string> RawDnsServers,
            out string Status,
            out IReadOnlyList<string> RawIpAddresses,
            out IReadOnlyList<string> RawGateways,
            out bool DhcpEnabled)
        {
            Name = this.Name;
            Detail = this.Detail;
            Addresses = this.Addresses;
            Gateways = this.Gateways;
            DnsServers = this.DnsServers;
            Dhcp = this.Dhcp;
            Lease = this.Lease;
            StatusBrush = this.StatusBrush;
            InterfaceName = this.InterfaceName;
            Description = this.Description;
            RawDnsServers = this.RawDnsServers;
            Status = this.Status;
            RawIpAddresses = this.RawIpAddresses;
            RawGateways = this.RawGateways;
            DhcpEnabled = this.DhcpEnabled;
        }
    }

    public sealed record NetworkTraceRow(string Hop, string Address, string Status, string Roundtrip);
    public sealed record NetworkPortRow(string Protocol, string Port, string Address);
    public sealed record NetworkLocalDeviceRow(string IpAddress, string MacAddress, string Type, string Interface);
    /// <summary>
    /// KindBrush is non-nullable here, unlike the adapter's StatusBrush, and Metric is kept as text
    /// like the other values.
    /// </summary>
    public sealed record NetworkRouteRow(string Family, string Destination, string Gateway, string Interface, string Metric, string Kind, string Published, SolidColorBrush KindBrush);
}
