/*
 * Three click handlers save separate groups of Windows Update policy. Each handler reads the
 * current control values into a settings record, asks for confirmation in a ContentDialog, and
 * runs the matching configuration's Apply on a thread-pool thread. It then shows the returned text
 * in the update-settings status bar and clears a loaded flag. Finally it reloads the section it
 * changed, whether or not the write succeeded. The classic experience save also reloads the
 * automatic update settings, which its dialog warns these policies can make read-only.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Windows.UI.Core;
using Microsoft.Win32;

namespace SysDiagWinUI3Preview;

public sealed partial class MainWindow
{
    /// <summary>
    /// Saves the restart notification policy group after the user confirms.
    /// </summary>
    private async void SaveRestartNotificationPolicyButton_Click(object sender, RoutedEventArgs e)
    {
        // The settings are captured when the button is clicked, before the dialog is awaited.
        var requested = ReadRestartNotificationPolicySettings();

        // DefaultButton is Close, so pressing Enter dismisses the dialog without saving.
        var confirmation = new ContentDialog
        {
            XamlRoot = RootGrid.XamlRoot,
            Title = "Save restart notification policy?",
            Content = "This writes the local Windows Update restart notification policy values under the documented computer policy registry paths.",
            PrimaryButtonText = "Save policy",
            CloseButtonText = "Cancel",
            DefaultButton = ContentDialogButton.Close
        };
        // Any result other than Primary, including Cancel or Escape, returns before anything is
        // written.
        if (await confirmation.ShowAsync() != ContentDialogResult.Primary)
        {
            return;
        }

        // Apply runs inside Task.Run so the policy writes happen off the UI thread. Its result
        // carries a Success flag and a Result message.
        var result = await Task.Run(() => new WinUpdates.UpdateRestartNotificationPolicyConfiguration().Apply(requested));
        // A successful result shows as a Success InfoBar. Any failure shows the same message as an
        // Error.
        ShowUpdateSettingsStatus(result.Result, result.Success ? InfoBarSeverity.Success : InfoBarSeverity.Error);
        // The flag is cleared before the reload, so the section is marked stale and then read back
        // after the write.
        updateRestartNotificationPolicyLoaded = false;
        await LoadUpdateRestartNotificationPolicyAsync();
    }

    /// <summary>
    /// Builds the restart notification settings record from the controls. The arguments are
    /// positional and must follow the record's constructor order. Each policy combo is read with -1
    /// as its second argument and passed through ToNullablePolicy. The minute boxes use 15, 10, 5
    /// and 10 as their second arguments. The warning schedule reads hours and imminent minutes from
    /// combo tags, with 4 and 15.
    /// </summary>
    private WinUpdates.UpdateRestartNotificationPolicySettings ReadRestartNotificationPolicySettings() =>
        new WinUpdates.UpdateRestartNotificationPolicySettings(
            ToNullablePolicy(ReadComboTag(AlwaysAutoRebootPolicy, -1)),
            ReadNumberBox(AlwaysAutoRebootMinutes, 15),
            ToNullablePolicy(ReadComboTag(RebootRelaunchPolicy, -1)),
            ReadNumberBox(RebootRelaunchMinutes, 10),
            ToNullablePolicy(ReadComboTag(RebootWarningPolicy, -1)),
            ReadNumberBox(RebootWarningMinutes, 5),
            ToNullablePolicy(ReadComboTag(RescheduleWaitPolicy, -1)),
            ReadNumberBox(RescheduleWaitMinutes, 10),
            ToNullablePolicy(ReadComboTag(RequiredRestartDismissalPolicy, -1)),
            ToNullablePolicy(ReadComboTag(AutoRestartNotificationSchedulePolicy, -1)),
            ToNullablePolicy(ReadComboTag(DisableAutoRestartNotificationsPolicy, -1)),
            ConfigureRestartWarningSchedule.IsChecked == true,
            ReadComboTag(ScheduleRestartWarningHours, 4),
            ReadComboTag(ScheduleImminentRestartWarningMinutes, 15));

    /// <summary>
    /// Saves the eight classic update experience policies. Each policy combo is read with -1 and
    /// passed through ToNullablePolicy.
    /// </summary>
    private async void SaveUpdateExperiencePolicyButton_Click(object sender, RoutedEventArgs e)
    {
        var requested = new WinUpdates.UpdateExperiencePolicySettings(
            ToNullablePolicy(ReadComboTag(HideInstallUpdatesAndShutdownPolicy, -1)),
            ToNullablePolicy(ReadComboTag(DefaultShutdownUpdateOptionPolicy, -1)),
            ToNullablePolicy(ReadComboTag(ElevateNonAdminsPolicy, -1)),
            ToNullablePolicy(ReadComboTag(AutoInstallMinorUpdatesPolicy, -1)),
            ToNullablePolicy(ReadComboTag(RecommendedUpdatesPolicy, -1)),
            ToNullablePolicy(ReadComboTag(FeaturedSoftwarePolicy, -1)),
            ToNullablePolicy(ReadComboTag(UpdatePowerManagementPolicy, -1)),
            ToNullablePolicy(ReadComboTag(DisableDualScanPolicy, -1)));

        var confirmation = new ContentDialog
        {
            XamlRoot = RootGrid.XamlRoot,
            Title = "Save classic update experience policy?",
            Content = "This writes classic local computer policy values from WindowsUpdate.admx. These settings can make the Windows Update Agent settings above read-only.",
            PrimaryButtonText = "Save policy",
            CloseButtonText = "Cancel",
            DefaultButton = ContentDialogButton.Close
        };
        if (await confirmation.ShowAsync() != ContentDialogResult.Primary)
        {
            return;
        }

        // Apply runs off the UI thread here too.
        var result = await Task.Run(() => new WinUpdates.UpdateExperiencePolicyConfiguration().Apply(requested));
        ShowUpdateSettingsStatus(result.Result, result.Success ? InfoBarSeverity.Success : InfoBarSeverity.Error);
        // Both flags are cleared because this save can change what the automatic update settings
        // section shows. The two sections are then reloaded one after the other.
        updateExperiencePolicyLoaded = false;
        updateSettingsLoaded = false;
        await LoadUpdateExperiencePolicyAsync();
        await LoadAutomaticUpdateSettingsAsync();
    }

    /// <summary>
    /// Saves the main local update policy group. This group covers active hours, driver and
    /// notification policies, the install schedule, target release, deadlines, pauses and
    /// deferrals.
    /// </summary>
    private async void SaveUpdatePolicyButton_Click(object sender, RoutedEventArgs e)
    {
        // The preview value is read once because it feeds two arguments. A negative value gives a
        // null preview policy. Only the value 2 passes a branch readiness level, read with 8 as
        // its second argument; any other value passes null for it.
        var previewPolicy = ReadComboTag(PreviewBuildsPolicy, -1);
        // The pattern "is var v && v >= 0 ? v : null" turns a negative tag into null and keeps 0
        // and above, so -1 gives null and 2 gives 2. When the every-week box is checked, all four
        // week flags are passed false whatever their own boxes show. Otherwise each week flag
        // follows its own box. The max range and deferral values are null unless their Configure
        // box is checked. Unchecked pause starts are passed as empty strings, and the target
        // versions are trimmed.
        var requested = new WinUpdates.UpdatePolicySettings(
                ConfigureUpdateActiveHours.IsChecked == true,
                ReadNumberBox(UpdateActiveHoursStart, 8),
                ReadNumberBox(UpdateActiveHoursEnd, 17),
                ReadComboTag(DriverUpdatePolicy, -1) is var driverPolicy && driverPolicy >= 0 ? driverPolicy : null,
                ReadComboTag(SignedInRestartPolicy, -1) is var signedPolicy && signedPolicy >= 0 ? signedPolicy : null,
                ReadComboTag(OptionalContentPolicy, -1) is var optionalPolicy && optionalPolicy >= 0 ? optionalPolicy : null,
                ReadComboTag(MeteredDownloadPolicy, -1) is var meteredPolicy && meteredPolicy >= 0 ? meteredPolicy : null,
                ReadComboTag(PauseUpdatesAccessPolicy, -1) is var pausePolicy && pausePolicy >= 0 ? pausePolicy : null,
                ReadComboTag(WindowsUpdateUxAccessPolicy, -1) is var uxPolicy && uxPolicy >= 0 ? uxPolicy : null,
                ReadComboTag(UpdateNotificationLevelPolicy, -1) is var notificationPolicy && notificationPolicy >= 0 ? notificationPolicy : null,
                ConfigureActiveHoursMaxRange.IsChecked == true ? ReadNumberBox(ActiveHoursMaxRangePolicy, 18) : null,
                ReadComboTag(NotificationActiveHoursOnlyPolicy, -1) is var notificationActiveHoursPolicy && notificationActiveHoursPolicy >= 0 ? notificationActiveHoursPolicy : null,
                ReadComboTag(EduRestartPolicy, -1) is var eduRestartPolicy && eduRestartPolicy >= 0 ? eduRestartPolicy : null,
                ReadComboTag(TemporaryEnterpriseFeatureControlPolicy, -1) is var temporaryEnterprisePolicy && temporaryEnterprisePolicy >= 0 ? temporaryEnterprisePolicy : null,
                ReadComboTag(AutomaticUpdatePolicy, -1) is var autoPolicy && autoPolicy >= 0 ? autoPolicy : null,
                ReadComboTag(MicrosoftUpdateServicePolicy, -1) is var microsoftUpdateServicePolicy && microsoftUpdateServicePolicy >= 0 ? microsoftUpdateServicePolicy : null,
                ReadComboTag(ScheduledInstallDayPolicy, 0),
                ReadNumberBox(ScheduledInstallTimePolicy, 3),
                ScheduledInstallEveryWeekPolicy.IsChecked == true,
                ScheduledInstallEveryWeekPolicy.IsChecked != true && ScheduledInstallFirstWeekPolicy.IsChecked == true,
                ScheduledInstallEveryWeekPolicy.IsChecked != true && ScheduledInstallSecondWeekPolicy.IsChecked == true,
                ScheduledInstallEveryWeekPolicy.IsChecked != true && ScheduledInstallThirdWeekPolicy.IsChecked == true,
                ScheduledInstallEveryWeekPolicy.IsChecked != true && ScheduledInstallFourthWeekPolicy.IsChecked == true,
                ConfigureTargetRelease.IsChecked == true,
                TargetUpdateProductVersion.Text.Trim(),
                TargetUpdateReleaseVersion.Text.Trim(),
                ReadComboTag(DisableSafeguardsPolicy, -1) is var safeguardsPolicy && safeguardsPolicy >= 0 ? safeguardsPolicy : null,
                previewPolicy >= 0 ? previewPolicy : null,
                previewPolicy == 2 ? ReadComboTag(BranchReadinessLevelPolicy, 8) : null,
                ConfigureQualityDeadline.IsChecked == true,
                ReadNumberBox(QualityDeadlineDays, 0),
                ReadNumberBox(QualityDeadlineGraceDays, 0),
                QualityDeadlineNoAutoReboot.IsChecked == true,
                ConfigureFeatureDeadline.IsChecked == true,
                ReadNumberBox(FeatureDeadlineDays, 0),
                ReadNumberBox(FeatureDeadlineGraceDays, 0),
                FeatureDeadlineNoAutoReboot.IsChecked == true,
                ConfigureQualityPauseStart.IsChecked == true ? FormatDatePickerValue(QualityPauseStartDate) : string.Empty,
                ConfigureFeaturePauseStart.IsChecked == true ? FormatDatePickerValue(FeaturePauseStartDate) : string.Empty,
                ConfigureQualityDeferral.IsChecked == true ? ReadNumberBox(QualityDeferralDays, 0) : null,
                ConfigureFeatureDeferral.IsChecked == true ? ReadNumberBox(FeatureDeferralDays, 0) : null);

        var confirmation = new ContentDialog
        {
            XamlRoot = RootGrid.XamlRoot,
            Title = "Save local Windows Update policy?",
            Content = "These settings are written to the documented computer policy registry paths. Existing domain or MDM management can override them.",
            PrimaryButtonText = "Save policy",
            CloseButtonText = "Cancel",
            DefaultButton = ContentDialogButton.Close
        };

        // Only the primary button continues to the write.
        if (await confirmation.ShowAsync() != ContentDialogResult.Primary)
        {
            return;
        }

        // The configuration is created inside the Task.Run lambda, so Apply runs on a thread-pool
        // thread.
        var result = await Task.Run(() => new WinUpdates.UpdatePolicyConfiguration().Apply(requested));
        ShowUpdateSettingsStatus(result.Result, result.Success ? InfoBarSeverity.Success : InfoBarSeverity.Error);
        // The section is reloaded regardless of Success, so the controls show what the machine now
        // holds.
        updatePolicyLoaded = false;
        await LoadUpdatePolicyAsync();
    }
}
