/*
 * Tests the NetworkDiagnosticsInfo parsers on fixed text shaped like the Windows route, ARP and
 * proxy command output. A real external command runs only for the timeout test. Also covers the
 * command lines built for adapter, DNS, DHCP and firewall actions, the checks on user-entered
 * values before any command runs, and the merging of per-profile firewall results. It covers how
 * window adapter rows show empty values and choose their toggle action too.
 */
using System.Diagnostics;
using NetworkDiagnostics;
using SysDiagWinUI3Preview;

namespace SysDiag.Tests;

public class NetworkTests
{
    [Fact]
    public void Ipv4_routes_are_read_from_the_active_table_only_and_classified()
    {
        string output = string.Join("\r\n",
            "IPv4 Route Table",
            "Active Routes:",
            "Network Destination        Netmask          Gateway       Interface  Metric",
            "          0.0.0.0          0.0.0.0      192.168.1.1    192.168.1.20     25",
            "        127.0.0.0        255.0.0.0         On-link         127.0.0.1    331",
            "      192.168.1.0    255.255.255.0         On-link      192.168.1.20    281",
            "        224.0.0.0        240.0.0.0         On-link         127.0.0.1    331",
            "  255.255.255.255  255.255.255.255         On-link         127.0.0.1    331",
            "Persistent Routes:",
            "Network Destination        Netmask          Gateway       Interface  Metric",
            "         10.0.0.0        255.0.0.0         10.0.0.1        10.0.0.5      1");

        List<NetworkRouteInfo> routes = NetworkDiagnosticsInfo.ParseIpv4Routes(output);

        Assert.Equal(["Default gateway", "Loopback", "Network route", "Multicast", "Broadcast"], routes.Select(route => route.Kind));
        // Record equality checks every field. The final false is the flag that the IPv6 test sets
        // from Publish "Yes".
        Assert.Equal(new NetworkRouteInfo("IPv4", "0.0.0.0", "0.0.0.0", "192.168.1.1", "192.168.1.20", 25, "Default gateway", false), routes[0]);
        Assert.Equal("On-link", routes[2].Gateway);
    }

    [Fact]
    public void Ipv6_routes_keep_the_publish_flag_the_interface_index_and_a_gateway_name_with_spaces()
    {
        // The blank, header and dash lines are skipped. The gateway column runs to the end of the
        // line, so names with spaces stay whole.
        string output = string.Join("\r\n",
            "",
            "Publish  Type      Met  Prefix                    Idx  Gateway/Interface Name",
            "-------  --------  ---  ------------------------  ---  ------------------------",
            "No       Manual    256  ::/0                       12  fe80::1",
            "No       System    256  ::1/128                     1  Loopback Pseudo-Interface 1",
            "Yes      Manual    256  2001:db8::/64              12  Ethernet 2",
            "No       System    256  fe80::/64                  12  Ethernet 2",
            "No       System    256  ff00::/8                    1  Loopback Pseudo-Interface 1");

        List<NetworkRouteInfo> routes = NetworkDiagnosticsInfo.ParseIpv6Routes(output);

        Assert.Equal(["Default gateway", "Loopback", "Network route", "Link-local", "Multicast"], routes.Select(route => route.Kind));
        // The destination holds the whole prefix and the mask is empty. The interface is given as
        // "Idx 12", and Publish "Yes" becomes true.
        Assert.Equal(new NetworkRouteInfo("IPv6", "2001:db8::/64", "", "Ethernet 2", "Idx 12", 256, "Network route", true), routes[2]);
    }

    [Fact]
    public void Arp_entries_take_the_interface_of_their_section_and_duplicates_are_dropped()
    {
        string output = string.Join("\r\n",
            "",
            "Interface: 192.168.1.20 --- 0xc",
            "  Internet Address      Physical Address      Type",
            "  192.168.1.1           a0-b1-c2-d3-e4-f5     dynamic",
            "  192.168.1.255         ff-ff-ff-ff-ff-ff     static",
            "  192.168.1.1           a0-b1-c2-d3-e4-f5     dynamic",
            "",
            "Interface: 10.0.0.5 --- 0x5",
            "  Internet Address      Physical Address      Type",
            "  10.0.0.1              00-11-22-33-44-55     dynamic");

        List<LocalNetworkDeviceInfo> devices = NetworkDiagnosticsInfo.ParseArpCache(output);

        Assert.Equal(
            [
                new LocalNetworkDeviceInfo("10.0.0.1", "00-11-22-33-44-55", "dynamic", "10.0.0.5"),
                new LocalNetworkDeviceInfo("192.168.1.1", "a0-b1-c2-d3-e4-f5", "dynamic", "192.168.1.20"),
                new LocalNetworkDeviceInfo("192.168.1.255", "ff-ff-ff-ff-ff-ff", "static", "192.168.1.20")
            ],
            devices);
    }

    [Fact]
    public void WinHttp_output_becomes_one_line_and_only_direct_access_everywhere_counts_as_no_proxy()
    {
        // Output over several lines is collapsed to a single line, and blank input gives
        // "Unknown".
        string winHttp = NetworkDiagnosticsInfo.ParseWinHttpProxy(string.Join(Environment.NewLine,
            "", "Current WinHTTP proxy settings:", "", "    Direct access (no proxy server).", ""));

        Assert.DoesNotContain(Environment.NewLine, winHttp);
        Assert.Equal("Unknown", NetworkDiagnosticsInfo.ParseWinHttpProxy("  "));
        // Direct access needs both an empty auto-config script and WinHTTP reporting direct
        // access. A script or an "Unknown" WinHTTP reading counts as a configured proxy.
        Assert.Equal("Direct access", NetworkDiagnosticsInfo.GetProxyStatus(false, false, "", winHttp));
        Assert.Equal("Proxy configured", NetworkDiagnosticsInfo.GetProxyStatus(false, false, "http://wpad/proxy.pac", winHttp));
        Assert.Equal("Proxy configured", NetworkDiagnosticsInfo.GetProxyStatus(false, false, "", "Unknown"));
    }

    [Fact]
    public void A_command_that_outlives_its_timeout_is_stopped_and_reported_failed()
    {
        (string file, string arguments) = OperatingSystem.IsWindows() ? ("ping.exe", "-n 10 localhost") : ("sleep", "10");
        Stopwatch watch = Stopwatch.StartNew();

        NetworkDiagnosticsInfo.CommandResult result = NetworkDiagnosticsInfo.RunCommand(file, arguments, 300);

        Assert.False(result.Succeeded);
        Assert.Equal("Command timed out.", result.Error);
        // The process must be stopped well within five seconds, not left running until it exits.
        Assert.True(watch.Elapsed < TimeSpan.FromSeconds(5));
    }

    [Fact]
    public async Task Adapter_action_runs_every_command_and_reports_one_that_cannot_start()
    {
        // Neither tool exists. The action must still try the second command after the first fails,
        // and echo each command line in the message.
        NetworkIpRepairActionCatalog.NetworkIpAction action = new("Test action", "", [new("no-such-tool-1", "a"), new("no-such-tool-2", "b")]);

        NetworkAdapterActionResult result = await new NetworkIpRepairActionService().ApplyAsync(action);

        Assert.False(result.Success);
        Assert.Equal("Test action", result.Operation);
        Assert.Contains("> no-such-tool-2 b", result.Message);
        Assert.Contains("could not run", result.Message);
    }

    [Fact]
    public void Adapter_actions_build_netsh_and_ipconfig_command_lines()
    {
        Assert.Equal(
            "interface ipv4 set address name=\"Ethernet 2\" source=static address=192.168.1.20 mask=255.255.255.0 gateway=none",
            NetworkIpRepairActionCatalog.SetStaticIpv4("Ethernet 2", " 192.168.1.20", "255.255.255.0", " ").Commands.Single().Arguments);
        // The primary server is set with register=primary, and the secondary is added at index 2.
        Assert.Equal(
            ["interface ipv4 set dnsservers name=\"Wi-Fi\" source=static address=1.1.1.1 register=primary validate=no",
             "interface ipv4 add dnsservers name=\"Wi-Fi\" address=8.8.8.8 index=2 validate=no"],
            NetworkIpRepairActionCatalog.SetDnsServers("Wi-Fi", "1.1.1.1", "8.8.8.8").Commands.Select(command => command.Arguments));
        // DHCP renewal releases the lease first, then renews it.
        Assert.Equal(["/release \"Wi-Fi\"", "/renew \"Wi-Fi\""], NetworkIpRepairActionCatalog.RenewDhcp("Wi-Fi").Commands.Select(command => command.Arguments));
        Assert.Equal("interface set interface name=\"Wi-Fi\" admin=disabled", NetworkIpRepairActionCatalog.SetAdapterEnabled("Wi-Fi", false).Commands.Single().Arguments);
        Assert.Equal("advfirewall set privateprofile state on", NetworkFirewallActions.GetCommand(NetworkFirewallProfile.Private, true).Arguments);
    }

    [Theory]
    [InlineData("192.168.1.20", "255.255.255.0", "192.168.1.1", true)]
    [InlineData("192.168.1", "255.255.255.0", "", false)]
    [InlineData("192.168.1.300", "255.255.255.0", "", false)]
    public void Static_ipv4_values_are_checked_before_any_command(string address, string mask, string gateway, bool valid)
    {
        Assert.Equal(valid, NetworkIpRepairActionCatalog.ValidateStaticIpv4(address, mask, gateway) == null);
    }

    [Theory]
    [InlineData("1.1.1.1", "", true)]
    [InlineData("", "8.8.8.8", false)]
    public void Dns_servers_are_checked_before_any_command(string primary, string secondary, bool valid)
    {
        Assert.Equal(valid, NetworkIpRepairActionCatalog.ValidateDnsServers(primary, secondary) == null);
    }

    [Fact]
    public void An_address_with_prefix_splits_into_address_and_mask_and_ipv6_is_skipped()
    {
        // A /20 prefix sets 20 mask bits: two full octets, then 0xF0, which gives 255.255.240.0.
        Assert.Equal(("10.1.2.3", "255.255.240.0"), NetworkIpRepairActionCatalog.SplitIpv4Address("10.1.2.3/20"));
        Assert.Null(NetworkIpRepairActionCatalog.SplitIpv4Address("fe80::1/64"));
    }

    [Fact]
    public void Firewall_results_combine_into_one_that_fails_when_any_profile_failed()
    {
        // One failing profile makes the merged result fail, and that profile's line ends in
        // "failed".
        NetworkAdapterActionResult combined = NetworkFirewallActions.Combine("Turn on", [
            new NetworkFirewallActionResult(NetworkFirewallProfile.Domain, true, true, "Ok."),
            new NetworkFirewallActionResult(NetworkFirewallProfile.Public, true, false, "Access denied.")]);

        Assert.False(combined.Success);
        Assert.Contains("Public profile on: failed", combined.Message);
    }

    [Theory]
    [InlineData("", false)]
    [InlineData("proxy.example.com", true)]
    public void Proxy_server_text_is_checked_before_the_registry_is_written(string server, bool valid)
    {
        Assert.Equal(valid, NetworkProxyActions.ValidateProxyServer(server) == null);
    }

    /// <summary>
    /// The adapter has no MAC, addresses, gateways or DNS servers, and only its status varies.
    /// </summary>
    private static NetworkAdapterInfo Adapter(string status) => new("Wi-Fi", "Wi-Fi card", "Wireless80211", status, "Unknown", "", "", false, [], [], [], [], null, null, false);

    [Fact]
    public void An_adapter_row_shows_None_for_an_empty_mac_address_gateway_and_dns_list()
    {
        MainWindow.NetworkAdapterRow row = MainWindow.NetworkAdapterRow.Create(Adapter("Down"));

        Assert.EndsWith("MAC None", row.Detail);
        Assert.Equal(["None", "None", "None"], [row.Addresses, row.Gateways, row.DnsServers]);
    }

    [Fact]
    public void The_adapter_toggle_enables_a_disabled_adapter_and_disables_a_disconnected_one()
    {
        // A disabled adapter gets an enable command, while a disconnected ("Down") one is offered
        // a disable action.
        Assert.Equal("interface set interface name=\"Wi-Fi\" admin=enabled", MainWindow.NetworkAdapterRow.Create(Adapter("Disabled")).ToggleAction.Commands.Single().Arguments);
        Assert.Equal("Disable adapter", MainWindow.NetworkAdapterRow.Create(Adapter("Down")).ToggleAction.Label);
    }
}
