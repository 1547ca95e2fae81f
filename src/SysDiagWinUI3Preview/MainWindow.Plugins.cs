/*
 * Discovers collector plugins from a folder, lists them with their readiness and risk, and runs a
 * selected one after a confirmation. LoadPluginsAsync reads the manifests off the UI thread and
 * hands them to ApplyPlugins, which fills the summary texts and the list of PluginRow items. The
 * selection handler turns Run on only for a runnable plugin while nothing is running. The flags
 * isLoadingPlugins and isRunningPlugin block re-entry. Both the load and the run turn the refresh
 * button off, and their finally blocks turn it back on.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using SystemServices.Plugins;

namespace SysDiagWinUI3Preview;

public sealed partial class MainWindow : Window
{
    /// <summary>
    /// Set before the first await, so a second refresh click during discovery returns at once
    /// instead of starting a parallel scan.
    /// </summary>
    private bool isLoadingPlugins;
    /// <summary>
    /// Becomes true only after a discovery that did not throw.
    /// </summary>
    private bool hasLoadedPlugins;
    /// <summary>
    /// Checked by the selection handler as well as the run handler, so picking another row during a
    /// run cannot turn Run back on.
    /// </summary>
    private bool isRunningPlugin;

    private async void RefreshPluginsButton_Click(object sender, RoutedEventArgs e)
    {
        await LoadPluginsAsync();
    }

    /// <summary>
    /// Reads the plugin manifests of the plugin folder; the flag, the button, the spinner and the
    /// loading overlay are restored in the finally block.
    /// </summary>
    private async Task LoadPluginsAsync()
    {
        if (isLoadingPlugins)
            return;

        isLoadingPlugins = true;
        RefreshPluginsButton.IsEnabled = false;
        // Run stays off after loading, because ApplyPlugins clears it and the finally block does
        // not restore it; only a new selection turns it on.
        RunPluginButton.IsEnabled = false;
        PluginProgress.IsActive = true;
        PluginProgress.Visibility = Visibility.Visible;
        PluginStatusText.Text = "Reading plugin manifests...";
        SetPageLoading(PluginsPage, "Plugins", true, "Discovering plugins...", "Reading and validating the collector manifests of the plugin folder.", AssistantPoseThinking);

        try
        {
            string folder = CustomCollectorPlugin.DefaultFolder;
            // Discover runs on the thread pool so reading manifests does not block the window; the
            // continuation returns to the UI thread before ApplyPlugins touches controls.
            var plugins = await Task.Run(() => CustomCollectorPlugin.Discover(folder));
            ApplyPlugins(folder, plugins);
            hasLoadedPlugins = true;
            LastUpdatedText.Text = $"Plugins updated {DateTime.Now:HH:mm:ss}";
        }
        catch (Exception ex)
        {
            PluginStatusText.Text = $"Plugin discovery failed: {ex.Message}";
            // The dialog is awaited inside the catch, so the spinner and refresh button are
            // restored only after it is closed.
            await ShowSimpleDialogAsync("Plugin discovery failed", ex.Message);
        }
        finally
        {
            PluginProgress.IsActive = false;
            PluginProgress.Visibility = Visibility.Collapsed;
            SetPageLoading(PluginsPage, "Plugins", false, "", "", AssistantPoseThinking);
            RefreshPluginsButton.IsEnabled = true;
            isLoadingPlugins = false;
        }
    }

    private void ApplyPlugins(string folder, IReadOnlyList<CustomCollectorPlugin> plugins)
    {
        // A manifest counts as refused when its Problem is set. For example, 5 manifests with one
        // malformed give "5 manifest(s)" and a single warning line naming that file.
        List<CustomCollectorPlugin> refused = plugins.Where(plugin => plugin.Problem is not null).ToList();
        PluginSummaryGrid.Visibility = Visibility.Visible;
        PluginSearchPathText.Text = $"Plugin folder: {folder}";
        PluginCountText.Text = $"{plugins.Count} manifest(s)";
        // The ready count uses CanRun, so it can be lower than the manifest count because of
        // refused or disabled entries.
        PluginEnabledText.Text = $"{plugins.Count(plugin => plugin.CanRun)} ready to run";
        PluginWarningText.Text = refused.Count == 0
            ? "No manifest was refused."
            : string.Join(Environment.NewLine, refused.Select(plugin => $"{Path.GetFileName(plugin.ManifestPath)}: {plugin.Problem}"));
        PluginWarningText.Foreground = refused.Count == 0 ? MutedBrush : WarningBrush;
        // The status prefers a refusal over the Enabled flag. The brush is healthy for read-only,
        // warning for risky and critical for any other risk value.
        PluginList.ItemsSource = plugins.Select(plugin => new PluginRow(
            plugin.Name,
            plugin.Description,
            plugin.Category,
            plugin.Risk,
            plugin.Problem is not null ? "Refused: " + plugin.Problem : plugin.Enabled ? "Ready" : "Disabled in its manifest",
            $"{plugin.TimeoutSeconds} s",
            plugin.ManifestPath,
            plugin.Command,
            plugin.Arguments,
            plugin.Risk == CustomCollectorPlugin.RiskReadOnly ? HealthyBrush : plugin.Risk == CustomCollectorPlugin.RiskRisky ? WarningBrush : CriticalBrush,
            plugin)).ToList();
        PluginStatusText.Text = plugins.Count == 0
            ? $"No plugin manifests (*.json) in {folder}."
            : "Select a plugin to see what it runs.";
        // The list was just replaced, so any earlier selection and its output are gone; Run waits
        // for a new selection.
        PluginOutputText.Text = "";
        RunPluginButton.IsEnabled = false;
    }

    private void PluginList_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        PluginRow? row = PluginList.SelectedItem as PluginRow;
        // Comparing the nullable result with true also covers an empty selection, where row is
        // null.
        RunPluginButton.IsEnabled = row?.Plugin.CanRun == true && !isRunningPlugin;
        if (row is not null)
        {
            PluginStatusText.Text = $"{row.Name} runs: {row.Command} {row.Arguments}\nRisk: {row.Risk} | Timeout: {row.Timeout} | {row.Status}";
        }
    }

    /// <summary>
    /// Runs the selected plugin after a confirmation that names its command and risk (a red
    /// button for a risky one) and shows its output; a command that cannot start is reported in
    /// the status text.
    /// </summary>
    private async void RunPluginButton_Click(object sender, RoutedEventArgs e)
    {
        // One pattern checks that a row is selected, that it is a PluginRow and that it can run; a
        // running plugin also ends the click.
        if (PluginList.SelectedItem is not PluginRow { Plugin.CanRun: true } row || isRunningPlugin)
            return;

        // Anything other than read-only counts as risky, so an unknown risk value also gets the
        // red button and the extra warning.
        bool risky = row.Plugin.Risk != CustomCollectorPlugin.RiskReadOnly;
        ConfirmDialogResult confirm = await ShowConfirmDialogAsync(
            $"Run {row.Name}?",
            $"This runs:\n{row.Command} {row.Arguments}\n\nRisk: {row.Risk}. It is stopped after {row.Timeout}." +
                (risky ? " This plugin may change the system: run it only if you trust its manifest." : ""),
            "Run",
            isPrimaryButtonRed: risky);
        if (!confirm.Confirmed)
            return;

        isRunningPlugin = true;
        RunPluginButton.IsEnabled = false;
        RefreshPluginsButton.IsEnabled = false;
        PluginProgress.IsActive = true;
        PluginProgress.Visibility = Visibility.Visible;
        PluginStatusText.Text = $"Running {row.Name} (timeout {row.Timeout})...";
        try
        {
            // Run is passed as a method group and executes on the thread pool; a failure to start
            // surfaces as the exception caught below.
            PluginRunResult result = await Task.Run(row.Plugin.Run);
            PluginStatusText.Text = $"{row.Name}: {result.Summary}";
            PluginOutputText.Text = result.Text;
        }
        catch (Exception ex)
        {
            PluginStatusText.Text = $"{row.Name} could not run: {ex.Message}";
            PluginOutputText.Text = "";
        }
        finally
        {
            PluginProgress.IsActive = false;
            PluginProgress.Visibility = Visibility.Collapsed;
            RefreshPluginsButton.IsEnabled = true;
            isRunningPlugin = false;
            // Recomputed from the current selection, which may have changed during the run.
            RunPluginButton.IsEnabled = (PluginList.SelectedItem as PluginRow)?.Plugin.CanRun == true;
        }
    }
}
