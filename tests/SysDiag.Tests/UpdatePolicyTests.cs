using WinUpdates;

namespace SysDiag.Tests;

public class UpdatePolicyTests
{
    private static readonly UpdatePolicySettings Policy = new(true, 9, 18, 1, 0, 2, 1, 0, 1, 1, 12, 1, 0, 1, 4, 1, 3, 2, false, true, false, true, false,
        true, "Windows 11", "24H2", 0, 2, 4, true, 5, 2, true, true, 10, 3, false, "2025-01-02", "", 7, null);
    private static readonly UpdateMaintenanceWindowPolicySettings Window = new(true, true, 2, "2025-03-04", "02:30", 3, 2,
        true, false, true, false, false, false, true, 1, 1, 1, 1, false, "");

    /// <summary>
    /// Mimics the registry: entries with a null value are not written.
    /// </summary>
    private static Dictionary<string, object> Stored<T>(PolicyConfiguration<T> card, T settings) =>
        card.Entries(settings).Where(entry => entry.Value != null).ToDictionary(entry => entry.Name, entry => entry.Value!);

    /// <summary>
    /// Each card must read back what it wrote. It must list in ToRegistry exactly the values it
    /// manages, in the same order. An empty registry must summarise as not configured.
    /// </summary>
    private static void RoundTrips<T>(PolicyConfiguration<T> card, T settings)
    {
        Assert.Equal(settings, card.FromRegistry(Stored(card, settings)));
        Assert.Equal(card.Managed().Select(entry => entry.Name), card.ToRegistry(settings).Select(entry => entry.Name));
        Assert.Equal("Not configured: Windows defaults apply.", card.Summarize(card.FromRegistry(new Dictionary<string, object>())));
    }

    [Fact]
    public void Every_card_reads_back_what_it_writes_and_always_names_the_same_values()
    {
        RoundTrips(new UpdatePolicyConfiguration(), Policy);
        RoundTrips(new UpdateRestartNotificationPolicyConfiguration(), new UpdateRestartNotificationPolicySettings(1, 30, 1, 20, 1, 10, 1, 15, 2, 60, 0, true, 8, 30));
        RoundTrips(new UpdateEngagedRestartPolicyConfiguration(), new UpdateEngagedRestartPolicySettings(1, 5, 1, 9, 6, 2, 12));
        RoundTrips(new UpdateAutoRestartDeadlinePolicyConfiguration(), new UpdateAutoRestartDeadlinePolicySettings(1, 4, 9));
        RoundTrips(new UpdateMaintenanceSchedulerPolicyConfiguration(), new UpdateMaintenanceSchedulerPolicySettings(1));
        RoundTrips(new DeliveryOptimizationConfiguration(), new DeliveryOptimizationSettings(99));
        RoundTrips(new UpdateServerPolicyConfiguration(), new UpdateServerPolicySettings(true, "http://wsus:8530", "http://wsus:8530", "http://alt",
            true, false, 1, true, "Pilot", 1, 0, true, 0, 1, 0, 1, true, 6));
        RoundTrips(new UpdateUserPolicyConfiguration(), new UpdateUserPolicySettings(1, 1, 1, 0, 1));
        RoundTrips(new UpdateExperiencePolicyConfiguration(), new UpdateExperiencePolicySettings(1, 0, 1, 0, 1, 0, 1, 1));
        var window = new UpdateMaintenanceWindowPolicyConfiguration();
        var read = window.FromRegistry(Stored(window, Window));
        // These two fields are not restored from the stored values, so they are set to the
        // expected ones before comparing.
        Assert.Equal(Window, read with { SupportedOnCurrentOs = false, SupportText = "" });
    }

    [Fact]
    public void Values_are_written_only_under_their_switch()
    {
        var card = new UpdatePolicyConfiguration();
        // Turning automatic updates off writes NoAutoUpdate=1 and drops the options and schedule.
        // An empty pause date drops the pause value, and no target release drops the product
        // version.
        var disabled = Stored(card, Policy with { AutomaticUpdatePolicy = 0, QualityPauseStartDate = "", ConfigureTargetRelease = false });
        Assert.Equal(1, disabled["NoAutoUpdate"]);
        Assert.DoesNotContain("AUOptions", disabled.Keys);
        Assert.DoesNotContain("ScheduledInstallDay", disabled.Keys);
        Assert.DoesNotContain("PauseQualityUpdates", disabled.Keys);
        Assert.DoesNotContain("ProductVersion", disabled.Keys);
        Assert.Equal(1, Stored(card, Policy)["SetComplianceDeadline"]);
        Assert.Equal(4, Stored(card, Policy)["AUOptions"]);

        var window = new UpdateMaintenanceWindowPolicyConfiguration();
        // The seven day flags map to bits 0 to 6, first flag lowest: flags 1, 3 and 7 give 1 + 4 +
        // 64 = 69.
        Assert.Equal(1 + 4 + 64, Stored(window, Window)["MaintenanceWindowWeeklyDays"]);
        // The weekly days are written only under the weekly repeat setting, and 1 is not it.
        Assert.DoesNotContain("MaintenanceWindowWeeklyDays", Stored(window, Window with { RepeatSchedule = 1 }).Keys);
        // With the policy not configured, nothing at all is written.
        Assert.Empty(Stored(window, Window with { ConfigurePolicy = false }));

        var server = new UpdateServerPolicyConfiguration();
        // An empty alternate URL is not written. The target group "x" is dropped because its
        // switch is off in these settings.
        var noAlternate = Stored(server, new UpdateServerPolicySettings(true, "http://wsus", "", "", false, false, 0, false, "x", null, null, false, 1, 1, 1, 1, false, 22));
        Assert.DoesNotContain("UpdateServiceUrlAlternate", noAlternate.Keys);
        Assert.DoesNotContain("TargetGroup", noAlternate.Keys);
        // The summary counts the written values and lists them as name=value in write order.
        Assert.StartsWith("5 policy value(s): UseWUServer=1, WUServer=http://wsus, FillEmptyContentUrls=0",
            server.Summarize(new UpdateServerPolicySettings(true, "http://wsus", "", "", false, false, 0, false, "", null, null, false, 1, 1, 1, 1, false, 22)));
    }
}
