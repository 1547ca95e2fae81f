/*
 * Builds a services.msc-style properties dialog in code, fills it from a ServicePropertiesModel,
 * and hands edits and control requests to delegates supplied by the caller rather than touching
 * the service itself. On OK or Apply, ApplyAsync reads the controls,
 * ServicePropertiesChanges.Compare diffs them against the current model, and the resulting changes
 * go to the apply delegate. The model serves as a baseline that is replaced after each successful
 * apply and after each state read back from a control. A busy flag, set around every awaited call,
 * keeps OK, Apply and the control buttons disabled, so one operation runs at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Services;

namespace SysDiagWinUI3Preview;

/// <summary>
/// What the properties dialog shows of a service when it opens. StartupType is in the
/// services.msc form ("Automatic (Delayed Start)").
/// </summary>
public sealed record ServicePropertiesModel(
    string Name,
    string DisplayName,
    string Description,
    string PathName,
    string StartupType,
    string StartName,
    bool DesktopInteract,
    string State,
    string ProcessIdText,
    string ServiceType,
    bool AcceptPause,
    bool AcceptStop,
    ServiceDependencies Dependencies,
    ServiceRecoverySettings Recovery);

/// <summary>
/// The outcome of an apply or a control from the dialog; a control also reports the state and
/// accepted controls read back afterwards (State null when unknown).
/// </summary>
public sealed record ServiceDialogActionResult(
    bool Success,
    string Message,
    string? State = null,
    bool AcceptStop = false,
    bool AcceptPause = false);

/// <summary>
/// The edits made in the service properties dialog; each *Changed flag says whether its
/// values are applied.
/// </summary>
public sealed record ServicePropertiesChanges(
    bool DisplayNameChanged,
    string DisplayName,
    bool DescriptionChanged,
    string Description,
    bool LogonChanged,
    bool UseLocalSystem,
    bool AccountChanged,
    string AccountName,
    string Password,
    bool DesktopInteract,
    bool StartupTypeChanged,
    string StartupType,
    bool RecoveryChanged,
    ServiceRecoverySettings Recovery)
{
    /// <summary>
    /// Compares the dialog's values with the model. Log On counts as changed when the choice
    /// between Local System and an account changes, the account name changes (ignoring case),
    /// a password is typed for an account, or the desktop option of Local System changes; the
    /// desktop option is kept only for Local System.
    /// </summary>
    internal static ServicePropertiesChanges Compare(
        ServicePropertiesModel model,
        string displayName,
        string description,
        string startupType,
        bool useLocalSystem,
        string accountName,
        string password,
        bool desktopInteract,
        ServiceRecoverySettings recovery)
    {
        // The model's StartName decides whether the service currently runs as Local System; any of
        // the three spellings accepted by IsLocalSystem counts.
        bool wasLocalSystem = IsLocalSystem(model.StartName);
        // An account change is only possible when an account is chosen. For example, model
        // "LocalSystem" with ".\svc" typed gives true, while choosing Local System gives false
        // whatever the text box holds.
        bool accountChanged = !useLocalSystem && !string.Equals(accountName.Trim(), model.StartName, StringComparison.OrdinalIgnoreCase);
        // A typed password alone marks Log On as changed even for the same account, so the
        // password gets sent. Toggling the desktop option only counts under Local System.
        bool logonChanged = useLocalSystem != wasLocalSystem
            || accountChanged
            || (!useLocalSystem && password.Length > 0)
            || (useLocalSystem && desktopInteract != model.DesktopInteract);
        // Each value travels with its flag. The account name is trimmed, and the desktop option is
        // forced to false whenever an account is chosen.
        return new ServicePropertiesChanges(
            displayName != model.DisplayName, displayName,
            description != model.Description, description,
            logonChanged, useLocalSystem, accountChanged, accountName.Trim(), password, useLocalSystem && desktopInteract,
            startupType != model.StartupType, startupType,
            recovery != model.Recovery, recovery);
    }

    /// <summary>
    /// Whether a Win32_Service StartName is the Local System account.
    /// </summary>
    internal static bool IsLocalSystem(string startName) =>
        startName.Equals("LocalSystem", StringComparison.OrdinalIgnoreCase)
        || startName.Equals(@".\LocalSystem", StringComparison.OrdinalIgnoreCase)
        || startName.Equals(@"NT AUTHORITY\SYSTEM", StringComparison.OrdinalIgnoreCase);
}

/// <summary>
/// A control asked for from the dialog: "Start", "Stop", "Pause" or "Resume".
/// </summary>
public sealed record ServiceRuntimeRequest(string Operation);

/// <summary>
/// The services.msc properties window, built in code: General (names, description, startup
/// type, status and controls), Log On, Recovery and Dependencies tabs. OK applies and closes
/// when the apply succeeds, Apply applies and stays open, Cancel closes. Accounts are loaded
/// the first time the Log On tab is shown.
/// </summary>
public sealed class ServicePropertiesDialog : ContentDialog
{
    /// <summary>
    /// These three delegates are the dialog's only path to the service. Their results come back as
    /// messages and, for controls, the state read back afterwards.
    /// </summary>
    private readonly Func<ServicePropertiesChanges, Task<ServiceDialogActionResult>> applyChanges;
    private readonly Func<ServiceRuntimeRequest, Task<ServiceDialogActionResult>> executeRuntime;
    private readonly Func<Task<IReadOnlyList<ServiceAccount>>> loadAccounts;
    private readonly TextBox displayNameBox;
    private readonly TextBox descriptionBox;
    private readonly ComboBox startupTypeBox;
    private readonly TextBlock statusText = new();
    private readonly TextBlock resultText = new() { TextWrapping = TextWrapping.Wrap };
    /// <summary>
    /// Keyed by operation name and filled by GeneralTab, which runs during construction before the
    /// first UpdateRuntimeControls call.
    /// </summary>
    private readonly Dictionary<string, Button> runtimeButtons = [];
    private readonly RadioButton localSystemOption = new() { Content = "Local System account", GroupName = "ServiceLogon" };
    private readonly RadioButton accountOption = new() { Content = "This account:", GroupName = "ServiceLogon" };
    private readonly CheckBox desktopInteractBox = new() { Content = "Allow service to interact with desktop", Margin = new Thickness(28, 0, 0, 0) };
    private readonly ComboBox accountBox = new() { IsEditable = true, MinWidth = 320 };
    private readonly PasswordBox passwordBox = new() { Header = "Password" };
    private readonly PasswordBox confirmPasswordBox = new() { Header = "Confirm password" };
    /// <summary>
    /// Held in the order first, second, subsequent failure, and ApplyAsync reads them by those
    /// indexes.
    /// </summary>
    private readonly ComboBox[] failureBoxes;
    private readonly NumberBox resetDaysBox = new() { Header = "Reset fail count after (days)", Minimum = 0, SpinButtonPlacementMode = NumberBoxSpinButtonPlacementMode.Compact };
    private readonly NumberBox restartMinutesBox = new() { Header = "Restart service after (minutes)", Minimum = 0, SpinButtonPlacementMode = NumberBoxSpinButtonPlacementMode.Compact };
    private readonly CheckBox nonCrashBox = new() { Content = "Enable actions for stops with errors" };
    private readonly TextBox programPathBox = new() { Header = "Program" };
    private readonly TextBox programArgumentsBox = new() { Header = "Command line parameters" };
    /// <summary>
    /// The baseline that Compare diffs against; it is replaced after a successful apply and on
    /// every runtime state update.
    /// </summary>
    private ServicePropertiesModel model;
    /// <summary>
    /// Set before the first await, so switching back to Log On never starts a second load, and a
    /// failed load is not retried.
    /// </summary>
    private bool accountsRequested;
    private bool busy;

    /// <summary>
    /// True once an apply or a control has run, so the caller knows to reload its list.
    /// </summary>
    public bool Changed { get; private set; }

    public ServicePropertiesDialog(
        ServicePropertiesModel model,
        Func<ServicePropertiesChanges, Task<ServiceDialogActionResult>> applyChanges,
        Func<ServiceRuntimeRequest, Task<ServiceDialogActionResult>> executeRuntime,
        Func<Task<IReadOnlyList<ServiceAccount>>> loadAccounts)
    {
        this.model = model;
        this.applyChanges = applyChanges;
        this.executeRuntime = executeRuntime;
        this.loadAccounts = loadAccounts;

        Title = $"{model.DisplayName} properties";
        PrimaryButtonText = "OK";
        SecondaryButtonText = "Apply";
        CloseButtonText = "Cancel";
        Resources["ContentDialogMaxWidth"] = 760.0;

        displayNameBox = new TextBox { Header = "Display name", Text = model.DisplayName };
        descriptionBox = new TextBox { Header = "Description", Text = model.Description, AcceptsReturn = true, TextWrapping = TextWrapping.Wrap, Height = 90 };
        startupTypeBox = new ComboBox { Header = "Startup type", MinWidth = 260 };
        // A startup type outside the standard choices is appended, so IndexOf finds it and the box
        // shows the service's real value instead of no selection.
        var choices = ServiceStartModes.Choices.Contains(model.StartupType)
            ? ServiceStartModes.Choices.ToList()
            : ServiceStartModes.Choices.Append(model.StartupType).ToList();
        foreach (var choice in choices)
            startupTypeBox.Items.Add(choice);
        startupTypeBox.SelectedIndex = choices.IndexOf(model.StartupType);

        bool localSystem = ServicePropertiesChanges.IsLocalSystem(model.StartName);
        localSystemOption.IsChecked = localSystem;
        accountOption.IsChecked = !localSystem;
        desktopInteractBox.IsChecked = model.DesktopInteract;
        // With Local System the account box starts empty; otherwise it shows the StartName as
        // stored.
        accountBox.Text = localSystem ? string.Empty : model.StartName;
        // Only Checked is handled: the shared GroupName unchecks the other option, so one handler
        // fires per switch in either direction.
        localSystemOption.Checked += (_, _) => UpdateLogonControls();
        accountOption.Checked += (_, _) => UpdateLogonControls();

        failureBoxes = [FailureBox("First failure", model.Recovery.FirstFailureAction),
            FailureBox("Second failure", model.Recovery.SecondFailureAction),
            FailureBox("Subsequent failures", model.Recovery.SubsequentFailureAction)];
        resetDaysBox.Value = model.Recovery.ResetFailCountDays;
        restartMinutesBox.Value = model.Recovery.RestartServiceMinutes;
        nonCrashBox.IsChecked = model.Recovery.ActionsOnNonCrashFailures;
        programPathBox.Text = model.Recovery.ProgramPath;
        programArgumentsBox.Text = model.Recovery.ProgramArguments;

        var tabs = new Pivot();
        tabs.Items.Add(Tab("General", GeneralTab()));
        tabs.Items.Add(Tab("Log On", Panel(localSystemOption, desktopInteractBox, accountOption, accountBox, passwordBox, confirmPasswordBox)));
        tabs.Items.Add(Tab("Recovery", Panel([.. failureBoxes, resetDaysBox, restartMinutesBox, nonCrashBox,
            Label("Run program (used by \"Run a Program\")"), programPathBox, programArgumentsBox])));
        tabs.Items.Add(Tab("Dependencies", Panel(
            Label("This service depends on the following system components:"), Label(ListText(model.Dependencies.DependsOn)),
            Label("The following system components depend on this service:"), Label(ListText(model.Dependencies.Dependents)))));
        // Index 1 is the Log On tab because of the order of the Items.Add calls above; reordering
        // the tabs must update this index.
        tabs.SelectionChanged += async (_, _) =>
        {
            if (tabs.SelectedIndex == 1)
                await LoadAccountsOnceAsync();
        };
        Content = Panel(tabs, resultText);

        // These set the initial enabled states, since the handlers only run on later changes.
        UpdateLogonControls();
        UpdateRuntimeControls(model.State, model.AcceptStop, model.AcceptPause);

        // The deferral holds the dialog open while the apply is awaited. Setting Cancel on failure
        // keeps it open so the error message stays visible.
        PrimaryButtonClick += async (_, args) =>
        {
            var deferral = args.GetDeferral();
            try
            {
                args.Cancel = !await ApplyAsync();
            }
            finally
            {
                deferral.Complete();
            }
        };
        SecondaryButtonClick += async (_, args) =>
        {
            // Cancel is set first so Apply never closes the dialog, whatever the outcome.
            args.Cancel = true;
            var deferral = args.GetDeferral();
            try
            {
                await ApplyAsync();
            }
            finally
            {
                deferral.Complete();
            }
        };
    }

    private UIElement GeneralTab()
    {
        var controls = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 8 };
        foreach (var operation in new[] { "Start", "Stop", "Pause", "Resume" })
        {
            var button = new Button { Content = operation };
            // Each button's handler captures its own operation name, since foreach gives a fresh
            // variable per iteration.
            button.Click += async (_, _) => await RunAsync(operation);
            runtimeButtons[operation] = button;
            controls.Children.Add(button);
        }
        return Panel(
            Label($"Service name: {model.Name}"),
            displayNameBox,
            descriptionBox,
            Label($"Path to executable: {model.PathName}"),
            startupTypeBox,
            Label($"Service type: {model.ServiceType}    Process ID: {(model.ProcessIdText.Length == 0 ? "none" : model.ProcessIdText)}"),
            statusText,
            controls);
    }

    /// <summary>
    /// Checks the Log On entries, then hands the changes to the caller. On success the values
    /// become the new baseline, so a second Apply sends only later edits.
    /// </summary>
    private async Task<bool> ApplyAsync()
    {
        // Returning false while busy makes a second OK click keep the dialog open rather than
        // close it mid-operation.
        if (busy)
            return false;
        bool useLocalSystem = localSystemOption.IsChecked == true;
        if (!useLocalSystem && string.IsNullOrWhiteSpace(accountBox.Text))
        {
            ShowResult(false, "Enter the account the service should log on as.");
            return false;
        }
        // This check runs for Local System too; the password boxes are only disabled then and may
        // still hold text.
        if (passwordBox.Password != confirmPasswordBox.Password)
        {
            ShowResult(false, "The password and its confirmation do not match.");
            return false;
        }
        // A cleared NumberBox reports NaN, which becomes 0; other values are truncated, so 2.7
        // days becomes 2.
        var recovery = new ServiceRecoverySettings(
            model.Name,
            (string)failureBoxes[0].SelectedItem,
            (string)failureBoxes[1].SelectedItem,
            (string)failureBoxes[2].SelectedItem,
            double.IsNaN(resetDaysBox.Value) ? 0 : (int)resetDaysBox.Value,
            double.IsNaN(restartMinutesBox.Value) ? 0 : (int)restartMinutesBox.Value,
            programPathBox.Text.Trim(),
            programArgumentsBox.Text.Trim(),
            nonCrashBox.IsChecked == true);
        // When the startup box has no selection, the model's type is passed, so Compare reports no
        // startup change.
        var changes = ServicePropertiesChanges.Compare(model, displayNameBox.Text, descriptionBox.Text,
            startupTypeBox.SelectedItem as string ?? model.StartupType, useLocalSystem, accountBox.Text ?? string.Empty,
            passwordBox.Password, desktopInteractBox.IsChecked == true, recovery);

        // Disables OK, Apply and the control buttons for the duration of the await.
        SetBusy(true);
        var result = await applyChanges(changes);
        SetBusy(false);
        ShowResult(result.Success, result.Message);
        if (result.Success)
        {
            Changed = true;
            // Local System is stored as "LocalSystem" so IsLocalSystem recognises it on the next
            // Compare. Clearing the password boxes stops a later Apply from counting the same
            // password as a new Log On change.
            model = model with
            {
                DisplayName = changes.DisplayName,
                Description = changes.Description,
                StartupType = changes.StartupType,
                StartName = changes.UseLocalSystem ? "LocalSystem" : changes.AccountName,
                DesktopInteract = changes.DesktopInteract,
                Recovery = recovery
            };
            passwordBox.Password = string.Empty;
            confirmPasswordBox.Password = string.Empty;
        }
        return result.Success;
    }

    /// <summary>
    /// Changed is set even when the control fails, so the caller reloads in every case. A null
    /// State leaves the buttons as SetBusy(false) re-evaluated them from the previous state.
    /// </summary>
    private async Task RunAsync(string operation)
    {
        if (busy)
            return;
        SetBusy(true);
        ShowResult(true, $"{operation}...");
        var result = await executeRuntime(new ServiceRuntimeRequest(operation));
        SetBusy(false);
        Changed = true;
        if (result.State is not null)
            UpdateRuntimeControls(result.State, result.AcceptStop, result.AcceptPause);
        ShowResult(result.Success, result.Message);
    }

    private async Task LoadAccountsOnceAsync()
    {
        if (accountsRequested)
            return;
        accountsRequested = true;
        try
        {
            // The text is saved before the items are added and written back afterwards, so the
            // typed or original account stays shown.
            string typed = accountBox.Text ?? string.Empty;
            foreach (var account in await loadAccounts())
                accountBox.Items.Add(account.Caption);
            accountBox.Text = typed;
        }
        catch (Exception ex)
        {
            ShowResult(false, $"Accounts could not be listed: {ex.Message}");
        }
    }

    /// <summary>
    /// The model is updated first so that SetBusy, which re-evaluates from the model, uses the
    /// latest state and accepted controls.
    /// </summary>
    private void UpdateRuntimeControls(string state, bool acceptStop, bool acceptPause)
    {
        model = model with { State = state, AcceptStop = acceptStop, AcceptPause = acceptPause };
        statusText.Text = $"Service status: {state}";
        foreach (var (operation, button) in runtimeButtons)
            button.IsEnabled = !busy && ServiceRuntimeController.IsAvailable(operation, state, acceptStop, acceptPause);
    }

    private void UpdateLogonControls()
    {
        bool useAccount = accountOption.IsChecked == true;
        // The desktop option applies only to Local System, and the account and password fields
        // only to an account.
        desktopInteractBox.IsEnabled = !useAccount;
        accountBox.IsEnabled = useAccount;
        passwordBox.IsEnabled = useAccount;
        confirmPasswordBox.IsEnabled = useAccount;
    }

    private void SetBusy(bool value)
    {
        busy = value;
        IsPrimaryButtonEnabled = !value;
        IsSecondaryButtonEnabled = !value;
        // Re-evaluates the control buttons so they follow the busy flag in both directions.
        UpdateRuntimeControls(model.State, model.AcceptStop, model.AcceptPause);
    }

    private void ShowResult(bool success, string message)
    {
        resultText.Text = message;
        resultText.Foreground = new Microsoft.UI.Xaml.Media.SolidColorBrush(success ? AppColors.SuccessText : AppColors.ErrorText);
    }

    private static ComboBox FailureBox(string header, string action)
    {
        var box = new ComboBox { Header = header, MinWidth = 260 };
        foreach (var name in ServiceRecoveryConfiguration.ActionNames)
            box.Items.Add(name);
        // An action name not in the list falls back to the first entry, since IndexOf returns -1
        // and Math.Max lifts it to 0.
        box.SelectedIndex = Math.Max(0, ServiceRecoveryConfiguration.ActionNames.ToList().IndexOf(action));
        return box;
    }

    /// <summary>
    /// An empty list shows a placeholder instead of a blank label.
    /// </summary>
    private static string ListText(IReadOnlyList<string> items) =>
        items.Count == 0 ? "<No Dependencies>" : string.Join("\n", items);

    private static TextBlock Label(string text) =>
        new() { Text = text, TextWrapping = TextWrapping.Wrap, IsTextSelectionEnabled = true };

    /// <summary>
    /// Each tab scrolls inside a fixed maximum height, so the tall Recovery tab does not stretch
    /// the dialog.
    /// </summary>
    private static PivotItem Tab(string header, UIElement content) =>
        new() { Header = header, Content = new ScrollViewer { Content = content, MaxHeight = 460 } };

    private static StackPanel Panel(params UIElement[] children)
    {
        // The right padding leaves room for the ScrollViewer's scroll bar beside the stacked
        // controls.
        var panel = new StackPanel { Spacing = 10, Padding = new Thickness(0, 8, 12, 8) };
        foreach (var child in children)
            panel.Children.Add(child);
        return panel;
    }
}
