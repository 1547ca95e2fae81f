/*
 * Reads and changes the urgent battery level policy for AC and DC power. A refresh reads the state
 * through BatteryUrgentPolicy on a worker thread, shows both values and stores the next action in
 * the apply button's Tag. The click handler takes that action back, then either removes the policy
 * overrides (for a baseline action) or applies values to the active scheme. The "batterybarLevel"
 * entry in GraphicsSettings decides whether a warning dialog appears first and which level the AC
 * and DC warning info bars get. Each outcome is added with a timestamp to NotificationContainer.
 */
using Microsoft.UI.Xaml;
using LibreHardwareMonitor.Hardware;
using Microsoft.UI;
using Microsoft.UI.Text;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;
using Microsoft.Win32;
using WinUpdates;

namespace SysDiagWinUI3Preview;

public sealed partial class MainWindow : Window
{
    private async void BatteryUrgentApplyButton_OnClick(object sender, RoutedEventArgs e)
    {
        // The Tag is set by ApplyBatteryUrgentActionStateToUi; a click before any state has loaded
        // carries no action and does nothing.
        if (sender is Button { Tag: BatteryUrgentAction action })
        {
            await ApplyBatteryUrgentActionAsync(action);
        }
    }

    private async Task RefreshBatteryUrgentActionStateAsync()
    {
        try
        {
            // The state is kept in batteryUrgentState as well as drawn.
            batteryUrgentState = await Task.Run(GetBatteryUrgentActionState);
            ApplyBatteryUrgentActionStateToUi(batteryUrgentState);
        }
        catch (Exception exception)
        {
            // A failed read also resets both warning bars through SetBatteryUrgentNotApplied.
            BatteryUrgentStatusText.Text = "Status: SysDiag could not read this controlled power-policy value.";
            BatteryUrgentDetailText.Text = exception.Message;
            SetBatteryUrgentNotApplied();
        }
    }

    private async Task ApplyBatteryUrgentActionAsync(BatteryUrgentAction action)
    {
        // A missing or unparseable setting gives Warning, so the dialog below appears only when
        // the setting names Informational, in any letter case.
        InfoBarLevel batteryUrgentBreachLevel = ReadInfoBarLevel(GraphicsSettings, "batterybarLevel", InfoBarLevel.Warning);

        if (batteryUrgentBreachLevel == InfoBarLevel.Informational)
        {
            ContentDialogResult warningResult = await ShowNonDismissWarningDialogAsync(
                "Warning",
                "Lowering urgent battery levels below 10% may risk data loss. SysDiag will not automatically reapply the setting if you exit the app; run the command in Admin PowerShell for more.");
            // Cancel or closing the dialog returns None, and nothing is changed.
            if (warningResult != ContentDialogResult.Primary)
            {
                return;
            }
        }

        // Set only on the success path after it re-enables the button, so the finally block
        // enables it only when no path already did.
        bool buttonRestored = false;
        try
        {
            BatteryUrgentApplyButton.IsEnabled = false;
            BatteryUrgentProgress.IsActive = true;
            BatteryUrgentProgress.Visibility = Visibility.Visible;
            // OnAc is tested first, so an action with both flags reports the AC wording.
            BatteryUrgentStatusText.Text = action.OnAc
                ? "Status: Not applied to AC/plugged in; applying this policy change..."
                : action.OnDc
                    ? "Status: Not applied to DC/on battery; applying this policy change..."
                    : "Status: Not applied to either AC/plugged in or DC/on battery; removing this policy setting...";

            // Both branches run the registry work on a worker thread; the action's IsBaseline flag
            // alone picks removal over applying.
            BatteryUrgentCommandResult result = action.IsBaseline
                ? await Task.Run(RemoveUrgentBatteryPolicyOverrides)
                : await Task.Run(() => ApplyBatteryUrgentActionValuesByActiveScheme(action));

            BatteryUrgentStatusText.Text = result.Success
                ? "Status: The control-plane registry change completed."
                : "Status: SysDiag made no further control-plane changes after the command failed.";
            BatteryUrgentDetailText.Text = result.Output;
            AppendNotificationOutput("Battery urgent policy", result.Output);

            if (!result.Success)
            {
                await ShowBatteryUrgentApplyFailedDialogAsync(result.Output);
            }

            // Kept apart from the check above so the failure dialog is closed before the button
            // and bars change.
            if (!result.Success)
            {
                BatteryUrgentApplyButton.IsEnabled = true;
                // Worked cases: setting Warning and action.OnDc true gives Warning; setting
                // Warning with DC off, or any other setting, gives Hidden. The same level goes to
                // whichever of the AC and DC bars the action targets.
                InfoBarLevel batteryUrgentActionLevel = batteryUrgentBreachLevel == InfoBarLevel.Warning
                    ? action.OnDc
                        ? InfoBarLevel.Warning
                        : InfoBarLevel.Hidden
                    : InfoBarLevel.Hidden;

                if (action.OnAc)
                {
                    InfoBarService.SetLevel(AcBatteryUrgentWarningInfoBar, batteryUrgentActionLevel);
                }

                if (action.OnDc)
                {
                    InfoBarService.SetLevel(DcBatteryUrgentWarningInfoBar, batteryUrgentActionLevel);
                }

                // Re-reads the policy so the button's Tag and the shown values match what is now
                // set.
                await RefreshBatteryUrgentActionStateAsync();
                return;
            }

            // The button stays disabled for this one second before the state is read again.
            await Task.Delay(1000);
            buttonRestored = true;
            BatteryUrgentApplyButton.IsEnabled = true;

            batteryUrgentState = await Task.Run(GetBatteryUrgentActionState);
            ApplyBatteryUrgentActionStateToUi(batteryUrgentState);
        }
        catch (Exception exception)
        {
            BatteryUrgentStatusText.Text = "Status: SysDiag made no further control-plane changes after the failure.";
            BatteryUrgentDetailText.Text = exception.Message;
            AppendNotificationOutput("Battery urgent policy failed", exception.Message);
            SetBatteryUrgentNotApplied();
            BatteryUrgentApplyButton.IsEnabled = true;
        }
        finally
        {
            BatteryUrgentProgress.IsActive = false;
            BatteryUrgentProgress.Visibility = Visibility.Collapsed;
            if (!buttonRestored)
            {
                BatteryUrgentApplyButton.IsEnabled = true;
            }
        }
    }

    private void ApplyBatteryUrgentActionStateToUi(BatteryUrgentActionState state)
    {
        // Each line shows a percent, or "not set" when that policy has no value.
        currentBatteryUrgentValueText.Text =
            $"AC / plugged in: {FormatBatteryUrgentValue(state.AcPolicy)}\n" +
            $"DC / on battery: {FormatBatteryUrgentValue(state.DcPolicy)}";

        if (state.GuidanceApplied)
        {
            // Worked case: with GuidanceApplied and PlatformDefaultInUse both true the status is
            // "No state change"; with GuidanceApplied alone it reports that fallback policies
            // remain.
            BatteryUrgentStatusText.Text = state.PlatformDefaultInUse
                ? "Status: No state change."
                : "Status: Guidance already achieved; some fallback policies are still present.";
            BatteryUrgentDetailText.Text = "Target policy already matches the TechNet guidance for this command.";
        }
        else
        {
            BatteryUrgentStatusText.Text = "Status: Not applied to all target power schemes.";
            BatteryUrgentDetailText.Text = "Run the TechNet command to set the active scheme policy overrides.";
        }

        // NextAction's result becomes the Tag that the next click hands to
        // ApplyBatteryUrgentActionAsync.
        BatteryUrgentApplyButton.Tag = BatteryUrgentPolicy.NextAction(state);

        SetBatteryUrgentNotApplied();
    }

    private void SetBatteryUrgentNotApplied()
    {
        // Unlike ReadInfoBarLevel, this needs the exact text "Warning". For example, "warning" in
        // lower case, any other value or a missing key hides both bars.
        InfoBarLevel batteryUrgentBreachLevel = InfoBarLevel.Informational;

        if (GraphicsSettings.TryGetValue("batterybarLevel", out string? configuredBatteryBarLevel))
        {
            batteryUrgentBreachLevel =
                configuredBatteryBarLevel == "Warning" ? InfoBarLevel.Warning : InfoBarLevel.Informational;
        }

        InfoBarService.SetLevel(DcBatteryUrgentWarningInfoBar, batteryUrgentBreachLevel == InfoBarLevel.Warning ? batteryUrgentBreachLevel : InfoBarLevel.Hidden);
        InfoBarService.SetLevel(AcBatteryUrgentWarningInfoBar, batteryUrgentBreachLevel == InfoBarLevel.Warning ? batteryUrgentBreachLevel : InfoBarLevel.Hidden);
    }

    private bool IsBatteryPowerCheckNotApplied()
    {
        // Only a Border whose child is a StackPanel tagged BatteryUrgentWarningTag counts. Panels
        // added by AppendNotificationOutput carry no Tag and never match.
        foreach (Border border in NotificationContainer.Children.OfType<Border>())
        {
            if (border.Child is StackPanel { Tag: BatteryUrgentWarningTag })
            {
                return true;
            }
        }

        return false;
    }

    // Battery urgent-level policy.
    private const string BatteryUrgentWarningTag = "BatteryUrgentWarning";
    private BatteryUrgentActionState? batteryUrgentState;
    /// <summary>
    /// The ordinal comparer makes key lookups case-sensitive, so only the exact key
    /// "batterybarLevel" is found.
    /// </summary>
    private Dictionary<string, string> GraphicsSettings { get; } = new(StringComparer.Ordinal);

    private BatteryUrgentActionState GetBatteryUrgentActionState() => BatteryUrgentPolicy.GetState();

    private BatteryUrgentCommandResult ApplyBatteryUrgentActionValuesByActiveScheme(BatteryUrgentAction action) =>
        BatteryUrgentPolicy.ApplyByActiveScheme(action);

    private BatteryUrgentCommandResult RemoveUrgentBatteryPolicyOverrides() => BatteryUrgentPolicy.RemovePolicyOverrides();

    /// <summary>
    /// A level in percent, or "not set" when it could not be read.
    /// </summary>
    private static string FormatBatteryUrgentValue(int? policy) => policy is int value ? $"{value} %" : "not set";

    /// <summary>
    /// The level named by the setting (case-insensitive); the fallback when the key is absent or
    /// names no level.
    /// </summary>
    private static InfoBarLevel ReadInfoBarLevel(IReadOnlyDictionary<string, string> settings, string key, InfoBarLevel fallback)
    {
        // Enum.IsDefined rejects numeric text such as "7", which Enum.TryParse accepts even though
        // it names no member, so that text also yields the fallback.
        return settings.TryGetValue(key, out string? value)
            && Enum.TryParse(value, ignoreCase: true, out InfoBarLevel level)
            && Enum.IsDefined(level)
                ? level
                : fallback;
    }

    /// <summary>
    /// Adds a titled block with the output to the top of NotificationContainer.
    /// </summary>
    private void AppendNotificationOutput(string title, string output)
    {
        StackPanel panel = new() { Spacing = 4 };
        panel.Children.Add(new TextBlock { Text = $"{title} ({DateTime.Now:HH:mm:ss})", FontWeight = FontWeights.SemiBold });
        panel.Children.Add(new TextBlock { Text = output, TextWrapping = TextWrapping.Wrap, IsTextSelectionEnabled = true });
        // Inserting at index 0 keeps the newest output at the top.
        NotificationContainer.Children.Insert(0, new Border { Child = panel, Padding = new Thickness(8) });
    }

    private Task ShowBatteryUrgentApplyFailedDialogAsync(string output) =>
        ShowSimpleDialogAsync("Urgent battery level not applied", output);

    /// <summary>
    /// A warning with Continue (primary) and Cancel; only Continue returns Primary.
    /// </summary>
    private async Task<ContentDialogResult> ShowNonDismissWarningDialogAsync(string title, string message)
    {
        ContentDialog dialog = new()
        {
            XamlRoot = RootGrid.XamlRoot,
            Title = title,
            Content = new TextBlock { Text = message, TextWrapping = TextWrapping.Wrap },
            PrimaryButtonText = "Continue",
            CloseButtonText = "Cancel",
            DefaultButton = ContentDialogButton.Close
        };
        // Continue yields Primary; Cancel and Escape both yield None.
        return await dialog.ShowAsync();
    }

    /// <summary>
    /// Upper-case stop code name, or "0x" and eight hex digits for a hex code; 0x9C gives its name
    /// MACHINE_CHECK_EXCEPTION.
    /// </summary>
    private static string NormalizeStopCode(string stopCode)
    {
        // Trimming and upper-casing let " 0x1a " become "0X1A", which parses to 0x1A and is
        // returned as "0x0000001A".
        string text = stopCode.Trim().ToUpperInvariant();
        // Text without the prefix, or whose rest is not hex (for example a bare "0X"), is returned
        // upper-cased and unchanged.
        if (!text.StartsWith("0X", StringComparison.Ordinal)
            || !uint.TryParse(text[2..], System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out uint code))
        {
            return text;
        }

        return code == 0x9C ? "MACHINE_CHECK_EXCEPTION" : $"0x{code:X8}";
    }
}
