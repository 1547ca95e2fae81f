/*
 * Unit tests for the device inventory helpers in the Hardware namespace. They cover the list
 * filter, the refusals that driver export and install give before pnputil runs, exit code
 * handling, parsing of pnputil driver listings, formatting of device properties and the link text
 * built from PCIe property values. Every check calls a static parser or formatter directly, or
 * uses input that is refused up front, so no test needs a real device.
 */
using Hardware;

namespace SysDiag.Tests;

public class PcieTests
{
    /// <summary>
    /// The arguments run scope, class filter, search text, a flag, severity and class name,
    /// followed by any extra text fields for the search. Each line changes one of these, so each
    /// failing case pins down one rule.
    /// </summary>
    [Fact]
    public void Filter_keeps_scope_class_and_search_matches()
    {
        Assert.True(PnpDeviceFilter.Matches(PnpDeviceFilter.AllDevices, PnpDeviceFilter.AllClasses, "", false, "Healthy", "USB"));
        // With the flag false, the PCI scope rejects a device whose other values would pass.
        Assert.False(PnpDeviceFilter.Matches(PnpDeviceFilter.PciDevices, PnpDeviceFilter.AllClasses, "", false, "Warning", "USB"));
        // The problem scope rejects a "Healthy" device even when the flag is true.
        Assert.False(PnpDeviceFilter.Matches(PnpDeviceFilter.ProblemDevices, PnpDeviceFilter.AllClasses, "", true, "Healthy", "Display"));
        Assert.False(PnpDeviceFilter.Matches(PnpDeviceFilter.AllDevices, "Net", "", true, "Healthy", "Display"));
        // Class "display" matches "Display" and " nvidia " matches "NVIDIA GeForce", so the class
        // filter ignores case and the search is trimmed and ignores case.
        Assert.True(PnpDeviceFilter.Matches(PnpDeviceFilter.AllDevices, "display", " nvidia ", true, "Healthy", "Display", "NVIDIA GeForce", @"PCI\VEN_10DE"));
        // The search only passes when it appears in one of the text fields; "intel" is in none of
        // them.
        Assert.False(PnpDeviceFilter.Matches(PnpDeviceFilter.AllDevices, PnpDeviceFilter.AllClasses, "intel", true, "Healthy", "Display", "NVIDIA GeForce"));
    }

    /// <summary>
    /// A name outside the published-package pattern fails at once. The empty Command shows that
    /// nothing was started, and the Error names the rejected package.
    /// </summary>
    [Fact]
    public async Task Driver_actions_refuse_packages_not_in_the_store_without_running_pnputil()
    {
        PnpDeviceActionResult export = await new PnpDeviceActions().ExportDriver("Unknown", "/tmp");
        PnpDeviceActionResult install = await new PnpDeviceActions().InstallDriver("");

        Assert.False(export.Success);
        Assert.Equal("", export.Command);
        Assert.Contains("Unknown", export.Error);
        Assert.False(install.Success);
        // The check ignores case: "OEM12.INF" is accepted, while an inbox name such as
        // "machine.inf" is not.
        Assert.True(PnpDeviceActions.IsPublishedDriverPackage("OEM12.INF"));
        Assert.False(PnpDeviceActions.IsPublishedDriverPackage("machine.inf"));
    }

    /// <summary>
    /// 3010 counts as success, but 259 is not a general non-zero pass.
    /// </summary>
    [Fact]
    public void Exit_code_3010_is_a_success_that_asks_for_a_restart()
    {
        Assert.True(PnpUtilRunner.IsSuccessExitCode(3010));
        Assert.False(PnpUtilRunner.IsSuccessExitCode(259));
        PnpDeviceActionResult result = PnpDeviceActionResult.FromRun("InstallDriver", new PnpUtilResult(true, 3010, "Driver package added.", "", "/add-driver a.inf /install"));

        // Describe starts with "pnputil " and the run's arguments, includes a restart note for
        // 3010 and ends with the tool's output.
        string text = result.Describe();

        Assert.Contains("pnputil /add-driver a.inf /install", text);
        Assert.Contains("restart", text);
        Assert.EndsWith("Driver package added.", text);
    }

    /// <summary>
    /// An inbox INF is answered without running pnputil: the read succeeds and reports the package
    /// as not found.
    /// </summary>
    [Fact]
    public async Task Driver_package_details_of_an_inbox_inf_are_not_found_without_a_lookup()
    {
        PnpDriverPackageDetails details = await new PnpDriverPackageDetailsReader().Read("machine.inf");

        Assert.True(details.Success);
        Assert.False(details.Found);
    }

    /// <summary>
    /// The listing holds two blocks separated by blank lines, and the second uses French labels.
    /// The block is found by the package name on its lines, not by the label text.
    /// </summary>
    [Fact]
    public void Enum_drivers_output_gives_the_block_of_the_package()
    {
        const string output = "Microsoft PnP Utility\r\n\r\nPublished Name:     oem1.inf\r\nProvider Name:      Intel\r\n\r\nNom publié :     oem12.inf\r\nFournisseur :      NVIDIA\r\n";

        PnpDriverPackageDetails found = PnpDriverPackageDetailsReader.FromEnumDrivers("OEM12.inf", new PnpUtilResult(true, 0, output, "", "/enum-drivers"));
        PnpDriverPackageDetails missing = PnpDriverPackageDetailsReader.FromEnumDrivers("oem2.inf", new PnpUtilResult(true, 0, output, "", "/enum-drivers"));
        PnpDriverPackageDetails failed = PnpDriverPackageDetailsReader.FromEnumDrivers("oem1.inf", new PnpUtilResult(false, 5, "", "Access is denied.", "/enum-drivers"));

        Assert.True(found.Found);
        // The name is matched without regard to case ("OEM12.inf" against "oem12.inf"). The
        // block's lines come back joined with "\n", with the CRLF endings removed.
        Assert.Equal("Nom publié :     oem12.inf\nFournisseur :      NVIDIA", found.Details);
        // An absent package still counts as a successful read. A failed pnputil run instead keeps
        // Success false and its exit code of 5.
        Assert.False(missing.Found);
        Assert.True(missing.Success);
        Assert.False(failed.Success);
        Assert.Equal(5, failed.ExitCode);
    }

    [Fact]
    public void Device_properties_are_named_typed_and_written_as_text()
    {
        // The "DEVPKEY_" prefix is dropped from the key name. Type 0x2012 is expected to read as
        // "StringList", with its strings joined by Environment.NewLine.
        PnpDeviceDetailProperty named = PnpDeviceDetailsReader.CreateProperty("DEVPKEY_Device_HardwareIds", "{a8b865dd} 3", 0x2012, new[] { "PCI\\VEN_8086", "PCI\\CC_0300" });
        // An empty key name falls back to the raw key text "{1234} 5". The bytes of the 0x1003
        // value are written as upper-case hex pairs separated by spaces.
        PnpDeviceDetailProperty unnamed = PnpDeviceDetailsReader.CreateProperty("", "{1234} 5", 0x1003, new byte[] { 0x0A, 0xFF });

        Assert.Equal("Device_HardwareIds", named.Name);
        Assert.Equal("StringList", named.Type);
        Assert.Equal("PCI\\VEN_8086" + Environment.NewLine + "PCI\\CC_0300", named.Value);
        Assert.Equal("{1234} 5", unnamed.Name);
        Assert.Equal("Binary", unnamed.Type);
        Assert.Equal("0A FF", unnamed.Value);
        // A type code without a known name is shown as "Type" followed by its number.
        Assert.Equal("Type 99", PnpDeviceDetailsReader.FormatType(99));
        // Each backslash in the device id is doubled inside the quoted WMI object path.
        Assert.Equal("Win32_PnPEntity.DeviceID=\"PCI\\\\VEN_8086&DEV_1\"", PnpDeviceDetailsReader.EntityPath("PCI\\VEN_8086&DEV_1"));
    }

    [Fact]
    public void Link_properties_give_link_text_and_status()
    {
        // Speed code 1 gives Gen1 2.5 GT/s and code 4 gives Gen4 16 GT/s. Because the current
        // speed is below the maximum, the status is "Below maximum speed". Payload codes 1 and 2
        // give 256 B and 512 B. The fifth field has no key in the dictionary, so it reads "Not
        // reported", and the AER flag true gives "Present".
        PcieLinkInfo link = PcieLinkInfoReader.FromProperties(new Dictionary<string, object?>
        {
            [PcieLinkInfoReader.CurrentLinkSpeedKey] = 1u,
            [PcieLinkInfoReader.CurrentLinkWidthKey] = 16u,
            [PcieLinkInfoReader.MaxLinkSpeedKey] = 4u,
            [PcieLinkInfoReader.MaxLinkWidthKey] = 16u,
            [PcieLinkInfoReader.CurrentPayloadSizeKey] = 1u,
            [PcieLinkInfoReader.MaxPayloadSizeKey] = 2u,
            [PcieLinkInfoReader.AerCapabilityKey] = true,
        });
        PcieLinkInfo empty = PcieLinkInfoReader.FromProperties(new Dictionary<string, object?>());

        Assert.Equal(new PcieLinkInfo("x16 Gen1 (2.5 GT/s)", "x16 Gen4 (16 GT/s)", "Below maximum speed", "256 B (max 512 B)", "Not reported", "Present"), link);
        Assert.Equal("Not reported", empty.CurrentLink);
        Assert.Equal("Not reported", empty.LinkStatus);
        // A speed code outside the known table keeps the width and shows the raw code.
        Assert.Equal("x4 speed code 9", PcieLinkInfoReader.FormatLink(9, 4));
    }
}
