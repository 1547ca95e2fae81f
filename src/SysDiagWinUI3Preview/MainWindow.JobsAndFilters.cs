/*
 * Groups small helpers that the window fills through public fields and then invokes. Filters use a
 * Matches method to decide whether a list row stays visible. Job objects use a Run, Apply, Create
 * or RunAsync method to pass their stored settings to a service, update, network, startup or
 * support-bundle component and return its result object. Every filter treats its "All ..." label
 * as a wildcard and an empty search string as no text constraint, and compares search text
 * case-insensitively. Jobs keep nothing beyond their fields, so those fields must be assigned
 * before the call, and the update jobs read the window's update collections through owner when
 * they run. The clipboard handlers copy the picked PnP property, then show "Copied" for 900 ms
 * before restoring the button label.
 */
using System.Threading.Tasks;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Windows.ApplicationModel.DataTransfer;

namespace SysDiagWinUI3Preview
{
    public partial class MainWindow
    {
        private sealed partial class PnpPropertyCopyHandlers { internal async void CopyValue(object sender, RoutedEventArgs args) {     Hardware.PnpDeviceDetailProperty selected = propertyPicker.SelectedItem as Hardware.PnpDeviceDetailProperty;     if (selected == null) return;     DataPackage package = new DataPackage();     package.SetText(selected.Value);     Clipboard.SetContent(package);     Clipboard.Flush();     copyButton.Content = "Copied";     await Task.Delay(900);     copyButton.Content = "Copy value"; } internal async void CopyProperty(object sender, RoutedEventArgs args) {     Hardware.PnpDeviceDetailProperty selected = propertyPicker.SelectedItem as Hardware.PnpDeviceDetailProperty;     if (selected == null) return;     System.Text.StringBuilder builder = new System.Text.StringBuilder();     builder.AppendLine(selected.Name);     builder.AppendLine("Key: " + selected.Key);     if (!string.IsNullOrWhiteSpace(selected.Type)) builder.AppendLine("Type: " + selected.Type);     builder.AppendLine("Source: " + selected.Source);     builder.AppendLine();     builder.AppendLine(selected.Value);     DataPackage package = new DataPackage();     package.SetText(builder.ToString().Trim());     Clipboard.SetContent(package);     Clipboard.Flush();     copyPropertyButton.Content = "Copied";     await Task.Delay(900);     copyPropertyButton.Content = "Copy property"; } }
        /// <summary>
        /// Passes the stored row's Entry and the desired enabled flag straight to the startup
        /// controller and returns its result unchanged. row must be assigned first, since Apply
        /// dereferences it.
        /// </summary>
        private sealed class StartupEntryToggle { public bool enabled; public StartupEntryRow row; public StartupEntryToggle() { } internal SystemServices.Startup.StartupEntryControlResult Apply() { return SystemServices.Startup.StartupEntryController.SetEnabled(row.Entry, enabled); } }
        /// <summary>
        /// A row passes only if all four conditions hold. When earliest is set, rows with no
        /// TimeGenerated are excluded, and a row stamped exactly at earliest is kept because the
        /// test is &gt;=. Severity and category use exact, case-sensitive equality unless they hold
        /// the "All severities" or "All categories" label. search is read through Length, so it is
        /// expected to be non-null. An empty string skips text matching; otherwise one hit in
        /// product, source, message, category or event-ID text is enough, e.g. search "app" matches
        /// ProductName "MyApp".
        /// </summary>
        internal sealed class ReliabilityFilter { public string severity; public string category; public System.Nullable<System.DateTime> earliest; public string search; public ReliabilityFilter() { } internal bool Matches(ReliabilityRecordRow row) { return (severity == "All severities" || row.Severity == severity) && (category == "All categories" || row.Category == category) && (!earliest.HasValue || (row.TimeGenerated.HasValue && row.TimeGenerated.Value >= earliest.Value)) && (search.Length == 0 || row.ProductName.Contains(search, System.StringComparison.OrdinalIgnoreCase) || row.SourceName.Contains(search, System.StringComparison.OrdinalIgnoreCase) || row.Message.Contains(search, System.StringComparison.OrdinalIgnoreCase) || row.Category.Contains(search, System.StringComparison.OrdinalIgnoreCase) || row.EventIdText.Contains(search, System.StringComparison.OrdinalIgnoreCase)); } }
        /// <summary>
        /// Category is checked against the row's Area, and the same Area is also searched as text.
        /// Risk must match exactly unless it is "All risks". With search "cache", a row whose
        /// Details mention "Clear cache" passes even if its Name does not. search must be a
        /// non-null string, and an empty one means no text filter.
        /// </summary>
        internal sealed class RepairActionFilter { public string category; public string risk; public string search; public System.Func<RepairActionRow, bool> matchDelegate; public RepairActionFilter() { } internal bool Matches(RepairActionRow row) { return (category == "All categories" || row.Area == category) && (risk == "All risks" || row.Risk == risk) && (search.Length == 0 || row.Name.Contains(search, System.StringComparison.OrdinalIgnoreCase) || row.Area.Contains(search, System.StringComparison.OrdinalIgnoreCase) || row.Description.Contains(search, System.StringComparison.OrdinalIgnoreCase) || row.Details.Contains(search, System.StringComparison.OrdinalIgnoreCase)); } }
        /// <summary>
        /// Applies the same enabled state to each profile in list order, awaiting each call before
        /// starting the next, so results line up one-to-one with profiles. An empty list yields an
        /// empty result list. One NetworkFirewallActions instance is shared across the loop.
        /// </summary>
        private sealed class FirewallProfileToggle { public System.Collections.Generic.List<NetworkDiagnostics.NetworkFirewallProfile> profiles; public bool enabled; public FirewallProfileToggle() { } internal async Task<System.Collections.Generic.List<NetworkDiagnostics.NetworkFirewallActionResult>> ApplyAsync() { NetworkDiagnostics.NetworkFirewallActions actions = new NetworkDiagnostics.NetworkFirewallActions(); System.Collections.Generic.List<NetworkDiagnostics.NetworkFirewallActionResult> actionResults = new System.Collections.Generic.List<NetworkDiagnostics.NetworkFirewallActionResult>(); foreach (NetworkDiagnostics.NetworkFirewallProfile profile in profiles) actionResults.Add(await actions.SetProfileEnabled(profile, enabled)); return actionResults; } }
        /// <summary>
        /// Maps the operation name to one repair call on a fresh NetworkRepairActions instance.
        /// Matching is exact and case-sensitive: "flushdns" is not recognized and, like any name
        /// outside the six cases, throws InvalidOperationException naming the operation.
        /// </summary>
        private sealed class NetworkRepairOperation { public string operation; public NetworkRepairOperation() { } internal async Task<NetworkDiagnostics.NetworkRepairResult> RunAsync() { NetworkDiagnostics.NetworkRepairActions actions = new NetworkDiagnostics.NetworkRepairActions(); switch (operation) { case "FlushDns": return await actions.FlushDns(); case "RegisterDns": return await actions.RegisterDns(); case "ReleaseRenewDhcp": return await actions.ReleaseRenewDhcp(); case "ResetWinHttpProxy": return await actions.ResetWinHttpProxy(); case "ResetWinsock": return await actions.ResetWinsock(); case "ResetTcpIp": return await actions.ResetTcpIp(); default: throw new System.InvalidOperationException("Unknown network repair action: " + operation); } } }
        /// <summary>
        /// Same shape as the repair-action filter, but keyed on the row's Category field for both
        /// the category test and the text search. An empty search keeps every row that passes the
        /// category and risk tests.
        /// </summary>
        internal sealed class SecurityActionFilter { public string category; public string risk; public string search; public System.Func<SecurityActionRow, bool> matchDelegate; public SecurityActionFilter() { } internal bool Matches(SecurityActionRow row) { return (category == "All categories" || row.Category == category) && (risk == "All risks" || row.Risk == risk) && (search.Length == 0 || row.Name.Contains(search, System.StringComparison.OrdinalIgnoreCase) || row.Category.Contains(search, System.StringComparison.OrdinalIgnoreCase) || row.Description.Contains(search, System.StringComparison.OrdinalIgnoreCase) || row.Details.Contains(search, System.StringComparison.OrdinalIgnoreCase)); } }
        /// <summary>
        /// Builds a collector package at path and hands the package builder the application's base
        /// directory as its second argument. The result object is returned as produced.
        /// </summary>
        private sealed class RemoteCollectorPackageJob { public string path; public RemoteCollectorPackageJob() { } internal SystemServices.Remote.RemoteCollectorPackageResult Create() { return new SystemServices.Remote.RemoteDiagnosticsPackage().CreateCollectorPackage(path, System.AppContext.BaseDirectory); } }
        /// <summary>
        /// Creates a new exporter per call and forwards path and the privacy options, so both must
        /// be assigned before Create runs.
        /// </summary>
        private sealed class SupportBundleJob { public string path; public SupportBundle.SupportBundlePrivacyOptions options; public SupportBundleJob() { } internal SupportBundle.SupportBundleResult Create() { SupportBundle.SupportBundleExporter exporter = new SupportBundle.SupportBundleExporter(); return exporter.Create(path, options); } }
        /// <summary>
        /// State must match exactly, but the startup filter is a case-insensitive prefix test. A
        /// filter of "Automatic" keeps a row whose StartMode is "Automatic (Delayed Start)" as well
        /// as plain "Automatic". The text search covers display name, service name, description,
        /// dependency text and hint.
        /// </summary>
        internal sealed class ServiceFilter { public string state; public string startMode; public string search; public ServiceFilter() { } internal bool Matches(ServiceRow service) { return (state == "All states" || service.State == state) && (startMode == "All startup types" || service.StartMode.StartsWith(startMode, System.StringComparison.OrdinalIgnoreCase)) && (search.Length == 0 || service.DisplayName.Contains(search, System.StringComparison.OrdinalIgnoreCase) || service.Name.Contains(search, System.StringComparison.OrdinalIgnoreCase) || service.Description.Contains(search, System.StringComparison.OrdinalIgnoreCase) || service.DependencyText.Contains(search, System.StringComparison.OrdinalIgnoreCase) || service.ServiceHint.Contains(search, System.StringComparison.OrdinalIgnoreCase)); } }
        /// <summary>
        /// Both controllers are built for the same target before the switch, although each case
        /// uses only one. startMode is read only by ChangeStartMode; every other operation acts on
        /// service.Name alone. An unrecognized operation string throws InvalidOperationException
        /// instead of returning a result.
        /// </summary>
        private sealed class ServiceOperationJob { public Services.ServiceTarget target; public string operation; public ServiceRow service; public string startMode; public ServiceOperationJob() { } internal Services.ServiceOperationResult Run() { Services.ServiceRuntimeController runtime = new Services.ServiceRuntimeController(target); Services.ServiceStartupConfiguration startup = new Services.ServiceStartupConfiguration(target); switch (operation) { case "Start": return runtime.Start(service.Name); case "Stop": return runtime.Stop(service.Name); case "Restart": return runtime.Restart(service.Name); case "Pause": return runtime.Pause(service.Name); case "Resume": return runtime.Resume(service.Name); case "ChangeStartMode": return startup.ChangeStartMode(service.Name, startMode); default: throw new System.InvalidOperationException("Unknown service operation: " + operation); } } }
        /// <summary>
        /// Carries the service, target and owning window into a properties dialog, so the dialog
        /// can load data and send changes back through the window's own apply and runtime methods.
        /// LoadAccountsAsync runs the loader on the thread pool. When no loader was supplied, it
        /// stores a default loader that reads local accounts from target. Only the delegate is
        /// stored, not its result, so every call queries the accounts again.
        /// </summary>
        private sealed class ServicePropertiesContext { public ServiceRow service; public MainWindow owner; public Services.ServiceTarget target; public System.Func<System.Collections.Generic.IReadOnlyList<Services.ServiceAccount>> accountLoader; public ServicePropertiesContext() { } internal (Services.ServiceDependencies Dependencies, Services.ServiceRecoverySettings Recovery) LoadDependenciesAndRecovery() { Services.ServiceDependencyReader dependencyReader = new Services.ServiceDependencyReader(target); Services.ServiceRecoveryConfiguration recoveryConfiguration = new Services.ServiceRecoveryConfiguration(target); return (dependencyReader.Get(service.Name), recoveryConfiguration.Get(service.Name)); } internal Task<ServiceDialogActionResult> ApplyChanges(ServicePropertiesChanges changes) { return owner.ApplyServicePropertiesAsync(target, service, changes); } internal Task<ServiceDialogActionResult> ExecuteRuntime(ServiceRuntimeRequest request) { return owner.ExecutePropertyRuntimeAsync(target, service, request); } internal async Task<System.Collections.Generic.IReadOnlyList<Services.ServiceAccount>> LoadAccountsAsync() { return await Task.Run(accountLoader ?? (accountLoader = () => { Services.ServiceAccountReader reader = new Services.ServiceAccountReader(target); return reader.GetLocalAccounts(); })); } }
        /// <summary>
        /// Applies changed settings in a fixed order (display name, description, Log On, startup
        /// type, recovery) and stops at the first failure, returning false with a message that
        /// names what already succeeded. A startup-type failure builds its message inline: after
        /// display name and description it reads "display name, description was applied, but the
        /// startup type failed: ...". On full success with those two changes the message is
        /// "display name and description applied successfully."; with no flags set it reports that
        /// no persistent settings changed.
        /// </summary>
        private sealed class ServicePropertiesApplyJob { public ServicePropertiesChanges changes; public Services.ServiceTarget target; public ServiceRow service; public ServicePropertiesApplyJob() { } internal (bool Success, string Message) Apply() { System.Collections.Generic.List<string> appliedChanges = new System.Collections.Generic.List<string>(); if (changes.DisplayNameChanged) { try { Services.ServiceGeneralConfiguration general = new Services.ServiceGeneralConfiguration(target); Services.ServiceOperationResult result = general.ChangeDisplayName(service.Name, changes.DisplayName); if (!result.Success) return (false, CreatePartialServiceFailure(appliedChanges, "display name", result.Message + " (return code " + result.ReturnCode + ")." )); } catch (System.Exception error) { return (false, CreatePartialServiceFailure(appliedChanges, "display name", error.Message)); } appliedChanges.Add("display name"); } if (changes.DescriptionChanged) { try { Services.ServiceGeneralConfiguration general = new Services.ServiceGeneralConfiguration(target); Services.ServiceOperationResult result = general.ChangeDescription(service.Name, changes.Description); if (!result.Success) return (false, CreatePartialServiceFailure(appliedChanges, "description", result.Message + " (return code " + result.ReturnCode + ")." )); } catch (System.Exception error) { return (false, CreatePartialServiceFailure(appliedChanges, "description", error.Message)); } appliedChanges.Add("description"); } if (changes.LogonChanged) { Services.ServiceLogonConfiguration logon = new Services.ServiceLogonConfiguration(target); Services.ServiceOperationResult result = logon.Apply(new Services.ServiceLogonSettings(service.Name, changes.UseLocalSystem, changes.AccountName, changes.Password, changes.DesktopInteract, changes.AccountChanged)); if (!result.Success) return (false, CreatePartialServiceFailure(appliedChanges, "Log On settings", result.Message + " (return code " + result.ReturnCode + ")." )); appliedChanges.Add("Log On settings"); } if (changes.StartupTypeChanged) { Services.ServiceStartupConfiguration startup = new Services.ServiceStartupConfiguration(target); Services.ServiceOperationResult result = startup.ChangeStartMode(service.Name, changes.StartupType); if (!result.Success) { string priorText = appliedChanges.Count == 0 ? string.Empty : string.Join(", ", appliedChanges) + " was applied, but "; return (false, priorText + "the startup type failed: " + result.Message + " (return code " + result.ReturnCode + ")." ); } appliedChanges.Add("startup type"); } if (changes.RecoveryChanged) { try { Services.ServiceRecoveryConfiguration recovery = new Services.ServiceRecoveryConfiguration(target); Services.ServiceOperationResult result = recovery.Apply(changes.Recovery); if (!result.Success) return (false, CreatePartialServiceFailure(appliedChanges, "Recovery settings", result.Message + " (return code " + result.ReturnCode + ")." )); } catch (System.Exception error) { return (false, CreatePartialServiceFailure(appliedChanges, "Recovery settings", error.Message)); } appliedChanges.Add("Recovery settings"); } return (true, appliedChanges.Count == 0 ? "No persistent settings changed." : string.Join(" and ", appliedChanges) + " applied successfully."); } }
        /// <summary>
        /// The Select projection to Identity values is deferred, so it reflects selected as it
        /// stands whenever the downloader enumerates it. The window's pending updates, state and
        /// error collections are read from owner at the moment Run is called.
        /// </summary>
        private sealed class UpdateDownloadJob { public MainWindow owner; public System.Collections.Generic.List<UpdateRow> selected; public UpdateDownloadJob() { } internal WinUpdates.UpdateOperationResult Run() { return new WinUpdates.DownloadUpdates().Download(owner.pendingUpdates, System.Linq.Enumerable.Select(selected, update => update.Identity), owner.updateState, owner.updateErrors); } }
        /// <summary>
        /// Same inputs as the download job, handed to the installer instead.
        /// </summary>
        private sealed class UpdateInstallJob { public MainWindow owner; public System.Collections.Generic.List<UpdateRow> selected; public UpdateInstallJob() { } internal WinUpdates.UpdateOperationResult Run() { return new WinUpdates.InstallUpdates().Install(owner.pendingUpdates, System.Linq.Enumerable.Select(selected, update => update.Identity), owner.updateState, owner.updateErrors); } }
        /// <summary>
        /// Unlike the other update jobs, this one passes no state or error collections. It passes
        /// only the pending updates, the selected identities and true, which marks them hidden.
        /// </summary>
        private sealed class UpdateHideJob { public MainWindow owner; public System.Collections.Generic.List<UpdateRow> selected; public UpdateHideJob() { } internal WinUpdates.UpdateOperationResult Run() { return new WinUpdates.UpdateVisibilityController().SetHidden(owner.pendingUpdates, System.Linq.Enumerable.Select(selected, update => update.Identity), true); } }
        /// <summary>
        /// Mirrors the install job's arguments but calls the uninstaller.
        /// </summary>
        private sealed class UpdateUninstallJob { public MainWindow owner; public System.Collections.Generic.List<UpdateRow> selected; public UpdateUninstallJob() { } internal WinUpdates.UpdateOperationResult Run() { return new WinUpdates.UninstallUpdates().Uninstall(owner.pendingUpdates, System.Linq.Enumerable.Select(selected, update => update.Identity), owner.updateState, owner.updateErrors); } }
        /// <summary>
        /// Wraps one requested settings object and applies it through a newly created configuration
        /// object, so requested must be set before Apply.
        /// </summary>
        private sealed class UpdateExperiencePolicyJob { public WinUpdates.UpdateExperiencePolicySettings requested; public UpdateExperiencePolicyJob() { } internal WinUpdates.UpdateOperationResult Apply() { return new WinUpdates.UpdateExperiencePolicyConfiguration().Apply(requested); } }
        private sealed class UpdateUserPolicyJob { public WinUpdates.UpdateUserPolicySettings requested; public UpdateUserPolicyJob() { } internal WinUpdates.UpdateOperationResult Apply() { return new WinUpdates.UpdateUserPolicyConfiguration().Apply(requested); } }
        /// <summary>
        /// Carries only a bool, which is passed directly to the source manager's
        /// SetMicrosoftUpdateEnabled.
        /// </summary>
        private sealed class MicrosoftUpdateSourceJob { public bool enabled; public MicrosoftUpdateSourceJob() { } internal WinUpdates.UpdateOperationResult Apply() { return new WinUpdates.UpdateSourceManager().SetMicrosoftUpdateEnabled(enabled); } }
        private sealed class UpdateServerPolicyJob { public WinUpdates.UpdateServerPolicySettings requested; public UpdateServerPolicyJob() { } internal WinUpdates.UpdateOperationResult Apply() { return new WinUpdates.UpdateServerPolicyConfiguration().Apply(requested); } }
        private sealed class DeliveryOptimizationJob { public WinUpdates.DeliveryOptimizationSettings requested; public DeliveryOptimizationJob() { } internal WinUpdates.UpdateOperationResult Apply() { return new WinUpdates.DeliveryOptimizationConfiguration().Apply(requested); } }
        private sealed class UpdateMaintenanceSchedulerPolicyJob { public WinUpdates.UpdateMaintenanceSchedulerPolicySettings requested; public UpdateMaintenanceSchedulerPolicyJob() { } internal WinUpdates.UpdateOperationResult Apply() { return new WinUpdates.UpdateMaintenanceSchedulerPolicyConfiguration().Apply(requested); } }
        private sealed class UpdateMaintenanceWindowPolicyJob { public WinUpdates.UpdateMaintenanceWindowPolicySettings requested; public UpdateMaintenanceWindowPolicyJob() { } internal WinUpdates.UpdateOperationResult Apply() { return new WinUpdates.UpdateMaintenanceWindowPolicyConfiguration().Apply(requested); } }
        private sealed class UpdateRestartNotificationPolicyJob { public WinUpdates.UpdateRestartNotificationPolicySettings requested; public UpdateRestartNotificationPolicyJob() { } internal WinUpdates.UpdateOperationResult Apply() { return new WinUpdates.UpdateRestartNotificationPolicyConfiguration().Apply(requested); } }
        private sealed class UpdateEngagedRestartPolicyJob { public WinUpdates.UpdateEngagedRestartPolicySettings requested; public UpdateEngagedRestartPolicyJob() { } internal WinUpdates.UpdateOperationResult Apply() { return new WinUpdates.UpdateEngagedRestartPolicyConfiguration().Apply(requested); } }
        private sealed class UpdateAutoRestartDeadlinePolicyJob { public WinUpdates.UpdateAutoRestartDeadlinePolicySettings requested; public UpdateAutoRestartDeadlinePolicyJob() { } internal WinUpdates.UpdateOperationResult Apply() { return new WinUpdates.UpdateAutoRestartDeadlinePolicyConfiguration().Apply(requested); } }
        private sealed class UpdatePolicyJob { public WinUpdates.UpdatePolicySettings requested; public UpdatePolicyJob() { } internal WinUpdates.UpdateOperationResult Apply() { return new WinUpdates.UpdatePolicyConfiguration().Apply(requested); } }
        /// <summary>
        /// Event level must equal severity unless it is "All severities". The ID is converted to
        /// text before the search, so search "40" matches event ID 4001 as well as 40. Provider and
        /// message are also searched case-insensitively, and search must be non-null.
        /// </summary>
        internal sealed class EventFilter { public string severity; public string search; public EventFilter() { } internal bool Matches(EventRow entry) { return (severity == "All severities" || entry.Level == severity) && (search.Length == 0 || entry.Provider.Contains(search, System.StringComparison.OrdinalIgnoreCase) || entry.Message.Contains(search, System.StringComparison.OrdinalIgnoreCase) || entry.Id.ToString().Contains(search, System.StringComparison.OrdinalIgnoreCase)); } }
    }
}
