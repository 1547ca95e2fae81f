/*
 * Lists the Plug and Play devices on the device page and starts device actions from a properties
 * dialog or a context menu. A refresh reads the inventory on the thread pool, turns each device
 * into a PcieRow kept in allPcieRows, and then copies the rows that pass the scope, class and
 * search filters into pcieRows, the collection PcieList shows. Filter and search changes only
 * re-run that copy step, and they do nothing until hasLoadedPcie is set by a successful load.
 * isLoadingPcie and isEditingPcie share the progress ring and the refresh and scan buttons.
 * Whichever of the two finishes first leaves those controls as the other still needs them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Windows.Foundation;

namespace SysDiagWinUI3Preview;

public sealed partial class MainWindow : Window
{
    /// <summary>
    /// The list is bound to this one instance. ApplyPcieFilter clears and refills it in place
    /// rather than swapping in a new collection.
    /// </summary>
    private readonly ObservableCollection<PcieRow> pcieRows = [];
    /// <summary>
    /// Holds every row from the last successful load, and each filter pass selects from it. A
    /// failed load leaves it unchanged, so the old rows stay listed.
    /// </summary>
    private List<PcieRow> allPcieRows = [];
    /// <summary>
    /// Set only after a load completes. A later failed load does not clear it, so the filters keep
    /// working on the earlier rows.
    /// </summary>
    private bool hasLoadedPcie;
    /// <summary>
    /// Re-entry guard for LoadPcieDevicesAsync. SetPcieBusy also reads it so an ending device
    /// action does not hide the ring while a load still runs.
    /// </summary>
    private bool isLoadingPcie;
    /// <summary>
    /// Set through SetPcieBusy. The finally block of a load reads it so the controls are not handed
    /// back while an action still runs.
    /// </summary>
    private bool isEditingPcie;

    private sealed partial class PnpPropertyCopyHandlers
    {
        /// <summary>
        /// null! means each field must be assigned, as CreatePcieDetailsPanel does, before either
        /// copy button can be clicked.
        /// </summary>
        internal ComboBox propertyPicker = null!;
        internal Button copyButton = null!;
        internal Button copyPropertyButton = null!;
    }

    /// <summary>
    /// Reads the device inventory (WMI devices, signed drivers, PCIe link state) off the UI thread
    /// and fills the page. The flag, buttons, progress ring and loading overlay are restored in
    /// the finally block whether the read succeeds or fails.
    /// </summary>
    private async Task LoadPcieDevicesAsync()
    {
        // A second call while a read is under way returns at once instead of queueing a second
        // read.
        if (isLoadingPcie)
        {
            return;
        }

        // The flag is set before the first await, so a click that arrives during the read already
        // meets the guard.
        isLoadingPcie = true;
        RefreshPcieButton.IsEnabled = false;
        ScanPcieHardwareButton.IsEnabled = false;
        PcieActionProgress.IsActive = true;
        PcieActionProgress.Visibility = Visibility.Visible;
        SetPageLoading(PciePage, "Pcie", true, "Reading devices...", "Reading Plug and Play devices, driver packages, problem codes and PCIe link state.", AssistantPoseThinking);

        try
        {
            // The whole read happens in the constructor, so the constructor is what runs on the
            // thread pool. Code after the await resumes on the UI thread, where the controls can
            // be touched.
            var inventory = await Task.Run(() => new Hardware.PnpDeviceInventory());
            ApplyPcieDevices(inventory);
            // Reached only if ApplyPcieDevices did not throw.
            hasLoadedPcie = true;
            LastUpdatedText.Text = $"Devices updated {DateTime.Now:HH:mm:ss}";
        }
        catch (Exception ex)
        {
            // The count text carries the error, while the list keeps whatever rows it showed
            // before.
            PcieVisibleCountText.Text = $"Device inventory failed: {ex.Message}";
            var dialog = new ContentDialog
            {
                XamlRoot = RootGrid.XamlRoot,
                Title = "Device inventory failed",
                Content = ex.Message,
                CloseButtonText = "Close"
            };
            // The dialog is awaited inside the catch block. The finally block runs only after the
            // dialog closes, so the overlay and disabled buttons stay until then.
            await dialog.ShowAsync();
        }
        finally
        {
            // A device action that is still running keeps the ring and buttons to itself.
            PcieActionProgress.IsActive = isEditingPcie;
            PcieActionProgress.Visibility = isEditingPcie ? Visibility.Visible : Visibility.Collapsed;
            SetPageLoading(PciePage, "Pcie", false, "", "", AssistantPoseThinking);
            RefreshPcieButton.IsEnabled = !isEditingPcie;
            ScanPcieHardwareButton.IsEnabled = !isEditingPcie;
            // Cleared last, after every control is restored, so a new load cannot start halfway
            // through the restore.
            isLoadingPcie = false;
        }
    }

    /// <summary>
    /// Maps every device to a row, fills the scope filter (once, when the view left it empty) and
    /// the class filter (keeping the chosen class when it still exists), then filters the list.
    /// </summary>
    private void ApplyPcieDevices(Hardware.PnpDeviceInventory inventory)
    {
        // ToList maps every device once per load. Filter passes then reuse the same row objects.
        allPcieRows = inventory.Devices.Select(CreatePcieRow).ToList();
        // ??= binds the list only on the first load. Later loads keep the existing binding.
        PcieList.ItemsSource ??= pcieRows;

        // The scope list is set only when the combo box is empty, so items already declared for it
        // are kept.
        if (DeviceScopeFilter.Items.Count == 0)
        {
            DeviceScopeFilter.ItemsSource = Hardware.PnpDeviceFilter.Scopes;
            DeviceScopeFilter.SelectedIndex = 0;
        }

        // The current class is read before ItemsSource is replaced, because replacing it drops the
        // selection.
        string? selectedClass = SelectedComboText(DeviceClassFilter);
        // The first entry is always the "all classes" value, followed by the classes found among
        // the loaded rows.
        List<string> classes = [Hardware.PnpDeviceFilter.AllClasses, .. DetectedDeviceClasses(allPcieRows)];
        // Items declared directly on the control are removed first, because ItemsSource cannot be
        // set while Items holds entries.
        if (DeviceClassFilter.ItemsSource is null)
        {
            DeviceClassFilter.Items.Clear();
        }

        DeviceClassFilter.ItemsSource = classes;
        // For example, if "Display" was chosen and the new load still has that class, it stays
        // selected. If the class is gone, the selection returns to all classes.
        DeviceClassFilter.SelectedItem = selectedClass is not null && classes.Contains(selectedClass) ? selectedClass : Hardware.PnpDeviceFilter.AllClasses;
        ApplyPcieFilter();
    }

    private PcieRow CreatePcieRow(Hardware.PnpDevice device)
    {
        Hardware.PcieLinkInfo link = device.LinkInfo;
        // The arguments are positional, so their order must follow PcieRow's parameters.
        // "Critical" and "Error" share CriticalBrush, and any severity outside the listed ones
        // gets MutedBrush.
        return new PcieRow(
            device.Severity,
            device.DeviceId,
            device.DeviceName,
            device.DeviceManufacturer,
            device.PnpClass,
            device.Service,
            device.Status,
            device.Present,
            device.DriverInstallDate,
            device.ConfigCode,
            device.Code,
            Hardware.PnpProblemCode.GetRecommendedAction(device.ConfigCode),
            device.InfName,
            device.DriverProvider,
            device.DriverVersion,
            device.IsPci,
            link.CurrentLink,
            link.MaximumLink,
            link.LinkStatus,
            link.PayloadInfo,
            link.ExpressSpecVersion,
            link.AerCapability,
            device.Severity switch
            {
                "Healthy" => HealthyBrush,
                "Warning" => WarningBrush,
                "Critical" or "Error" => CriticalBrush,
                _ => MutedBrush
            });
    }

    /// <summary>
    /// Shows the rows that pass the scope, class and search filters, and counts them by severity.
    /// </summary>
    private void ApplyPcieFilter()
    {
        // With nothing selected, the filters fall back to all devices and all classes, so an unset
        // combo box hides nothing.
        string scope = SelectedComboText(DeviceScopeFilter) ?? Hardware.PnpDeviceFilter.AllDevices;
        string deviceClass = SelectedComboText(DeviceClassFilter) ?? Hardware.PnpDeviceFilter.AllClasses;
        // Matches always receives a non-null search string.
        string search = DeviceSearchBox.Text ?? "";
        List<PcieRow> visible = allPcieRows
            .Where(row => Hardware.PnpDeviceFilter.Matches(scope, deviceClass, search, row.IsPci, row.Severity, row.PnpClass,
                row.Name, row.DeviceId, row.Manufacturer, row.Service, row.InfName, row.DriverProvider, row.Code))
            .ToList();

        // The bound collection is refilled item by item, so the list sees the same source object
        // after every pass.
        pcieRows.Clear();
        foreach (PcieRow row in visible)
        {
            pcieRows.Add(row);
        }

        // For example, with 240 devices loaded and 12 passing the filters, this reads "12 of 240
        // devices shown".
        PcieVisibleCountText.Text = $"{visible.Count} of {allPcieRows.Count} devices shown";
        // The counts cover only the visible rows and compare exact severity strings. A row whose
        // severity is none of the four is counted in no tile.
        PcieCriticalCount.Text = visible.Count(row => row.Severity == "Critical").ToString();
        PcieErrorCount.Text = visible.Count(row => row.Severity == "Error").ToString();
        PcieWarningCount.Text = visible.Count(row => row.Severity == "Warning").ToString();
        PcieHealthyCount.Text = visible.Count(row => row.Severity == "Healthy").ToString();
    }

    private static string? SelectedComboText(ComboBox comboBox)
    {
        // Items declared as ComboBoxItem are read through Content, and items supplied through
        // ItemsSource are plain strings. Anything else yields null, which callers replace with a
        // default.
        return comboBox.SelectedItem switch
        {
            ComboBoxItem item => item.Content?.ToString(),
            string text => text,
            _ => null
        };
    }

    /// <summary>
    /// isEditingPcie drops further device actions while one runs; the refresh and scan buttons
    /// stay off while either an action or a load runs.
    /// </summary>
    private void SetPcieBusy(bool busy)
    {
        isEditingPcie = busy;
        // Both flags are ORed, so an action that ends while a load runs leaves the ring on and the
        // buttons off for that load.
        PcieActionProgress.IsActive = busy || isLoadingPcie;
        PcieActionProgress.Visibility = busy || isLoadingPcie ? Visibility.Visible : Visibility.Collapsed;
        RefreshPcieButton.IsEnabled = !busy && !isLoadingPcie;
        ScanPcieHardwareButton.IsEnabled = !busy && !isLoadingPcie;
    }

    private static string FormatPcieActionResult(Hardware.PnpDeviceActionResult? result)
    {
        // A missing result, or a null from Describe, both give the fixed text.
        return result?.Describe() ?? "No result was returned.";
    }

    private double GetPciePropertiesDialogWidth()
    {
        // The width is 96 less than the window's root grid, clamped between 480 and 960. For
        // example, a width of 1200 gives 1104, which is clamped to 960, and 500 gives 404, which
        // is raised to 480.
        return Math.Clamp(RootGrid.ActualWidth - 96, 480, 960);
    }

    /// <summary>
    /// General (summary and actions), Driver, PCIe link and Details (every device property, with
    /// copy buttons) tabs. An action closes the dialog first and runs once it has closed, since
    /// only one dialog can be open at a time.
    /// </summary>
    private UIElement CreatePciePropertiesTabs(PcieRow device, Hardware.PnpDeviceDetails details, ContentDialog dialog)
    {
        // handler is declared before it is assigned so the lambda can unsubscribe itself. That way
        // the action runs once, even if the same dialog closes again later.
        void RunAfterClose(Func<Task> action)
        {
            TypedEventHandler<ContentDialog, ContentDialogClosedEventArgs>? handler = null;
            handler = async (_, _) =>
            {
                dialog.Closed -= handler;
                await action();
            };
            dialog.Closed += handler;
            // Hide raises Closed, which runs the queued action.
            dialog.Hide();
        }

        var actions = new StackPanel { Spacing = 8 };
        // The enable or disable entry is fixed when the tabs are built, from whether the problem
        // code is 22 at that moment.
        foreach ((string label, Func<Task> action) in new (string, Func<Task>)[]
        {
            ("Driver details", () => ShowRawDriverPackageDetailsAsync(device)),
            (device.ConfigCode == 22 ? "Enable device" : "Disable device", () => RunPcieDeviceActionAsync(device.ConfigCode == 22 ? "Enable" : "Disable", device)),
            ("Restart device", () => RunPcieDeviceActionAsync("Restart", device)),
            ("Scan below this device", () => RunPcieDeviceActionAsync("ScanDeviceSubtree", device)),
            ("Remove device", () => RunPcieDeviceActionAsync("Remove", device))
        })
        {
            var button = new Button { Content = label, HorizontalAlignment = HorizontalAlignment.Stretch };
            button.Click += (_, _) => RunAfterClose(action);
            actions.Children.Add(button);
        }

        var summaryScroll = CreatePcieLines(
            ("Status", device.Status),
            ("Severity", device.Severity),
            ("Problem", device.Code),
            ("Recommended action", device.RecommendedAction),
            ("Class", device.PnpClass),
            ("Manufacturer", device.Manufacturer),
            ("Present", device.Present),
            ("Device ID", device.DeviceId));
        var actionCard = new Border
        {
            Padding = new Thickness(12),
            CornerRadius = new CornerRadius(8),
            BorderThickness = new Thickness(1),
            BorderBrush = MutedBrush,
            Child = actions
        };
        var layout = new Grid { ColumnSpacing = 12, RowSpacing = 12 };
        layout.ColumnDefinitions.Add(new ColumnDefinition());
        // The action card gets a fixed 260-pixel column next to the summary. The second row is
        // sized to its content.
        layout.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(260) });
        layout.RowDefinitions.Add(new RowDefinition());
        layout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
        layout.Children.Add(summaryScroll);
        layout.Children.Add(actionCard);
        var responsive = new ResponsiveActionLayout { Layout = layout, SummaryScroll = summaryScroll, ActionCard = actionCard };
        // The estimated dialog width is applied before the grid is measured, since its actual
        // width is still zero then. SizeChanged keeps the layout updated afterwards.
        responsive.Apply(GetPciePropertiesDialogWidth());
        layout.SizeChanged += responsive.Layout_SizeChanged;

        // A fixed height keeps the dialog the same size when switching between tabs with different
        // amounts of content.
        var tabs = new TabView { IsAddTabButtonVisible = false, CanReorderTabs = false, CanDragTabs = false, Height = 520 };
        tabs.TabItems.Add(new TabViewItem { Header = "General", IsClosable = false, Content = layout });
        tabs.TabItems.Add(new TabViewItem
        {
            Header = "Driver",
            IsClosable = false,
            Content = CreatePcieLines(
                ("INF", device.InfName),
                ("Provider", device.DriverProvider),
                ("Version", device.DriverVersion),
                ("Install date", device.InstallDate),
                ("Service", device.Service))
        });
        tabs.TabItems.Add(new TabViewItem
        {
            Header = "PCIe link",
            IsClosable = false,
            Content = CreatePcieLines(
                ("PCI device", FormatYesNo(device.IsPci)),
                ("Current link", device.CurrentLink),
                ("Maximum link", device.MaximumLink),
                ("Link status", device.LinkStatus),
                ("Payload", device.PayloadInfo),
                ("Express spec version", device.ExpressSpecVersion),
                ("AER capability", device.AerCapability))
        });
        tabs.TabItems.Add(new TabViewItem { Header = "Details", IsClosable = false, Content = CreatePcieDetailsPanel(details) });
        tabs.SelectedIndex = 0;
        return tabs;
    }

    /// <summary>
    /// Property picker over every device property, its key, type and source, its value, and the
    /// copy value / copy property buttons.
    /// </summary>
    private static UIElement CreatePcieDetailsPanel(Hardware.PnpDeviceDetails details)
    {
        // The picker lists the property objects themselves. The placeholder only shows when
        // nothing is selected, which is always the case for an empty list.
        var picker = new ComboBox
        {
            ItemsSource = details.Properties,
            HorizontalAlignment = HorizontalAlignment.Stretch,
            PlaceholderText = details.Properties.Count == 0 ? "No properties reported" : "Choose a property"
        };
        var viewer = new DevicePropertyViewer
        {
            PropertyPicker = picker,
            MetadataText = new TextBlock { TextWrapping = TextWrapping.Wrap, IsTextSelectionEnabled = true },
            ValueBox = new TextBox
            {
                IsReadOnly = true,
                AcceptsReturn = true,
                TextWrapping = TextWrapping.Wrap,
                FontFamily = new FontFamily("Cascadia Mono"),
                Height = 260
            },
            CopyButton = new Button { Content = "Copy value" },
            CopyPropertyButton = new Button { Content = "Copy property" }
        };
        // The copy handlers get the same picker and buttons as the viewer, so both work on the one
        // selection.
        var copyHandlers = new PnpPropertyCopyHandlers
        {
            propertyPicker = picker,
            copyButton = viewer.CopyButton,
            copyPropertyButton = viewer.CopyPropertyButton
        };
        picker.SelectionChanged += viewer.PropertyPicker_SelectionChanged;
        viewer.CopyButton.Click += copyHandlers.CopyValue;
        viewer.CopyPropertyButton.Click += copyHandlers.CopyProperty;
        // SelectionChanged is wired first, so choosing index 0 already notifies the viewer. The
        // explicit call after it covers an empty list, where the index stays -1 and no selection
        // change fires.
        picker.SelectedIndex = details.Properties.Count > 0 ? 0 : -1;
        viewer.ShowSelectedProperty();

        var buttons = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 8 };
        buttons.Children.Add(viewer.CopyButton);
        buttons.Children.Add(viewer.CopyPropertyButton);
        var panel = new StackPanel { Spacing = 8, Padding = new Thickness(0, 12, 0, 0) };
        panel.Children.Add(picker);
        panel.Children.Add(viewer.MetadataText);
        panel.Children.Add(viewer.ValueBox);
        panel.Children.Add(buttons);
        return panel;
    }

    /// <summary>
    /// Each pair becomes one wrapped, selectable TextBlock, and the ScrollViewer lets a long list
    /// scroll inside the fixed-height tab.
    /// </summary>
    private static ScrollViewer CreatePcieLines(params (string Label, string Value)[] lines)
    {
        var panel = new StackPanel { Spacing = 6, Padding = new Thickness(0, 12, 0, 0) };
        foreach ((string label, string value) in lines)
        {
            panel.Children.Add(new TextBlock
            {
                Text = FormatLabelValue(label, value),
                TextWrapping = TextWrapping.Wrap,
                IsTextSelectionEnabled = true
            });
        }

        return new ScrollViewer { Content = panel };
    }

    private async void RefreshPcieButton_Click(object sender, RoutedEventArgs e)
    {
        // If a load is already running, this call returns at once because of the loading guard.
        await LoadPcieDevicesAsync();
    }

    /// <summary>
    /// A system-wide scan: "ScanForChanges" reads no field of the device, so none is passed.
    /// </summary>
    private async void ScanPcieHardwareButton_Click(object sender, RoutedEventArgs e)
    {
        await RunPcieDeviceActionAsync("ScanForChanges", null!);
    }

    private void DeviceFilter_Changed(object sender, SelectionChangedEventArgs e)
    {
        // Nothing is listed before the first load (the view may set a selection while loading).
        if (hasLoadedPcie)
        {
            ApplyPcieFilter();
        }
    }

    private void DeviceSearchBox_TextChanged(object sender, TextChangedEventArgs e)
    {
        if (hasLoadedPcie)
        {
            ApplyPcieFilter();
        }
    }

    private async void PcieItem_DoubleTapped(object sender, DoubleTappedRoutedEventArgs e)
    {
        // The item's DataContext is the row it shows, so taps on anything else are ignored.
        if ((sender as FrameworkElement)?.DataContext is PcieRow device)
        {
            // Marked handled so the double tap does not also reach the list or its parents.
            e.Handled = true;
            await ShowPciePropertiesAsync(device);
        }
    }

    /// <summary>
    /// Opens the device menu at the pointer. Enable is offered only for a disabled device (problem
    /// code 22) and Disable for any other; export and delete only for a third-party driver
    /// package (oem*.inf).
    /// </summary>
    private void PcieItem_RightTapped(object sender, RightTappedRoutedEventArgs e)
    {
        if (sender is not FrameworkElement element || element.DataContext is not PcieRow device)
        {
            return;
        }

        e.Handled = true;
        // Selecting the row makes the highlighted item match the row the menu acts on.
        PcieList.SelectedItem = device;
        bool isDisabled = device.ConfigCode == 22;
        // Export and delete need a published driver package, so they are shown but disabled when
        // the device has none.
        bool hasPackage = Hardware.PnpDeviceActions.IsPublishedDriverPackage(device.InfName);
        var menu = new MenuFlyout();

        // Each entry runs its action asynchronously when clicked. Entries that do not apply stay
        // in the menu as disabled items rather than being left out.
        void Add(string text, bool enabled, Func<Task> action)
        {
            var item = new MenuFlyoutItem { Text = text, IsEnabled = enabled };
            item.Click += async (_, _) => await action();
            menu.Items.Add(item);
        }

        Add("Properties", true, () => ShowPciePropertiesAsync(device));
        Add("Driver details", true, () => ShowRawDriverPackageDetailsAsync(device));
        menu.Items.Add(new MenuFlyoutSeparator());
        Add("Enable device", isDisabled, () => RunPcieDeviceActionAsync("Enable", device));
        Add("Disable device", !isDisabled, () => RunPcieDeviceActionAsync("Disable", device));
        Add("Restart device", true, () => RunPcieDeviceActionAsync("Restart", device));
        Add("Scan below this device", true, () => RunPcieDeviceActionAsync("ScanDeviceSubtree", device));
        Add("Remove device", true, () => RunPcieDeviceActionAsync("Remove", device));
        menu.Items.Add(new MenuFlyoutSeparator());
        Add("Install driver (INF)...", true, () => RunPcieDeviceActionAsync("InstallDriver", device));
        Add("Install drivers from folder...", true, () => RunPcieDeviceActionAsync("InstallDriversFromFolder", device));
        Add("Export driver package...", hasPackage, () => RunPcieDeviceActionAsync("ExportDriver", device));
        Add("Delete driver package", hasPackage, () => RunPcieDeviceActionAsync("DeleteDriver", device));
        // The position is relative to the tapped element, so the menu opens where the pointer was.
        menu.ShowAt(element, new FlyoutShowOptions { Position = e.GetPosition(element) });
    }
}
