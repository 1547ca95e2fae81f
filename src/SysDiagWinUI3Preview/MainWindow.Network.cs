/*
 * Runs the Network page. ApplyNetworkInfo spreads one diagnostics scan over every card and list
 * and stores it in latestNetworkInfo, which the firewall and proxy handlers read to decide which
 * way to switch. The adapter handlers work on the selected row: they check the text boxes through
 * NetworkIpRepairActionCatalog and pass the resulting action to ApplyNetworkIpActionAsync.
 * Firewall and proxy changes go through RunNetworkActionAsync with a confirmation title, message
 * and busy text. Seven busy flags together form IsNetworkBusy, and the Update…Buttons methods
 * combine it with the scan or the selection to enable each group of buttons.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using NetworkDiagnostics;

namespace SysDiagWinUI3Preview;

public sealed partial class MainWindow : Window
{
    private readonly NetworkIpRepairActionService networkIpRepairActionService = new();
    private readonly NetworkProxyActions networkProxyActions = new();
    /// <summary>
    /// The last scan shown on the page; the firewall and proxy toggles read their current state
    /// from it. Null until the first scan has been applied.
    /// </summary>
    private NetworkDiagnosticsInfo? latestNetworkInfo;
    private bool hasLoadedNetwork;
    private bool isLoadingNetwork;
    private bool isRunningNetworkAdapterAction;
    private bool isRunningNetworkDnsAction;
    private bool isRunningNetworkFirewallAction;
    private bool isRunningNetworkIpAction;
    private bool isRunningNetworkProxyAction;
    private bool isRunningNetworkRepair;

    /// <summary>
    /// Title, description and warning text for one repair operation, chosen by
    /// GetNetworkRepairDescriptor from the button's Tag.
    /// </summary>
    private sealed record NetworkRepairDescriptor(string Title, string Description, string Warning);

    /// <summary>
    /// True while a scan or any kind of network action is running. Every Update…Buttons method
    /// below disables its buttons while this is true.
    /// </summary>
    private bool IsNetworkBusy =>
        isLoadingNetwork ||
        isRunningNetworkRepair ||
        isRunningNetworkProxyAction ||
        isRunningNetworkFirewallAction ||
        isRunningNetworkDnsAction ||
        isRunningNetworkIpAction ||
        isRunningNetworkAdapterAction;

    /// <summary>
    /// Null when nothing is selected or when the selected item is not a NetworkAdapterRow.
    /// </summary>
    private NetworkAdapterRow? SelectedNetworkAdapter => NetworkAdapterList.SelectedItem as NetworkAdapterRow;

    private async void RefreshNetworkButton_Click(object sender, RoutedEventArgs e)
    {
        await RefreshNetworkPage();
    }

    /// <summary>
    /// Fills every part of the Network page from one scan. The adapter that was selected before
    /// stays selected when it is still present.
    /// </summary>
    private void ApplyNetworkInfo(NetworkDiagnosticsInfo info)
    {
        latestNetworkInfo = info;
        // The selected name is read before the list gets a new ItemsSource further down, so the
        // same adapter can be found again by name. With no selection it is empty.
        string selectedName = SelectedNetworkAdapter?.InterfaceName ?? "";

        NetworkAdapterCountText.Text = info.Adapters.Count.ToString();
        NetworkUpCountText.Text = info.Adapters.Count(adapter => adapter.Status == "Up").ToString();
        // With replies, shows the average time to the target. With pings sent but no replies,
        // shows "No reply". With nothing sent, shows the scan's status text.
        NetworkPingText.Text = info.PingSummary.Received > 0
            ? $"{info.PingSummary.AverageMilliseconds} ms to {info.PingSummary.Target}"
            : info.PingSummary.Sent > 0 ? $"No reply from {info.PingSummary.Target}" : info.PingSummary.Status;
        NetworkPacketLossText.Text = info.PingSummary.Status;
        NetworkDnsStatusText.Text = info.DnsTest.Succeeded
            ? $"{info.DnsTest.Status} in {info.DnsTest.ElapsedMilliseconds} ms"
            : info.DnsTest.Status;
        NetworkPublicIpText.Text = info.PublicIp;
        NetworkVpnText.Text = info.VpnReason;

        NetworkProxyInfo proxy = info.Proxy;
        NetworkProxyText.Text = proxy.Status;
        // The manual server appears only while the manual proxy is on; an empty setup script
        // address reads "None".
        NetworkProxyDetailsText.Text = string.Join(Environment.NewLine,
            FormatLabelValue("Manual proxy", proxy.ManualProxyEnabled ? proxy.ManualProxyServer : "Off"),
            FormatLabelValue("Auto-detect", proxy.AutoDetectEnabled ? "On" : "Off"),
            FormatLabelValue("Setup script", NetworkAdapterRow.OrNone(proxy.AutoConfigurationUrl)),
            FormatLabelValue("WinHTTP", proxy.WinHttpProxy));
        // The box gets the stored server even when the manual proxy is off, so it can be turned on
        // again without retyping.
        NetworkProxyServerBox.Text = proxy.ManualProxyServer;
        // The label names the opposite of the current state, matching what
        // ToggleProxyAutoDetectButton_Click will do.
        ToggleProxyAutoDetectButtonText.Text = proxy.AutoDetectEnabled ? "Turn off auto-detect" : "Turn on auto-detect";

        NetworkFirewallInfo firewall = info.Firewall;
        // Any value other than exactly "Enabled" counts as off. Example: Enabled, Enabled,
        // Disabled gives "2 of 3 profiles on" in the critical brush; only three "Enabled" values
        // give the healthy brush.
        string[] states = [firewall.DomainProfile, firewall.PrivateProfile, firewall.PublicProfile];
        NetworkFirewallText.Text = $"{states.Count(state => state == "Enabled")} of 3 profiles on";
        NetworkFirewallText.Foreground = states.All(state => state == "Enabled") ? HealthyBrush : CriticalBrush;
        NetworkFirewallDetailsText.Text = string.Join(Environment.NewLine,
            FormatLabelValue("Domain", firewall.DomainProfile),
            FormatLabelValue("Private", firewall.PrivateProfile),
            FormatLabelValue("Public", firewall.PublicProfile));
        ToggleDomainFirewallButtonText.Text = firewall.DomainProfile == "Enabled" ? "Turn off Domain" : "Turn on Domain";
        TogglePrivateFirewallButtonText.Text = firewall.PrivateProfile == "Enabled" ? "Turn off Private" : "Turn on Private";
        TogglePublicFirewallButtonText.Text = firewall.PublicProfile == "Enabled" ? "Turn off Public" : "Turn on Public";

        NetworkWarningText.Text = info.Warnings.Count == 0
            ? "All network checks completed."
            : string.Join(Environment.NewLine, info.Warnings);

        // Create leaves the status brush unset. The with expression adds it: healthy for "Up" and
        // muted for any other status.
        List<NetworkAdapterRow> adapterRows = info.Adapters.Select(adapter => NetworkAdapterRow.Create(adapter) with { StatusBrush = adapter.Status == "Up" ? HealthyBrush : MutedBrush }).ToList();
        NetworkAdapterList.ItemsSource = adapterRows;
        // Selects the adapter with the saved name again, or nothing when that adapter is gone. In
        // that case the prompt below is shown.
        NetworkAdapterList.SelectedItem = adapterRows.FirstOrDefault(row => row.InterfaceName == selectedName);
        if (NetworkAdapterList.SelectedItem == null)
        {
            NetworkSelectedAdapterText.Text = "Select an adapter to change its addressing, DNS servers or state.";
        }

        // A hop with no positive elapsed time shows "-".
        NetworkTraceList.ItemsSource = info.TraceRoute
            .Select(hop => new NetworkTraceRow(hop.Hop.ToString(), hop.Address, hop.Status, hop.ElapsedMilliseconds > 0 ? $"{hop.ElapsedMilliseconds} ms" : "-"))
            .ToList();
        NetworkPortList.ItemsSource = info.ListeningPorts
            .Select(endpoint => new NetworkPortRow(endpoint.Protocol, endpoint.Port.ToString(), endpoint.Address))
            .ToList();
        NetworkLocalDeviceList.ItemsSource = info.LocalDevices
            .Select(device => new NetworkLocalDeviceRow(device.IpAddress, device.MacAddress, device.Type, device.Interface))
            .ToList();
        // An empty mask shows the destination alone; the Published column is filled only for IPv6
        // routes.
        NetworkRouteList.ItemsSource = info.Routes
            .Select(route => new NetworkRouteRow(
                route.Family,
                route.Mask.Length == 0 ? route.Destination : $"{route.Destination} / {route.Mask}",
                route.Gateway,
                route.Interface,
                route.Metric.ToString(),
                route.Kind,
                route.Family == "IPv6" ? FormatYesNo(route.Published) : "-",
                route.Kind == "Default gateway" ? HealthyBrush : MutedBrush))
            .ToList();

        // Set only when empty, so the result of an earlier repair or action stays visible across
        // rescans.
        if (string.IsNullOrEmpty(NetworkRepairResultText.Text))
        {
            NetworkRepairResultText.Text = "No repair or adapter action has run yet.";
        }
    }

    public sealed partial record NetworkAdapterRow
    {
        /// <summary>
        /// The row of one adapter without its status brush, which the window adds; an empty MAC,
        /// address, gateway or DNS list reads "None".
        /// </summary>
        internal static NetworkAdapterRow Create(NetworkAdapterInfo adapter)
        {
            // Detail joins description, type, status, speed and MAC with " | ". Lease reads "No
            // lease" only when both lease times are null; otherwise each time is formatted, even
            // if one of them is missing.
            return new NetworkAdapterRow
            {
                Name = adapter.Name,
                Detail = $"{adapter.Description} | {adapter.Type} | {adapter.Status} | {adapter.Speed} | MAC {OrNone(adapter.MacAddress)}"
                    + (adapter.IsPossibleVpn ? " | possible VPN" : ""),
                Addresses = OrNone(string.Join(", ", adapter.Addresses)),
                Gateways = OrNone(string.Join(", ", adapter.Gateways)),
                DnsServers = OrNone(string.Join(", ", adapter.DnsServers)),
                Dhcp = adapter.DhcpEnabled
                    ? "DHCP on" + (adapter.DhcpServers.Count > 0 ? " (" + string.Join(", ", adapter.DhcpServers) + ")" : "")
                    : "DHCP off",
                Lease = adapter.DhcpLeaseObtained == null && adapter.DhcpLeaseExpires == null
                    ? "No lease"
                    : $"Obtained {FormatDateTime(adapter.DhcpLeaseObtained)}, expires {FormatDateTime(adapter.DhcpLeaseExpires)}",
                InterfaceName = adapter.Name,
                Description = adapter.Description,
                RawDnsServers = adapter.DnsServers,
                Status = adapter.Status,
                RawIpAddresses = adapter.Addresses,
                RawGateways = adapter.Gateways,
                DhcpEnabled = adapter.DhcpEnabled
            };
        }

        /// <summary>
        /// Used for joined lists too, so an adapter with no addresses shows "None" instead of an
        /// empty cell.
        /// </summary>
        internal static string OrNone(string value) => string.IsNullOrEmpty(value) ? "None" : value;

        /// <summary>
        /// Enables an adapter the scan read as disabled and disables any other, a disconnected one
        /// too; its Label names the toggle button.
        /// </summary>
        internal NetworkIpRepairActionCatalog.NetworkIpAction ToggleAction => NetworkIpRepairActionCatalog.SetAdapterEnabled(InterfaceName, Status == "Disabled");
    }

    /// <summary>
    /// Shows the selected adapter and prefills the DNS and IPv4 boxes with its current IPv4
    /// values, so an edit starts from what the adapter uses now.
    /// </summary>
    private void NetworkAdapterList_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (SelectedNetworkAdapter is NetworkAdapterRow adapter)
        {
            NetworkSelectedAdapterText.Text = $"{adapter.InterfaceName} ({adapter.Description}), {adapter.Status}, {(adapter.DhcpEnabled ? "DHCP" : "static addressing")}";
            // Only entries containing a dot (IPv4 form) are used, so IPv6 DNS servers are skipped.
            // The first two fill the boxes, and a missing one leaves its box empty.
            List<string> dnsServers = adapter.RawDnsServers.Where(server => server.Contains('.')).ToList();
            NetworkPrimaryDnsBox.Text = dnsServers.ElementAtOrDefault(0) ?? "";
            NetworkSecondaryDnsBox.Text = dnsServers.ElementAtOrDefault(1) ?? "";
            (string Address, string Mask)? ipv4 = adapter.RawIpAddresses
                .Select(NetworkIpRepairActionCatalog.SplitIpv4Address)
                .FirstOrDefault(address => address != null);
            // ipv4 is the first raw address that SplitIpv4Address turns into an address and a
            // mask. With none, both boxes are cleared.
            NetworkIpv4AddressBox.Text = ipv4?.Address ?? "";
            NetworkIpv4SubnetMaskBox.Text = ipv4?.Mask ?? "";
            // The gateway box gets the first gateway containing a dot, or stays empty.
            NetworkIpv4GatewayBox.Text = adapter.RawGateways.FirstOrDefault(gateway => gateway.Contains('.')) ?? "";
            ToggleNetworkAdapterButtonText.Text = adapter.ToggleAction.Label;
        }

        // Runs even when the selection became empty, so the adapter-specific buttons are disabled
        // again.
        UpdateNetworkProxyActionButtons();
        UpdateNetworkFirewallActionButtons();
        UpdateNetworkDnsActionButtons();
        UpdateNetworkIpActionButtons();
        UpdateNetworkAdapterActionButtons();
    }

    private async void SetManualDnsButton_Click(object sender, RoutedEventArgs e)
    {
        if (SelectedNetworkAdapter is not NetworkAdapterRow adapter)
        {
            return;
        }

        // The boxes are checked before anything changes. On an error the reason is shown in a
        // dialog and no action runs.
        string? error = NetworkIpRepairActionCatalog.ValidateDnsServers(NetworkPrimaryDnsBox.Text, NetworkSecondaryDnsBox.Text);
        if (error != null)
        {
            await ShowSimpleDialogAsync("DNS servers not set", error);
            return;
        }

        // The box text is passed on as typed, without trimming; only the proxy server is trimmed.
        await ApplyNetworkIpActionAsync(NetworkIpRepairActionCatalog.SetDnsServers(adapter.InterfaceName, NetworkPrimaryDnsBox.Text, NetworkSecondaryDnsBox.Text));
    }

    private async void SetDnsDhcpButton_Click(object sender, RoutedEventArgs e)
    {
        if (SelectedNetworkAdapter is NetworkAdapterRow adapter)
        {
            await ApplyNetworkIpActionAsync(NetworkIpRepairActionCatalog.SetDnsDhcp(adapter.InterfaceName));
        }
    }

    private async void SetStaticIpv4Button_Click(object sender, RoutedEventArgs e)
    {
        if (SelectedNetworkAdapter is not NetworkAdapterRow adapter)
        {
            return;
        }

        // Address, mask and gateway are checked together; any error stops the change before it
        // reaches the adapter.
        string? error = NetworkIpRepairActionCatalog.ValidateStaticIpv4(NetworkIpv4AddressBox.Text, NetworkIpv4SubnetMaskBox.Text, NetworkIpv4GatewayBox.Text);
        if (error != null)
        {
            await ShowSimpleDialogAsync("Static IPv4 not set", error);
            return;
        }

        await ApplyNetworkIpActionAsync(NetworkIpRepairActionCatalog.SetStaticIpv4(adapter.InterfaceName, NetworkIpv4AddressBox.Text, NetworkIpv4SubnetMaskBox.Text, NetworkIpv4GatewayBox.Text));
    }

    private async void SetIpv4DhcpButton_Click(object sender, RoutedEventArgs e)
    {
        if (SelectedNetworkAdapter is NetworkAdapterRow adapter)
        {
            await ApplyNetworkIpActionAsync(NetworkIpRepairActionCatalog.SetIpv4Dhcp(adapter.InterfaceName));
        }
    }

    private async void RenewAdapterDhcpButton_Click(object sender, RoutedEventArgs e)
    {
        if (SelectedNetworkAdapter is NetworkAdapterRow adapter)
        {
            await ApplyNetworkIpActionAsync(NetworkIpRepairActionCatalog.RenewDhcp(adapter.InterfaceName));
        }
    }

    private async void ToggleNetworkAdapterButton_Click(object sender, RoutedEventArgs e)
    {
        if (SelectedNetworkAdapter is NetworkAdapterRow adapter)
        {
            // The action was built from the status read by the scan, so its direction follows the
            // last scan, not any change made since.
            await ApplyNetworkIpActionAsync(adapter.ToggleAction);
        }
    }

    /// <summary>
    /// One handler for the three profile buttons: the sender names the profile, and the last scan
    /// tells whether it is switched off or on (a profile read as "Unknown" is switched on).
    /// </summary>
    private async void ToggleFirewallProfileButton_Click(object sender, RoutedEventArgs e)
    {
        if (latestNetworkInfo == null)
        {
            return;
        }

        // Any sender other than the Domain or Private button is treated as the Public button.
        NetworkFirewallInfo firewall = latestNetworkInfo.Firewall;
        (NetworkFirewallProfile profile, string state) = sender == ToggleDomainFirewallButton ? (NetworkFirewallProfile.Domain, firewall.DomainProfile)
            : sender == TogglePrivateFirewallButton ? (NetworkFirewallProfile.Private, firewall.PrivateProfile)
            : (NetworkFirewallProfile.Public, firewall.PublicProfile);
        // A profile in any state other than "Enabled" is switched on; an enabled one is switched
        // off.
        await RunFirewallProfileActionAsync([profile], state != "Enabled");
    }

    private async void EnableAllFirewallProfilesButton_Click(object sender, RoutedEventArgs e)
    {
        // All three profiles are switched on, including those the scan already read as enabled.
        await RunFirewallProfileActionAsync([NetworkFirewallProfile.Domain, NetworkFirewallProfile.Private, NetworkFirewallProfile.Public], true);
    }

    private Task RunFirewallProfileActionAsync(List<NetworkFirewallProfile> profiles, bool enabled)
    {
        // Joins the enum names, so all three read "Domain, Private, Public" and a label reads, for
        // example, "Turn off firewall: Public".
        string names = string.Join(", ", profiles);
        string label = (enabled ? "Turn on firewall: " : "Turn off firewall: ") + names;
        // The action builds a FirewallProfileToggle, awaits ApplyAsync and passes the outcome with
        // the label to NetworkFirewallActions.Combine, which produces the result
        // RunNetworkActionAsync receives.
        return RunNetworkActionAsync(
            confirmTitle: $"{label}?",
            confirmMessage: enabled
                ? $"Windows Defender Firewall filters traffic again on the {names} profile(s)."
                : $"Windows Defender Firewall stops filtering traffic on the {names} profile. Programs and other computers can reach this PC through every open port.",
            confirmButtonText: enabled ? "Turn on" : "Turn off",
            busyTitle: $"{label} running.",
            busyDetail: label,
            action: async () => NetworkFirewallActions.Combine(label, await new FirewallProfileToggle { profiles = profiles, enabled = enabled }.ApplyAsync()));
    }

    private async void SaveManualProxyButton_Click(object sender, RoutedEventArgs e)
    {
        // The server is trimmed before validation, and the same trimmed value is saved and named
        // in the confirmation.
        string server = NetworkProxyServerBox.Text.Trim();
        string? error = NetworkProxyActions.ValidateProxyServer(server);
        if (error != null)
        {
            await ShowSimpleDialogAsync("Proxy not saved", error);
            return;
        }

        await RunNetworkProxyActionAsync("Use manual proxy", $"Programs that follow the Windows proxy settings of this user connect through {server}.", () => networkProxyActions.SaveManualProxy(server));
    }

    private async void DisableManualProxyButton_Click(object sender, RoutedEventArgs e)
    {
        await RunNetworkProxyActionAsync("Turn off manual proxy", "Programs of this user connect directly again; the server stays stored.", networkProxyActions.DisableManualProxy);
    }

    private async void ToggleProxyAutoDetectButton_Click(object sender, RoutedEventArgs e)
    {
        // With no scan yet, latestNetworkInfo is null, the comparison is false and auto-detect is
        // switched on.
        bool enable = latestNetworkInfo?.Proxy.AutoDetectEnabled != true;
        await RunNetworkProxyActionAsync(
            enable ? "Turn on proxy auto-detect" : "Turn off proxy auto-detect",
            enable ? "Windows looks for a proxy setup script on the network (WPAD)." : "Windows stops looking for a proxy setup script on the network.",
            () => networkProxyActions.SetAutoDetect(enable));
    }

    private async void ClearUserProxyButton_Click(object sender, RoutedEventArgs e)
    {
        await RunNetworkProxyActionAsync("Clear user proxy", "The manual proxy is turned off and its server and the setup script address are removed for this user.", networkProxyActions.ClearUserProxy);
    }

    private Task RunNetworkProxyActionAsync(string title, string message, Func<Task<NetworkAdapterActionResult>> action)
    {
        // Every proxy action uses "Apply" as its confirm button and the title plus "?" as its
        // confirmation title.
        return RunNetworkActionAsync($"{title}?", message, "Apply", $"{title} running.", title, action);
    }

    /// <summary>
    /// The six repair buttons carry the operation name in their Tag (FlushDns, RegisterDns,
    /// ReleaseRenewDhcp, ResetWinHttpProxy, ResetWinsock, ResetTcpIp).
    /// </summary>
    private async void NetworkRepairButton_Click(object sender, RoutedEventArgs e)
    {
        // Only buttons whose Tag is a string start a repair; any other sender is ignored.
        if (sender is FrameworkElement { Tag: string operation })
        {
            await RunNetworkRepairAsync(operation);
        }
    }

    private NetworkRepairDescriptor GetNetworkRepairDescriptor(string operation)
    {
        // An operation name outside this table gets the generic "Unknown network repair." text and
        // an empty warning.
        return operation switch
        {
            "FlushDns" => new("Flush DNS cache", "Clears the names Windows has cached, so the next lookups ask the DNS servers again.", "Safe; lookups are a little slower for a moment."),
            "RegisterDns" => new("Register DNS", "Renews DHCP leases and registers this PC's name with its DNS servers again.", "Needs administrator rights."),
            "ReleaseRenewDhcp" => new("Release and renew DHCP", "Releases the DHCP addresses of every adapter and requests new ones.", "All connections drop until the new addresses arrive."),
            "ResetWinHttpProxy" => new("Reset WinHTTP proxy", "Sets the machine-wide WinHTTP proxy back to direct access.", "Services that need a proxy to reach the internet lose it."),
            "ResetWinsock" => new("Reset Winsock", "Restores the Winsock catalog to its default entries.", "Removes installed network filters (some VPN and security software) and needs a restart of Windows."),
            "ResetTcpIp" => new("Reset TCP/IP", "Rewrites the TCP/IP settings of Windows to their defaults.", "Static addresses and tuned settings are lost, and Windows needs a restart."),
            _ => new(operation, "Unknown network repair.", "")
        };
    }

    private static string FormatNetworkRepairResult(NetworkRepairResult result)
    {
        // Produces "<operation>: completed" or "<operation>: failed", followed by the message on
        // its own line; the adapter action format below is the same.
        return $"{result.Operation}: {(result.Success ? "completed" : "failed")}{Environment.NewLine}{result.Message}";
    }

    private static string FormatNetworkAdapterActionResult(NetworkAdapterActionResult result)
    {
        return $"{result.Operation}: {(result.Success ? "completed" : "failed")}{Environment.NewLine}{result.Message}";
    }

    private void UpdateNetworkProxyActionButtons()
    {
        // Proxy and firewall buttons need a finished scan, because their handlers read the current
        // state from it; the DNS, IPv4 and adapter buttons need a selected adapter instead.
        bool enabled = !IsNetworkBusy && latestNetworkInfo != null;
        SaveManualProxyButton.IsEnabled = enabled;
        DisableManualProxyButton.IsEnabled = enabled;
        ToggleProxyAutoDetectButton.IsEnabled = enabled;
        ClearUserProxyButton.IsEnabled = enabled;
    }

    private void UpdateNetworkFirewallActionButtons()
    {
        bool enabled = !IsNetworkBusy && latestNetworkInfo != null;
        ToggleDomainFirewallButton.IsEnabled = enabled;
        TogglePrivateFirewallButton.IsEnabled = enabled;
        TogglePublicFirewallButton.IsEnabled = enabled;
        EnableAllFirewallProfilesButton.IsEnabled = enabled;
    }

    private void UpdateNetworkDnsActionButtons()
    {
        bool enabled = !IsNetworkBusy && SelectedNetworkAdapter != null;
        SetManualDnsButton.IsEnabled = enabled;
        SetDnsDhcpButton.IsEnabled = enabled;
    }

    private void UpdateNetworkIpActionButtons()
    {
        bool enabled = !IsNetworkBusy && SelectedNetworkAdapter != null;
        SetStaticIpv4Button.IsEnabled = enabled;
        SetIpv4DhcpButton.IsEnabled = enabled;
        RenewAdapterDhcpButton.IsEnabled = enabled;
    }

    private void UpdateNetworkAdapterActionButtons()
    {
        ToggleNetworkAdapterButton.IsEnabled = !IsNetworkBusy && SelectedNetworkAdapter != null;
    }
}
