using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Services;

namespace SysDiagWinUI3Preview;

public sealed partial class MainWindow : Window
{
    /// <summary>
    /// One service in the Services list. StartMode is the startup type as services.msc names it
    /// ("Automatic (Delayed Start)"), RawStartMode the Win32_Service value ("Auto");
    /// ProcessIdText is empty when the service has no process; DependencyText lists what the
    /// service depends on.
    /// </summary>
    public sealed record ServiceRow(
        string Name,
        string DisplayName,
        string Description,
        string State,
        string StartMode,
        string RawStartMode,
        bool DelayedAutoStart,
        string StartName,
        uint ProcessId,
        string ProcessIdText,
        string PathName,
        string ServiceType,
        bool DesktopInteract,
        bool AcceptPause,
        bool AcceptStop,
        string DependencyText,
        string ServiceHint);

    private ServiceTarget serviceTarget = ServiceTarget.Local;
    private List<ServiceRow> serviceRows = [];
    private string serviceSortColumn = "DisplayName";
    private bool serviceSortDescending;
    private bool isEditingService;
    private bool isLoadingServices;
    private bool hasLoadedServices;

    private async void RefreshServicesButton_Click(object sender, RoutedEventArgs e)
    {
        await LoadServicesAsync();
    }

    /// <summary>
    /// Reads the services of the current target. On failure the list is emptied (it would
    /// otherwise show another computer's services) and an error dialog is shown; the flag, the
    /// buttons, the spinner and the loading overlay are restored in the finally block.
    /// </summary>
    private async Task LoadServicesAsync()
    {
        if (isLoadingServices)
            return;

        isLoadingServices = true;
        RefreshServicesButton.IsEnabled = false;
        ConnectServiceComputerButton.IsEnabled = false;
        ExportServicesButton.IsEnabled = false;
        ServiceScanProgress.IsActive = true;
        ServiceScanProgress.Visibility = Visibility.Visible;
        var target = serviceTarget;
        UpdateServiceTargetDisplay();
        SetPageLoading(ServicesPage, "Services", true, "Reading services...", $"Querying Win32_Service on {target.DisplayName}.", AssistantPoseExplain);

        try
        {
            var inventory = await Task.Run(() => new ServiceInventory(target));
            ApplyServices(inventory);
            hasLoadedServices = true;
            LastUpdatedText.Text = $"Services updated {DateTime.Now:HH:mm:ss}";
        }
        catch (Exception ex)
        {
            serviceRows = [];
            ShowServiceCounts();
            ApplyServiceView();
            var dialog = new ContentDialog
            {
                XamlRoot = RootGrid.XamlRoot,
                Title = "Unable to load services",
                Content = $"{target.DisplayName}: {ex.Message}",
                CloseButtonText = "Close"
            };
            await dialog.ShowAsync();
        }
        finally
        {
            ServiceScanProgress.IsActive = false;
            ServiceScanProgress.Visibility = Visibility.Collapsed;
            SetPageLoading(ServicesPage, "Services", false, "", "", AssistantPoseExplain);
            RefreshServicesButton.IsEnabled = true;
            ConnectServiceComputerButton.IsEnabled = true;
            ExportServicesButton.IsEnabled = true;
            isLoadingServices = false;
        }
    }

    /// <summary>
    /// Fills the Services page from an inventory: rows, counts, filter choices, target and the
    /// filtered, sorted list.
    /// </summary>
    private void ApplyServices(ServiceInventory inventory)
    {
        serviceRows = inventory.Services.Select(service => new ServiceRow(
            service.Name,
            service.DisplayName,
            service.Description,
            service.State,
            FormatServiceStartMode(service.StartMode, service.DelayedAutoStart),
            service.StartMode,
            service.DelayedAutoStart,
            service.StartName,
            service.ProcessId,
            service.ProcessId == 0 ? string.Empty : service.ProcessId.ToString(),
            service.PathName,
            service.ServiceType,
            service.DesktopInteract,
            service.AcceptPause,
            service.AcceptStop,
            string.Join(", ", service.DependsOn),
            service.Hint)).ToList();
        ShowServiceCounts();
        // The view may leave the filters empty; they then get the sentinels ServiceFilter knows.
        if (ServiceStateFilter.Items.Count == 0)
        {
            foreach (var state in new[] { "All states", "Running", "Stopped", "Paused", "Start Pending", "Stop Pending" })
                ServiceStateFilter.Items.Add(state);
            ServiceStateFilter.SelectedIndex = 0;
        }
        if (ServiceStartModeFilter.Items.Count == 0)
        {
            ServiceStartModeFilter.Items.Add("All startup types");
            foreach (var mode in ServiceStartModes.Choices)
                ServiceStartModeFilter.Items.Add(mode);
            ServiceStartModeFilter.SelectedIndex = 0;
        }
        UpdateServiceTargetDisplay();
        ApplyServiceView();
    }

    private void ShowServiceCounts()
    {
        ServiceTotalCount.Text = serviceRows.Count.ToString();
        ServiceRunningCount.Text = serviceRows.Count(service => service.State == "Running").ToString();
        ServiceStoppedCount.Text = serviceRows.Count(service => service.State == "Stopped").ToString();
        ServiceDisabledCount.Text = serviceRows.Count(service => service.RawStartMode == "Disabled").ToString();
    }

    private void UpdateServiceTargetDisplay()
    {
        ServicePageTitle.Text = serviceTarget.IsLocal ? "Services" : $"Services on {serviceTarget.DisplayName}";
        ServiceTargetText.Text = serviceTarget.IsLocal
            ? $"This computer ({serviceTarget.DisplayName})"
            : $"Remote computer: {serviceTarget.DisplayName}";
    }

    /// <summary>
    /// Shows the rows that pass the search box and the two filters, in the chosen sort order,
    /// and marks the sorted column header with an arrow.
    /// </summary>
    private void ApplyServiceView()
    {
        var filter = new ServiceFilter
        {
            search = ServiceSearchBox.Text.Trim(),
            state = SelectedServiceFilter(ServiceStateFilter, "All states"),
            startMode = SelectedServiceFilter(ServiceStartModeFilter, "All startup types")
        };
        var visible = SortServices(serviceRows.Where(filter.Matches)).ToList();
        ServiceList.ItemsSource = visible;
        ServiceVisibleCount.Text = $"{visible.Count} of {serviceRows.Count} services shown";
        NoServicesPanel.Visibility = visible.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
        foreach (var (column, header, label) in ServiceSortHeaders())
            header.Text = column == serviceSortColumn ? label + (serviceSortDescending ? " ▼" : " ▲") : label;
    }

    private static string SelectedServiceFilter(ComboBox filter, string all) => filter.SelectedItem switch
    {
        ComboBoxItem item => item.Content?.ToString() ?? all,
        string text => text,
        _ => all
    };

    private (string Column, TextBlock Header, string Label)[] ServiceSortHeaders() =>
    [
        ("DisplayName", ServiceDisplayNameHeader, "Display name"),
        ("Name", ServiceNameHeader, "Name"),
        ("State", ServiceStateHeader, "State"),
        ("StartMode", ServiceStartModeHeader, "Startup type"),
        ("StartName", ServiceStartNameHeader, "Log on as"),
        ("Dependencies", ServiceDependenciesHeader, "Dependencies"),
        ("ProcessId", ServiceProcessIdHeader, "PID")
    ];

    private IEnumerable<ServiceRow> SortServices(IEnumerable<ServiceRow> rows)
    {
        if (serviceSortColumn == "ProcessId")
            return serviceSortDescending ? rows.OrderByDescending(row => row.ProcessId) : rows.OrderBy(row => row.ProcessId);
        Func<ServiceRow, string> key = serviceSortColumn switch
        {
            "Name" => row => row.Name,
            "State" => row => row.State,
            "StartMode" => row => row.StartMode,
            "StartName" => row => row.StartName,
            "Dependencies" => row => row.DependencyText,
            _ => row => row.DisplayName
        };
        return serviceSortDescending
            ? rows.OrderByDescending(key, StringComparer.CurrentCultureIgnoreCase)
            : rows.OrderBy(key, StringComparer.CurrentCultureIgnoreCase);
    }

    private void ServiceFilter_Changed(object sender, object e)
    {
        // The filters raise this while the view is still being connected; nothing to filter
        // before the first load.
        if (!hasLoadedServices)
            return;
        ApplyServiceView();
    }

    /// <summary>
    /// The column is the button's Tag ("DisplayName", "Name", "State", "StartMode",
    /// "StartName", "Dependencies", "ProcessId") or, without one, the header TextBlock it holds.
    /// Clicking the sorted column again reverses the order; another column sorts ascending.
    /// </summary>
    private void ServiceSort_Click(object sender, RoutedEventArgs e)
    {
        var button = sender as Button;
        var column = button?.Tag as string
            ?? ServiceSortHeaders().FirstOrDefault(header => ReferenceEquals(header.Header, button?.Content)).Column;
        if (column is null)
            return;
        serviceSortDescending = column == serviceSortColumn && !serviceSortDescending;
        serviceSortColumn = column;
        ApplyServiceView();
    }

    /// <summary>
    /// Offers the controls the service can take in its state, the startup types other than
    /// the current one, and Properties.
    /// </summary>
    private void ServiceItem_RightTapped(object sender, RightTappedRoutedEventArgs e)
    {
        if (sender is not FrameworkElement element || element.DataContext is not ServiceRow service)
            return;
        e.Handled = true;
        ServiceList.SelectedItem = service;
        var menu = new MenuFlyout();
        foreach (var operation in new[] { "Start", "Stop", "Restart", "Pause", "Resume" })
        {
            var item = new MenuFlyoutItem
            {
                Text = operation,
                IsEnabled = !isEditingService && ServiceRuntimeController.IsAvailable(operation, service.State, service.AcceptStop, service.AcceptPause)
            };
            item.Click += async (_, _) => await ServiceActionAsync(operation, service);
            menu.Items.Add(item);
        }
        menu.Items.Add(new MenuFlyoutSeparator());
        var startup = new MenuFlyoutSubItem { Text = "Startup type", IsEnabled = !isEditingService };
        foreach (var mode in ServiceStartModes.Choices)
        {
            var item = new MenuFlyoutItem { Text = mode, IsEnabled = mode != service.StartMode };
            item.Click += async (_, _) => await ServiceActionAsync("ChangeStartMode", service, mode);
            startup.Items.Add(item);
        }
        menu.Items.Add(startup);
        menu.Items.Add(new MenuFlyoutSeparator());
        var properties = new MenuFlyoutItem { Text = "Properties", IsEnabled = !isEditingService };
        properties.Click += async (_, _) => await ShowServicePropertiesAsync(service);
        menu.Items.Add(properties);
        menu.ShowAt(element, e.GetPosition(element));
    }

    private async void ServiceList_DoubleTapped(object sender, DoubleTappedRoutedEventArgs e)
    {
        var service = (e.OriginalSource as FrameworkElement)?.DataContext as ServiceRow
            ?? ServiceList.SelectedItem as ServiceRow;
        if (service is null || isEditingService)
            return;
        await ShowServicePropertiesAsync(service);
    }

    private static string FormatServiceStartMode(string startMode, bool delayedAutoStart, bool triggerStart = false) =>
        ServiceStartModes.Format(startMode, delayedAutoStart, triggerStart);

    /// <summary>
    /// "X, Y was applied, but the Z failed: message", or "The Z failed: message" when nothing
    /// was applied before.
    /// </summary>
    private static string CreatePartialServiceFailure(List<string> appliedChanges, string failedChange, string message) =>
        appliedChanges.Count == 0
            ? $"The {failedChange} failed: {message}"
            : $"{string.Join(", ", appliedChanges)} was applied, but the {failedChange} failed: {message}";

    /// <summary>
    /// Runs ServicePropertiesApplyJob on a pool thread; an exception it lets out becomes a
    /// failed result.
    /// </summary>
    private async Task<ServiceDialogActionResult> ApplyServicePropertiesAsync(ServiceTarget target, ServiceRow service, ServicePropertiesChanges changes)
    {
        try
        {
            var (success, message) = await Task.Run(() => new ServicePropertiesApplyJob
            {
                changes = changes,
                target = target,
                service = service
            }.Apply());
            return new ServiceDialogActionResult(success, message);
        }
        catch (Exception ex)
        {
            return new ServiceDialogActionResult(false, ex.Message);
        }
    }

    /// <summary>
    /// Runs one control from the properties dialog through ServiceOperationJob and reports the
    /// state and accepted controls read back afterwards.
    /// </summary>
    private async Task<ServiceDialogActionResult> ExecutePropertyRuntimeAsync(ServiceTarget target, ServiceRow service, ServiceRuntimeRequest request)
    {
        try
        {
            var result = await Task.Run(() => new ServiceOperationJob
            {
                target = target,
                operation = request.Operation,
                service = service,
                startMode = string.Empty
            }.Run());
            return new ServiceDialogActionResult(result.Success, $"{result.Message} (return code {result.ReturnCode})",
                result.State, result.AcceptStop, result.AcceptPause);
        }
        catch (Exception ex)
        {
            return new ServiceDialogActionResult(false, ex.Message);
        }
    }
}
