/*
 * Hosts the navigation shell shared by every MainWindow page. The constructor builds the generated
 * view, then FindViewElements looks up the remaining named elements and attaches their handlers.
 * When RootGrid loads, the window takes over the title bar, advances the start-up overlay and
 * selects the first page. It then awaits currentPageLoad before hiding the overlay. A navigation
 * selection runs ShowPageAsync, which shows the grid named "<tag>Page" and runs the tag's loader
 * from LoadPageAsync while HasLoaded reports false. RefreshButton reruns the loader for
 * currentPageTag. SetPageLoading, the brushes and the formatters are helpers the pages share.
 */
using System.Globalization;
using Microsoft.UI;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;
using Windows.ApplicationModel.DataTransfer;

namespace SysDiagWinUI3Preview;

/// <summary>
/// The navigation shell: start-up, moving between pages, the refresh button, the page loading
/// state and the helpers every page shares.
/// </summary>
public sealed partial class MainWindow : Window
{
    /// <summary>
    /// The command-line argument that starts SysDiag as the compact performance overlay.
    /// </summary>
    internal const string PerformanceOverlayArgument = "--performance-overlay";

    /// <summary>
    /// File names under Assets/Assistant; CreatePoseImage turns them into images for the start-up
    /// overlay and the assistant button.
    /// </summary>
    private const string AssistantPoseCalm = "Calm.png";
    private const string AssistantPoseExplain = "Explain.png";
    private const string AssistantPoseGentle = "Gentle.png";
    private const string AssistantPoseHappy = "Happy.png";
    private const string AssistantPosePointing = "Pointing.png";
    private const string AssistantPoseThinking = "Thinking.png";
    private const string AssistantPoseWave = "Wave.png";

    /// <summary>
    /// Status colours used across pages. The title-bar dot, for instance, is WarningBrush while
    /// busy and HealthyBrush when ready.
    /// </summary>
    private static readonly SolidColorBrush MutedBrush = new(Colors.Gray);
    private readonly SolidColorBrush HealthyBrush = new(AppColors.SuccessText);
    private readonly SolidColorBrush WarningBrush = new(AppColors.WarningText);
    private readonly SolidColorBrush CriticalBrush = new(AppColors.ErrorText);

    /// <summary>
    /// The page on screen. RefreshButton_Click reloads it, and ShowPageAsync sets it before any
    /// loading starts.
    /// </summary>
    private string currentPageTag = "Overview";
    /// <summary>
    /// The load task of the latest navigation. RootGrid_Loaded awaits it so the start-up overlay
    /// stays until the first page's loader ends. It starts completed, so awaiting it before any
    /// navigation returns at once.
    /// </summary>
    private Task currentPageLoad = Task.CompletedTask;

    // Elements of the view that MainWindow.g.cs does not connect; looked up after loading.
    private InfoBar AcBatteryUrgentWarningInfoBar = null!;
    private InfoBar DcBatteryUrgentWarningInfoBar = null!;
    private Button BatteryUrgentApplyButton = null!;
    private TextBlock BatteryUrgentDetailText = null!;
    private ProgressRing BatteryUrgentProgress = null!;
    private TextBlock BatteryUrgentStatusText = null!;
    private TextBlock currentBatteryUrgentValueText = null!;
    private StackPanel NotificationContainer = null!;
    private ProgressRing ApplicationUpdateProgress = null!;
    private InfoBar ApplicationUpdateResultInfoBar = null!;
    private TextBlock ApplicationUpdateResultText = null!;
    private TextBlock ApplicationUpdateWarningText = null!;
    private Button CheckForUpdatesButton = null!;
    private Button DownloadApplicationUpdateButton = null!;
    private ComboBox ErrorNotificationFilterComboBox = null!;
    private ListView ErrorNotificationsList = null!;
    private ProgressRing ErrorNotificationsProgress = null!;
    private TextBlock ErrorNotificationSummaryText = null!;
    private TextBlock ErrorNotificationsResultText = null!;
    private TextBlock ErrorNotificationsStatusText = null!;
    private TextBlock ErrorNotificationsWarningText = null!;
    private Button RefreshErrorNotificationsButton = null!;
    private Button ClearErrorNotificationsButton = null!;
    private Button CopyErrorNotificationsButton = null!;
    private CheckBox ShowAllErrorsCheckBox = null!;
    private TextBlock StorageStatusHeader = null!;
    private FrameworkElement StorageStatusRow = null!;
    private TextBlock StorageAffectedDevicesHeader = null!;
    private FrameworkElement StorageAffectedDevicesRow = null!;

    /// <summary>
    /// InitializeComponent must run first, because FindViewElements searches the tree under
    /// RootGrid.
    /// </summary>
    public MainWindow()
    {
        InitializeComponent();
        FindViewElements();
    }

    /// <summary>
    /// An element of another type throws InvalidCastException here. An unknown name yields null,
    /// and for the handler-bearing elements the later += then throws NullReferenceException.
    /// </summary>
    private T Find<T>(string name) where T : class => (T)RootGrid.FindName(name);

    /// <summary>
    /// Assigns the named elements that Connect does not know and attaches their handlers.
    /// </summary>
    private void FindViewElements()
    {
        AcBatteryUrgentWarningInfoBar = Find<InfoBar>(nameof(AcBatteryUrgentWarningInfoBar));
        DcBatteryUrgentWarningInfoBar = Find<InfoBar>(nameof(DcBatteryUrgentWarningInfoBar));
        BatteryUrgentApplyButton = Find<Button>(nameof(BatteryUrgentApplyButton));
        BatteryUrgentDetailText = Find<TextBlock>(nameof(BatteryUrgentDetailText));
        BatteryUrgentProgress = Find<ProgressRing>(nameof(BatteryUrgentProgress));
        BatteryUrgentStatusText = Find<TextBlock>(nameof(BatteryUrgentStatusText));
        currentBatteryUrgentValueText = Find<TextBlock>(nameof(currentBatteryUrgentValueText));
        NotificationContainer = Find<StackPanel>(nameof(NotificationContainer));
        ApplicationUpdateProgress = Find<ProgressRing>(nameof(ApplicationUpdateProgress));
        ApplicationUpdateResultInfoBar = Find<InfoBar>(nameof(ApplicationUpdateResultInfoBar));
        ApplicationUpdateResultText = Find<TextBlock>(nameof(ApplicationUpdateResultText));
        ApplicationUpdateWarningText = Find<TextBlock>(nameof(ApplicationUpdateWarningText));
        CheckForUpdatesButton = Find<Button>(nameof(CheckForUpdatesButton));
        DownloadApplicationUpdateButton = Find<Button>(nameof(DownloadApplicationUpdateButton));
        ErrorNotificationFilterComboBox = Find<ComboBox>(nameof(ErrorNotificationFilterComboBox));
        ErrorNotificationsList = Find<ListView>(nameof(ErrorNotificationsList));
        ErrorNotificationsProgress = Find<ProgressRing>(nameof(ErrorNotificationsProgress));
        ErrorNotificationSummaryText = Find<TextBlock>(nameof(ErrorNotificationSummaryText));
        ErrorNotificationsResultText = Find<TextBlock>(nameof(ErrorNotificationsResultText));
        ErrorNotificationsStatusText = Find<TextBlock>(nameof(ErrorNotificationsStatusText));
        ErrorNotificationsWarningText = Find<TextBlock>(nameof(ErrorNotificationsWarningText));
        RefreshErrorNotificationsButton = Find<Button>(nameof(RefreshErrorNotificationsButton));
        ClearErrorNotificationsButton = Find<Button>(nameof(ClearErrorNotificationsButton));
        CopyErrorNotificationsButton = Find<Button>(nameof(CopyErrorNotificationsButton));
        ShowAllErrorsCheckBox = Find<CheckBox>(nameof(ShowAllErrorsCheckBox));
        StorageStatusHeader = Find<TextBlock>(nameof(StorageStatusHeader));
        StorageStatusRow = Find<FrameworkElement>(nameof(StorageStatusRow));
        StorageAffectedDevicesHeader = Find<TextBlock>(nameof(StorageAffectedDevicesHeader));
        StorageAffectedDevicesRow = Find<FrameworkElement>(nameof(StorageAffectedDevicesRow));

        // The handlers are attached only here, from the constructor; running FindViewElements
        // again would attach each one twice.
        BatteryUrgentApplyButton.Click += BatteryUrgentApplyButton_OnClick;
        CheckForUpdatesButton.Click += CheckForUpdatesButton_OnClick;
        DownloadApplicationUpdateButton.Click += DownloadApplicationUpdateButton_OnClick;
        RefreshErrorNotificationsButton.Click += RefreshErrorNotificationsButton_OnClick;
        ClearErrorNotificationsButton.Click += ClearErrorNotificationsButton_OnClick;
        CopyErrorNotificationsButton.Click += CopyErrorNotificationsButton_OnClick;
        ShowAllErrorsCheckBox.Click += ShowAllErrorsCheckBox_OnClick;
        ErrorNotificationFilterComboBox.SelectionChanged += ErrorNotificationFilterComboBox_OnSelectionChanged;
    }

    internal AppWindow GetAppWindow() => AppWindow;

    /// <summary>
    /// The first element is the executable path; the overlay argument may stand anywhere after it.
    /// </summary>
    internal static bool IsPerformanceOverlayStartupArgument(string[] args)
        => args.Skip(1).Any(arg => string.Equals(arg, PerformanceOverlayArgument, StringComparison.OrdinalIgnoreCase));

    /// <summary>
    /// Start-up: the title bar, the overlay's three steps, then the first page (Performance when
    /// started as the performance overlay); the overlay goes when the first page has loaded.
    /// </summary>
    private async void RootGrid_Loaded(object sender, RoutedEventArgs e)
    {
        // Content extends under the title bar, and the TitleBar element becomes the title-bar
        // region.
        ExtendsContentIntoTitleBar = true;
        SetTitleBar(TitleBar);
        StartupAssistantImage.Source = CreatePoseImage(AssistantPoseWave);
        // The three steps move the bar to 34, 67 and then 100 percent; the last step is set in the
        // finally block below.
        SetStartupProgress(StartupStepInterfaceStateText, "Interface: ready", 34, "Pages and navigation are loaded.");
        SetStartupProgress(StartupStepCollectorsStateText, "Collectors: reading the overview...", 67, "Reading hardware, storage, devices, events and updates.");
        // Changing the selection goes through Navigation_SelectionChanged, which stores the page's
        // load task in currentPageLoad.
        SelectNavigationItem(App.IsPerformanceOverlayLaunch() ? "Performance" : "Overview");
        try
        {
            // The overlay is hidden in finally, so a failing first loader still leaves the window
            // usable.
            await currentPageLoad;
        }
        finally
        {
            SetStartupProgress(StartupStepModulesStateText, "Modules: ready", 100, "Ready.");
            LoadingOverlay.Visibility = Visibility.Collapsed;
        }
    }

    /// <summary>
    /// At 100 or more the loading text switches to "SysDiag is ready."; for example, 67 shows "67%"
    /// with the starting text.
    /// </summary>
    private void SetStartupProgress(TextBlock step, string text, double percent, string detail)
    {
        step.Text = text;
        StartupProgressBar.Value = percent;
        StartupProgressPercentText.Text = $"{percent:0}%";
        StartupProgressDetailText.Text = detail;
        LoadingText.Text = percent >= 100 ? "SysDiag is ready." : "Starting SysDiag...";
    }

    private void Navigation_SelectionChanged(NavigationView sender, NavigationViewSelectionChangedEventArgs args)
    {
        // A null selection, or an item without a string Tag, leaves the current page and
        // currentPageLoad as they are.
        if (args.SelectedItem is NavigationViewItem { Tag: string tag })
        {
            currentPageLoad = ShowPageAsync(tag);
        }
    }

    /// <summary>
    /// Shows the grid named after the tag and collapses the others; the page's loader runs while
    /// the page has not loaded yet, so a failed first load is tried again on the next visit.
    /// </summary>
    private async Task ShowPageAsync(string tag)
    {
        // The tag is stored before the loader is awaited, so a refresh during the load targets the
        // new page.
        currentPageTag = tag;
        UpdatePerformanceLiveSampling();
        foreach (Grid page in Pages())
        {
            // Pages are matched by name: tag "Gpu" shows GpuPage. A tag with no matching grid
            // collapses every page.
            page.Visibility = page.Name == tag + "Page" ? Visibility.Visible : Visibility.Collapsed;
        }

        // Loaders set their flag only on success; LoadServicesAsync, for example, sets
        // hasLoadedServices after ApplyServices. A failed load is therefore rerun on the next
        // visit.
        if (!HasLoaded(tag))
        {
            await LoadPageAsync(tag);
        }
    }

    /// <summary>
    /// A page grid must be listed here to be collapsed when another page is shown.
    /// </summary>
    private IEnumerable<Grid> Pages() =>
    [
        OverviewPage, HardwarePage, PerformancePage, PowerPage, StoragePage, GpuPage, PciePage,
        ServicesPage, UpdatesPage, RepairPage, TimelinePage, NetworkPage, SecurityPage, StartupPage,
        ReliabilityPage, DumpsPage, SupportPage, RemotePage, PluginsPage, AboutPage, EventsPage
    ];

    /// <summary>
    /// The loader of each page; Support, Remote and About load nothing until asked.
    /// </summary>
    private Task LoadPageAsync(string tag) => tag switch
    {
        "Overview" => LoadOverviewAsync(),
        "Hardware" => LoadHardwareAsync(),
        "Performance" => RefreshPerformancePage(true),
        "Power" => RefreshPowerPage(),
        "Storage" => LoadStorageAsync(),
        "Gpu" => LoadGpuAsync(),
        "Pcie" => LoadPcieDevicesAsync(),
        "Services" => LoadServicesAsync(),
        "Updates" => LoadUpdatesAsync(),
        "Repair" => RefreshRepairPage(),
        "Timeline" => LoadTimelineAsync(),
        "Network" => RefreshNetworkPage(),
        "Security" => LoadSecurityAsync(),
        "Startup" => LoadStartupAsync(),
        "Reliability" => RefreshReliabilityPage(),
        "Dumps" => LoadDumpsAsync(),
        "Plugins" => LoadPluginsAsync(),
        "Events" => LoadEventsAsync(),
        _ => Task.CompletedTask
    };

    /// <summary>
    /// Tags without a case count as loaded, matching the completed task LoadPageAsync returns for
    /// them.
    /// </summary>
    private bool HasLoaded(string tag) => tag switch
    {
        "Overview" => hasLoadedOverview,
        "Hardware" => hasLoadedHardware,
        "Performance" => hasLoadedPerformance,
        "Power" => hasLoadedPower,
        "Storage" => hasLoadedStorage,
        "Gpu" => hasLoadedGpu,
        "Pcie" => hasLoadedPcie,
        "Services" => hasLoadedServices,
        "Updates" => hasLoadedUpdates,
        "Repair" => hasLoadedRepair,
        "Timeline" => hasLoadedTimeline,
        "Network" => hasLoadedNetwork,
        "Security" => hasLoadedSecurity,
        "Startup" => hasLoadedStartup,
        "Reliability" => hasLoadedReliability,
        "Dumps" => hasLoadedDumps,
        "Plugins" => hasLoadedPlugins,
        "Events" => hasLoadedEvents,
        _ => true
    };

    private void SelectNavigationItem(string tag)
    {
        // When no item carries the tag, FirstOrDefault gives null and the selection is cleared.
        Navigation.SelectedItem = Navigation.MenuItems
            .OfType<NavigationViewItem>()
            .FirstOrDefault(item => item.Tag as string == tag);
    }

    /// <summary>
    /// Reloads the page on screen.
    /// </summary>
    private async void RefreshButton_Click(object sender, RoutedEventArgs e)
    {
        // The button stays disabled until the loader ends, so one click cannot start a second
        // reload on top of the first.
        RefreshButton.IsEnabled = false;
        ScanStatusDot.Fill = WarningBrush;
        ScanStatusText.Text = "Refreshing...";
        try
        {
            // Unlike ShowPageAsync, this ignores HasLoaded and always reruns the loader.
            await LoadPageAsync(currentPageTag);
        }
        finally
        {
            // The finally block resets the status to "Ready" and stamps the time even when the
            // loader threw.
            RefreshButton.IsEnabled = true;
            ScanStatusDot.Fill = HealthyBrush;
            ScanStatusText.Text = "Ready";
            LastUpdatedText.Text = $"Last updated {DateTime.Now:HH:mm:ss}";
        }
    }

    /// <summary>
    /// Shows in the title bar that a page is busy or ready; the page is dimmed and left untouchable
    /// while it loads. The pose, when given, shows on the assistant button.
    /// </summary>
    private void SetPageLoading(Grid page, string tag, bool loading, string title = "", string detail = "", string? pose = null)
    {
        // While loading, the page is drawn at 60% opacity and takes no pointer input.
        page.Opacity = loading ? 0.6 : 1;
        page.IsHitTestVisible = !loading;
        ScanStatusDot.Fill = loading ? WarningBrush : HealthyBrush;
        // When done, the status reads "<tag> ready", for example "Security ready".
        ScanStatusText.Text = loading ? title : $"{tag} ready";
        // The tooltip is cleared (null) unless the page is loading and a detail was given.
        ToolTipService.SetToolTip(ScanStatusText, loading && detail.Length > 0 ? detail : null);
        // A null pose keeps whatever image the assistant button already shows.
        if (pose is not null)
        {
            AssistantButtonImage.Source = CreatePoseImage(pose);
        }
    }

    /// <summary>
    /// The ms-appx URI resolves against the app's own package.
    /// </summary>
    private static BitmapImage CreatePoseImage(string pose) => new(new Uri($"ms-appx:///Assets/Assistant/{pose}"));

    /// <summary>
    /// Re-enables the update scan, which the application update turns off while it runs.
    /// </summary>
    private void EnableCommonActionButtons()
    {
        ScanUpdatesButton.IsEnabled = true;
    }

    private static void CopyTextToClipboard(string text)
    {
        var package = new DataPackage();
        package.SetText(text);
        // Flush keeps the text on the clipboard after the app closes.
        Clipboard.SetContent(package);
        Clipboard.Flush();
    }

    /// <summary>
    /// Binary units with one decimal, from bytes to terabytes: 1536 gives "1.5 KB".
    /// </summary>
    internal static string FormatBytes(ulong bytes)
    {
        // Dividing stops at TB, so 2048 TB stays "2048 TB". Below 1024 the exact byte count is
        // printed, for example "512 B".
        string[] units = ["B", "KB", "MB", "GB", "TB"];
        double value = bytes;
        int unit = 0;
        while (value >= 1024 && unit < units.Length - 1)
        {
            // For example, 1536 divides once to 1.5 with unit 1, giving "1.5 KB". "0.#" drops a
            // zero decimal, so 2048 gives "2 KB".
            value /= 1024;
            unit++;
        }

        return unit == 0 ? $"{bytes} B" : value.ToString("0.#", CultureInfo.CurrentCulture) + " " + units[unit];
    }

    /// <summary>
    /// "g" is the current culture's short date with short time; null gives "Unknown", as in the two
    /// formatters below.
    /// </summary>
    internal static string FormatDateTime(DateTime? value) => value?.ToString("g", CultureInfo.CurrentCulture) ?? "Unknown";

    /// <summary>
    /// "d" is the current culture's short date.
    /// </summary>
    internal static string FormatDate(DateTime? value) => value?.ToString("d", CultureInfo.CurrentCulture) ?? "Unknown";

    /// <summary>
    /// "T" is the current culture's long time.
    /// </summary>
    internal static string FormatEventTime(DateTime? value) => value?.ToString("T", CultureInfo.CurrentCulture) ?? "Unknown";

    internal static string FormatLabelValue(string label, string value) => $"{label}: {value}";

    internal static string FormatYesNo(bool value) => value ? "Yes" : "No";

    /// <summary>
    /// Both null and empty labels become "(no label)".
    /// </summary>
    internal static string FormatEmptyLabel(string label) => string.IsNullOrEmpty(label) ? "(no label)" : label;
}
