#pragma warning disable CS0105 // disable alias reference duplication check
using System.Diagnostics.CodeAnalysis;
using Windows.Foundation;
using Windows.UI.Core;
using WinRT;
using WinRT.Interop;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Automation.Peers;
using Microsoft.UI.Xaml.Automation.Provider;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Interop;
using Microsoft.UI.Xaml.Markup;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Animation;
using Microsoft.UI.Xaml.Navigation;
#pragma warning restore CS0105 // disable alias reference duplication check
#pragma warning disable CS0169 // suppress 'The field x is never used' compile warning
namespace SysDiagWinUI3Preview {
    /// <summary>
    /// MainWindow
    /// </summary>
    public sealed partial class MainWindow : global::Microsoft.UI.Xaml.Window
        , global::Microsoft.UI.Xaml.Markup.IComponentConnector
    {
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2605")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void Connect(int connectionId, object target) {
            switch(connectionId)
            {
            case 2:
                {
                    this.RootGrid = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Grid>(target);
                    ((global::Microsoft.UI.Xaml.FrameworkElement)this.RootGrid).Loaded += this.RootGrid_Loaded;
                }
                break;
            case 3:
                {
                    this.TitleBar = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Grid>(target);
                }
                break;
            case 4:
                {
                    this.Navigation = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.NavigationView>(target);
                    this.Navigation.SelectionChanged += this.Navigation_SelectionChanged;
                }
                break;
            case 5:
                {
                    this.AssistantButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.AssistantButton).Click += this.AssistantButton_Click;
                    ((global::Microsoft.UI.Xaml.UIElement)this.AssistantButton).Tapped += this.AssistantButton_Tapped;
                }
                break;
            case 6:
                {
                    this.AssistantPanel = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Border>(target);
                }
                break;
            case 7:
                {
                    this.AssistantTourOverlay = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Grid>(target);
                    ((global::Microsoft.UI.Xaml.FrameworkElement)this.AssistantTourOverlay).SizeChanged += this.AssistantTourOverlay_SizeChanged;
                }
                break;
            case 8:
                {
                    this.AssistantTourCanvas = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Canvas>(target);
                }
                break;
            case 9:
                {
                    this.AssistantTourDimTop = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Border>(target);
                }
                break;
            case 10:
                {
                    this.AssistantTourDimLeft = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Border>(target);
                }
                break;
            case 11:
                {
                    this.AssistantTourDimRight = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Border>(target);
                }
                break;
            case 12:
                {
                    this.AssistantTourDimBottom = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Border>(target);
                }
                break;
            case 13:
                {
                    this.AssistantTourTargetHighlight = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Border>(target);
                }
                break;
            case 14:
                {
                    this.AssistantTourPointerLine = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Shapes.Line>(target);
                }
                break;
            case 15:
                {
                    this.AssistantTourTargetBubble = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Border>(target);
                }
                break;
            case 16:
                {
                    this.AssistantTourImage = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Image>(target);
                }
                break;
            case 17:
                {
                    this.AssistantTourCard = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Grid>(target);
                }
                break;
            case 18:
                {
                    this.AssistantTourMessage = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 19:
                {
                    this.AssistantTourProgress = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 20:
                {
                    this.AssistantTourBackButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.AssistantTourBackButton).Click += this.AssistantTourBackButton_Click;
                }
                break;
            case 21:
                {
                    this.AssistantTourSkipButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.AssistantTourSkipButton).Click += this.AssistantTourSkipButton_Click;
                }
                break;
            case 22:
                {
                    this.AssistantTourNextButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.AssistantTourNextButton).Click += this.AssistantTourNextButton_Click;
                }
                break;
            case 23:
                {
                    this.AssistantTourHint = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 24:
                {
                    this.AssistantTourTitle = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 25:
                {
                    this.AssistantTourTargetTitle = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 26:
                {
                    this.AssistantTourTargetText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 27:
                {
                    global::Microsoft.UI.Xaml.Controls.Button element27 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)element27).Click += this.AssistantTourRestartButton_Click;
                }
                break;
            case 28:
                {
                    global::Microsoft.UI.Xaml.Controls.Button element28 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)element28).Click += this.AssistantOpenOverviewButton_Click;
                }
                break;
            case 29:
                {
                    this.AssistantQuestionBox = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBox>(target);
                }
                break;
            case 30:
                {
                    global::Microsoft.UI.Xaml.Controls.Button element30 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)element30).Click += this.AssistantSendButton_Click;
                }
                break;
            case 31:
                {
                    this.AssistantReplyTitle = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 32:
                {
                    this.AssistantReplyText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 33:
                {
                    global::Microsoft.UI.Xaml.Controls.Button element33 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)element33).Click += this.AssistantClosePanel_Click;
                }
                break;
            case 34:
                {
                    this.AssistantPanelImage = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Image>(target);
                }
                break;
            case 35:
                {
                    this.AssistantButtonImage = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Image>(target);
                }
                break;
            case 36:
                {
                    this.LastUpdatedText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 37:
                {
                    this.ScanStatusDot = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Shapes.Ellipse>(target);
                }
                break;
            case 38:
                {
                    this.ScanStatusText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 39:
                {
                    this.OverviewPage = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Grid>(target);
                }
                break;
            case 40:
                {
                    this.HardwarePage = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Grid>(target);
                }
                break;
            case 41:
                {
                    this.PerformancePage = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Grid>(target);
                }
                break;
            case 42:
                {
                    this.PowerPage = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Grid>(target);
                }
                break;
            case 43:
                {
                    this.StoragePage = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Grid>(target);
                }
                break;
            case 44:
                {
                    this.GpuPage = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Grid>(target);
                }
                break;
            case 45:
                {
                    this.PciePage = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Grid>(target);
                }
                break;
            case 46:
                {
                    this.ServicesPage = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Grid>(target);
                }
                break;
            case 47:
                {
                    this.UpdatesPage = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Grid>(target);
                }
                break;
            case 48:
                {
                    this.RepairPage = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Grid>(target);
                }
                break;
            case 49:
                {
                    this.TimelinePage = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Grid>(target);
                }
                break;
            case 50:
                {
                    this.NetworkPage = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Grid>(target);
                }
                break;
            case 51:
                {
                    this.SecurityPage = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Grid>(target);
                }
                break;
            case 52:
                {
                    this.StartupPage = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Grid>(target);
                }
                break;
            case 53:
                {
                    this.ReliabilityPage = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Grid>(target);
                }
                break;
            case 54:
                {
                    this.DumpsPage = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Grid>(target);
                }
                break;
            case 55:
                {
                    this.SupportPage = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Grid>(target);
                }
                break;
            case 56:
                {
                    this.RemotePage = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Grid>(target);
                }
                break;
            case 57:
                {
                    this.PluginsPage = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Grid>(target);
                }
                break;
            case 58:
                {
                    this.AboutPage = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Grid>(target);
                }
                break;
            case 59:
                {
                    this.EventsPage = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Grid>(target);
                }
                break;
            case 60:
                {
                    this.LoadingOverlay = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Grid>(target);
                }
                break;
            case 61:
                {
                    this.StartupAssistantImage = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Image>(target);
                }
                break;
            case 62:
                {
                    this.StartupStepInterfaceStateText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 63:
                {
                    this.StartupStepCollectorsStateText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 64:
                {
                    this.StartupStepModulesStateText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 65:
                {
                    this.StartupProgressBar = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ProgressBar>(target);
                }
                break;
            case 66:
                {
                    this.StartupProgressDetailText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 67:
                {
                    this.LoadingText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 68:
                {
                    this.StartupProgressPercentText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 69:
                {
                    this.EventDetailTitle = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 70:
                {
                    this.EventDetailMeta = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 71:
                {
                    this.EventDetailMessage = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 72:
                {
                    this.EventList = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ListView>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.Selector)this.EventList).SelectionChanged += this.EventList_SelectionChanged;
                }
                break;
            case 75:
                {
                    this.EventSeverityFilter = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ComboBox>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.Selector)this.EventSeverityFilter).SelectionChanged += this.EventFilter_Changed;
                }
                break;
            case 76:
                {
                    this.EventSearchBox = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBox>(target);
                    this.EventSearchBox.TextChanged += this.EventFilter_Changed;
                }
                break;
            case 77:
                {
                    this.EventProgress = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ProgressRing>(target);
                }
                break;
            case 78:
                {
                    this.RefreshEventsButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.RefreshEventsButton).Click += this.RefreshEventsButton_Click;
                }
                break;
            case 79:
                {
                    this.ExportEventsButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.ExportEventsButton).Click += this.ExportEventsButton_Click;
                }
                break;
            case 80:
                {
                    this.CopyEventButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.CopyEventButton).Click += this.CopyEventButton_Click;
                }
                break;
            case 81:
                {
                    this.EventWarningBadge = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 82:
                {
                    this.EventCriticalBadge = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 83:
                {
                    this.AboutOwnershipCard = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Border>(target);
                }
                break;
            case 84:
                {
                    this.AboutRightsCard = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Border>(target);
                }
                break;
            case 85:
                {
                    this.AboutRiskCard = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Border>(target);
                }
                break;
            case 86:
                {
                    this.PluginSummaryGrid = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Grid>(target);
                }
                break;
            case 87:
                {
                    this.PluginStatusText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 88:
                {
                    this.PluginOutputText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 89:
                {
                    this.PluginList = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ListView>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.Selector)this.PluginList).SelectionChanged += this.PluginList_SelectionChanged;
                }
                break;
            case 91:
                {
                    this.PluginWarningText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 92:
                {
                    this.PluginEnabledText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 93:
                {
                    this.PluginCountText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 94:
                {
                    this.PluginSearchPathText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 95:
                {
                    this.PluginProgress = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ProgressRing>(target);
                }
                break;
            case 96:
                {
                    this.RefreshPluginsButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.RefreshPluginsButton).Click += this.RefreshPluginsButton_Click;
                }
                break;
            case 97:
                {
                    this.RunPluginButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.RunPluginButton).Click += this.RunPluginButton_Click;
                }
                break;
            case 98:
                {
                    this.RemoteSummaryGrid = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Grid>(target);
                }
                break;
            case 99:
                {
                    this.RemoteSectionsEmptyText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 100:
                {
                    this.RemoteBundleSectionList = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ListView>(target);
                }
                break;
            case 102:
                {
                    this.RemoteHealthPanel = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Border>(target);
                }
                break;
            case 103:
                {
                    this.RemoteHealthTitleText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 104:
                {
                    this.RemoteHealthDetailsText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 105:
                {
                    this.RemoteHealthActionText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 106:
                {
                    this.RemoteSummaryText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 107:
                {
                    this.RemoteMissingText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 108:
                {
                    this.RemoteMissingMetaText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 109:
                {
                    this.RemoteBundleStatusText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 110:
                {
                    this.RemoteBundleMetaText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 111:
                {
                    this.RemotePackageStatusText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 112:
                {
                    this.RemotePackageMetaText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 113:
                {
                    this.RemoteProgress = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ProgressRing>(target);
                }
                break;
            case 114:
                {
                    this.CreateRemotePackageButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.CreateRemotePackageButton).Click += this.CreateRemotePackageButton_Click;
                }
                break;
            case 115:
                {
                    this.InspectRemoteBundleButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.InspectRemoteBundleButton).Click += this.InspectRemoteBundleButton_Click;
                }
                break;
            case 116:
                {
                    this.SupportBundleOptionsGrid = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Grid>(target);
                }
                break;
            case 117:
                {
                    this.SupportBundleEmptyPanel = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.StackPanel>(target);
                }
                break;
            case 118:
                {
                    this.SupportBundleEntryList = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ListView>(target);
                }
                break;
            case 120:
                {
                    this.SupportBundleStatusText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 121:
                {
                    this.SupportRedactFilePathsCheckBox = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.CheckBox>(target);
                }
                break;
            case 122:
                {
                    this.SupportIncludeCrashDumpSummariesCheckBox = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.CheckBox>(target);
                }
                break;
            case 123:
                {
                    this.SupportIncludeRawLogsCheckBox = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.CheckBox>(target);
                }
                break;
            case 124:
                {
                    this.SupportRedactUserNameCheckBox = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.CheckBox>(target);
                }
                break;
            case 125:
                {
                    this.SupportRedactMachineNameCheckBox = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.CheckBox>(target);
                }
                break;
            case 126:
                {
                    this.SupportRedactSerialNumbersCheckBox = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.CheckBox>(target);
                }
                break;
            case 127:
                {
                    this.SupportRedactIpAddressesCheckBox = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.CheckBox>(target);
                }
                break;
            case 128:
                {
                    this.SupportBundleProgress = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ProgressRing>(target);
                }
                break;
            case 129:
                {
                    this.ExportSupportBundleButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.ExportSupportBundleButton).Click += this.ExportSupportBundleButton_Click;
                }
                break;
            case 130:
                {
                    this.DumpEmptyText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 131:
                {
                    this.DumpList = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ListView>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.Selector)this.DumpList).SelectionChanged += this.DumpList_SelectionChanged;
                }
                break;
            case 133:
                {
                    this.AnalyzeDumpsButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.AnalyzeDumpsButton).Click += this.AnalyzeDumpsButton_Click;
                }
                break;
            case 134:
                {
                    this.DumpDebuggerStatus = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 135:
                {
                    this.DumpProgress = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ProgressRing>(target);
                }
                break;
            case 136:
                {
                    this.RefreshDumpsButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.RefreshDumpsButton).Click += this.RefreshDumpsButton_Click;
                }
                break;
            case 137:
                {
                    this.ExportDumpsButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.ExportDumpsButton).Click += this.ExportDumpsButton_Click;
                }
                break;
            case 138:
                {
                    this.CopyDumpReportButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.CopyDumpReportButton).Click += this.CopyDumpReportButton_Click;
                }
                break;
            case 139:
                {
                    this.OpenDumpFolderButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.OpenDumpFolderButton).Click += this.OpenDumpFolderButton_Click;
                }
                break;
            case 140:
                {
                    this.DumpCountText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 141:
                {
                    this.ReliabilitySummaryGrid = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Grid>(target);
                }
                break;
            case 142:
                {
                    this.ReliabilityTabs = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TabView>(target);
                }
                break;
            case 143:
                {
                    this.ReliabilityFindingsTab = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TabViewItem>(target);
                }
                break;
            case 144:
                {
                    this.ReliabilityRecordsTab = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TabViewItem>(target);
                }
                break;
            case 145:
                {
                    this.ReliabilityRecordList = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ListView>(target);
                }
                break;
            case 148:
                {
                    global::Microsoft.UI.Xaml.Controls.Button element148 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)element148).Click += this.ReliabilityActionButton_Click;
                }
                break;
            case 149:
                {
                    this.ReliabilitySearchBox = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBox>(target);
                    this.ReliabilitySearchBox.TextChanged += this.ReliabilityFilter_Changed;
                }
                break;
            case 150:
                {
                    this.ReliabilitySeverityFilter = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ComboBox>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.Selector)this.ReliabilitySeverityFilter).SelectionChanged += this.ReliabilityFilter_Changed;
                }
                break;
            case 151:
                {
                    this.ReliabilityCategoryFilter = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ComboBox>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.Selector)this.ReliabilityCategoryFilter).SelectionChanged += this.ReliabilityFilter_Changed;
                }
                break;
            case 152:
                {
                    this.ReliabilityDateRangeFilter = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ComboBox>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.Selector)this.ReliabilityDateRangeFilter).SelectionChanged += this.ReliabilityFilter_Changed;
                }
                break;
            case 153:
                {
                    this.ReliabilityRecordCountText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 154:
                {
                    this.ReliabilityFindingList = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ListView>(target);
                }
                break;
            case 156:
                {
                    this.ReliabilityOverallText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 157:
                {
                    this.ReliabilityWarningText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 158:
                {
                    this.ReliabilityUpdateText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 159:
                {
                    this.ReliabilityAppFailureText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 160:
                {
                    this.ReliabilityCriticalText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 161:
                {
                    this.ReliabilityScoreText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 162:
                {
                    this.ReliabilityScoreMetaText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 163:
                {
                    this.ReliabilityProgress = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ProgressRing>(target);
                }
                break;
            case 164:
                {
                    this.RefreshReliabilityButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.RefreshReliabilityButton).Click += this.RefreshReliabilityButton_Click;
                }
                break;
            case 165:
                {
                    this.StartupSummaryGrid = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Grid>(target);
                }
                break;
            case 166:
                {
                    this.StartupTabs = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TabView>(target);
                }
                break;
            case 167:
                {
                    this.StartupFindingsTab = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TabViewItem>(target);
                }
                break;
            case 168:
                {
                    this.StartupEntriesTab = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TabViewItem>(target);
                }
                break;
            case 169:
                {
                    this.StartupEntryList = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ListView>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.Selector)this.StartupEntryList).SelectionChanged += this.StartupEntryList_SelectionChanged;
                }
                break;
            case 171:
                {
                    this.StartupFindingList = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ListView>(target);
                }
                break;
            case 173:
                {
                    this.StartupOverallText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 174:
                {
                    this.StartupWarningText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 175:
                {
                    this.StartupBrokenText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 176:
                {
                    this.StartupHighImpactText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 177:
                {
                    this.StartupDisabledText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 178:
                {
                    this.StartupEnabledText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 179:
                {
                    this.StartupProgress = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ProgressRing>(target);
                }
                break;
            case 180:
                {
                    this.RefreshStartupButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.RefreshStartupButton).Click += this.RefreshStartupButton_Click;
                }
                break;
            case 181:
                {
                    this.EnableStartupEntryButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.EnableStartupEntryButton).Click += this.EnableStartupEntryButton_Click;
                }
                break;
            case 182:
                {
                    this.DisableStartupEntryButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.DisableStartupEntryButton).Click += this.DisableStartupEntryButton_Click;
                }
                break;
            case 183:
                {
                    this.CopyStartupCommandButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.CopyStartupCommandButton).Click += this.CopyStartupCommandButton_Click;
                }
                break;
            case 184:
                {
                    this.OpenStartupFileButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.OpenStartupFileButton).Click += this.OpenStartupFileButton_Click;
                }
                break;
            case 185:
                {
                    this.SecuritySummaryGrid = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Grid>(target);
                }
                break;
            case 186:
                {
                    this.SecurityTabs = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TabView>(target);
                }
                break;
            case 187:
                {
                    this.SecurityFindingsTab = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TabViewItem>(target);
                }
                break;
            case 188:
                {
                    this.SecurityBitLockerTab = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TabViewItem>(target);
                }
                break;
            case 189:
                {
                    this.SecurityActionsTab = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TabViewItem>(target);
                }
                break;
            case 190:
                {
                    this.SecurityActionResultText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 191:
                {
                    this.SecurityActionResultTitle = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 192:
                {
                    this.SecurityActionResultMeta = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 193:
                {
                    this.SecurityActionList = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ListView>(target);
                }
                break;
            case 195:
                {
                    global::Microsoft.UI.Xaml.Controls.Button element195 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)element195).Click += this.SecurityActionButton_Click;
                }
                break;
            case 196:
                {
                    this.SecurityActionSearchBox = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBox>(target);
                    this.SecurityActionSearchBox.TextChanged += this.SecurityActionFilter_Changed;
                }
                break;
            case 197:
                {
                    this.SecurityActionCategoryFilter = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ComboBox>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.Selector)this.SecurityActionCategoryFilter).SelectionChanged += this.SecurityActionFilter_Changed;
                }
                break;
            case 198:
                {
                    this.SecurityActionRiskFilter = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ComboBox>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.Selector)this.SecurityActionRiskFilter).SelectionChanged += this.SecurityActionFilter_Changed;
                }
                break;
            case 199:
                {
                    this.SecurityBitLockerList = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ListView>(target);
                }
                break;
            case 201:
                {
                    this.SecurityWarningText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 202:
                {
                    this.SecurityFindingList = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ListView>(target);
                }
                break;
            case 204:
                {
                    this.SecurityDeviceGuardText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 205:
                {
                    this.SecurityUpdateText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 206:
                {
                    this.SecurityBitLockerText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 207:
                {
                    this.SecurityUacText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 208:
                {
                    this.SecurityUacMetaText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 209:
                {
                    this.SecurityFirewallText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 210:
                {
                    this.SecurityDefenderText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 211:
                {
                    this.SecurityDefenderMetaText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 212:
                {
                    this.SecurityTpmText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 213:
                {
                    this.SecuritySecureBootText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 214:
                {
                    this.SecurityOverallStatusText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 215:
                {
                    this.SecurityIssueCountText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 216:
                {
                    this.SecurityProgress = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ProgressRing>(target);
                }
                break;
            case 217:
                {
                    this.RefreshSecurityButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.RefreshSecurityButton).Click += this.RefreshSecurityButton_Click;
                }
                break;
            case 218:
                {
                    this.NetworkSummaryGrid = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Grid>(target);
                }
                break;
            case 219:
                {
                    this.NetworkTabs = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TabView>(target);
                }
                break;
            case 220:
                {
                    this.NetworkRepairToolsTab = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TabViewItem>(target);
                }
                break;
            case 221:
                {
                    this.NetworkAdaptersTab = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TabViewItem>(target);
                }
                break;
            case 222:
                {
                    this.NetworkLocalDeviceList = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ListView>(target);
                }
                break;
            case 224:
                {
                    this.NetworkPortList = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ListView>(target);
                }
                break;
            case 226:
                {
                    this.NetworkTraceList = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ListView>(target);
                }
                break;
            case 228:
                {
                    this.NetworkRouteList = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ListView>(target);
                }
                break;
            case 230:
                {
                    this.NetworkAdapterList = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ListView>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.Selector)this.NetworkAdapterList).SelectionChanged += this.NetworkAdapterList_SelectionChanged;
                }
                break;
            case 232:
                {
                    this.NetworkPrimaryDnsBox = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBox>(target);
                }
                break;
            case 233:
                {
                    this.NetworkSecondaryDnsBox = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBox>(target);
                }
                break;
            case 234:
                {
                    this.SetManualDnsButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.SetManualDnsButton).Click += this.SetManualDnsButton_Click;
                }
                break;
            case 235:
                {
                    this.SetDnsDhcpButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.SetDnsDhcpButton).Click += this.SetDnsDhcpButton_Click;
                }
                break;
            case 236:
                {
                    this.NetworkIpv4AddressBox = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBox>(target);
                }
                break;
            case 237:
                {
                    this.NetworkIpv4SubnetMaskBox = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBox>(target);
                }
                break;
            case 238:
                {
                    this.NetworkIpv4GatewayBox = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBox>(target);
                }
                break;
            case 239:
                {
                    this.SetStaticIpv4Button = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.SetStaticIpv4Button).Click += this.SetStaticIpv4Button_Click;
                }
                break;
            case 240:
                {
                    this.SetIpv4DhcpButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.SetIpv4DhcpButton).Click += this.SetIpv4DhcpButton_Click;
                }
                break;
            case 241:
                {
                    this.RenewAdapterDhcpButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.RenewAdapterDhcpButton).Click += this.RenewAdapterDhcpButton_Click;
                }
                break;
            case 242:
                {
                    this.ToggleNetworkAdapterButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.ToggleNetworkAdapterButton).Click += this.ToggleNetworkAdapterButton_Click;
                }
                break;
            case 243:
                {
                    this.ToggleNetworkAdapterButtonText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 244:
                {
                    this.NetworkSelectedAdapterText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 245:
                {
                    this.NetworkRepairActionsPanel = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.StackPanel>(target);
                }
                break;
            case 246:
                {
                    this.NetworkRepairResultText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 247:
                {
                    this.NetworkFirewallDetailsText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 248:
                {
                    this.ToggleDomainFirewallButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.ToggleDomainFirewallButton).Click += this.ToggleFirewallProfileButton_Click;
                }
                break;
            case 249:
                {
                    this.TogglePrivateFirewallButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.TogglePrivateFirewallButton).Click += this.ToggleFirewallProfileButton_Click;
                }
                break;
            case 250:
                {
                    this.TogglePublicFirewallButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.TogglePublicFirewallButton).Click += this.ToggleFirewallProfileButton_Click;
                }
                break;
            case 251:
                {
                    this.EnableAllFirewallProfilesButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.EnableAllFirewallProfilesButton).Click += this.EnableAllFirewallProfilesButton_Click;
                }
                break;
            case 252:
                {
                    this.TogglePublicFirewallButtonText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 253:
                {
                    this.TogglePrivateFirewallButtonText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 254:
                {
                    this.ToggleDomainFirewallButtonText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 255:
                {
                    this.NetworkProxyServerBox = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBox>(target);
                }
                break;
            case 256:
                {
                    this.SaveManualProxyButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.SaveManualProxyButton).Click += this.SaveManualProxyButton_Click;
                }
                break;
            case 257:
                {
                    this.DisableManualProxyButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.DisableManualProxyButton).Click += this.DisableManualProxyButton_Click;
                }
                break;
            case 258:
                {
                    this.ToggleProxyAutoDetectButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.ToggleProxyAutoDetectButton).Click += this.ToggleProxyAutoDetectButton_Click;
                }
                break;
            case 259:
                {
                    this.ClearUserProxyButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.ClearUserProxyButton).Click += this.ClearUserProxyButton_Click;
                }
                break;
            case 260:
                {
                    this.ToggleProxyAutoDetectButtonText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 261:
                {
                    this.NetworkProxyDetailsText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 262:
                {
                    global::Microsoft.UI.Xaml.Controls.Button element262 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)element262).Click += this.NetworkRepairButton_Click;
                }
                break;
            case 263:
                {
                    global::Microsoft.UI.Xaml.Controls.Button element263 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)element263).Click += this.NetworkRepairButton_Click;
                }
                break;
            case 264:
                {
                    global::Microsoft.UI.Xaml.Controls.Button element264 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)element264).Click += this.NetworkRepairButton_Click;
                }
                break;
            case 265:
                {
                    global::Microsoft.UI.Xaml.Controls.Button element265 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)element265).Click += this.NetworkRepairButton_Click;
                }
                break;
            case 266:
                {
                    global::Microsoft.UI.Xaml.Controls.Button element266 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)element266).Click += this.NetworkRepairButton_Click;
                }
                break;
            case 267:
                {
                    global::Microsoft.UI.Xaml.Controls.Button element267 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)element267).Click += this.NetworkRepairButton_Click;
                }
                break;
            case 268:
                {
                    this.NetworkWarningText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 269:
                {
                    this.NetworkFirewallText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 270:
                {
                    this.NetworkVpnText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 271:
                {
                    this.NetworkProxyText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 272:
                {
                    this.NetworkPublicIpText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 273:
                {
                    this.NetworkDnsStatusText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 274:
                {
                    this.NetworkPacketLossText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 275:
                {
                    this.NetworkPingText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 276:
                {
                    this.NetworkUpCountText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 277:
                {
                    this.NetworkAdapterCountText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 278:
                {
                    this.NetworkProgress = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ProgressRing>(target);
                }
                break;
            case 279:
                {
                    this.RefreshNetworkButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.RefreshNetworkButton).Click += this.RefreshNetworkButton_Click;
                }
                break;
            case 280:
                {
                    this.TimelineSummaryGrid = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Grid>(target);
                }
                break;
            case 281:
                {
                    this.TimelineEventList = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ListView>(target);
                }
                break;
            case 284:
                {
                    this.TimelineInsightList = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ListView>(target);
                }
                break;
            case 286:
                {
                    this.TimelineWarningText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 287:
                {
                    this.TimelineWindowText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 288:
                {
                    this.TimelineEventCountText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 289:
                {
                    this.TimelineInsightCountText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 290:
                {
                    this.TimelineProgress = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ProgressRing>(target);
                }
                break;
            case 291:
                {
                    this.RefreshTimelineButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.RefreshTimelineButton).Click += this.RefreshTimelineButton_Click;
                }
                break;
            case 292:
                {
                    this.RepairSummaryGrid = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Grid>(target);
                }
                break;
            case 293:
                {
                    this.RepairResultText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 294:
                {
                    this.RepairResultTitle = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 295:
                {
                    this.RepairResultMeta = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 296:
                {
                    global::Microsoft.UI.Xaml.Controls.Button element296 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)element296).Click += this.RepairActionButton_Click;
                }
                break;
            case 297:
                {
                    global::Microsoft.UI.Xaml.Controls.Button element297 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)element297).Click += this.RepairActionButton_Click;
                }
                break;
            case 298:
                {
                    global::Microsoft.UI.Xaml.Controls.Button element298 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)element298).Click += this.RepairActionButton_Click;
                }
                break;
            case 299:
                {
                    global::Microsoft.UI.Xaml.Controls.Button element299 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)element299).Click += this.RepairActionButton_Click;
                }
                break;
            case 300:
                {
                    global::Microsoft.UI.Xaml.Controls.Button element300 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)element300).Click += this.RepairActionButton_Click;
                }
                break;
            case 301:
                {
                    global::Microsoft.UI.Xaml.Controls.Button element301 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)element301).Click += this.RepairActionButton_Click;
                }
                break;
            case 302:
                {
                    global::Microsoft.UI.Xaml.Controls.Button element302 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)element302).Click += this.RepairActionButton_Click;
                }
                break;
            case 303:
                {
                    global::Microsoft.UI.Xaml.Controls.Button element303 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)element303).Click += this.RepairActionButton_Click;
                }
                break;
            case 304:
                {
                    global::Microsoft.UI.Xaml.Controls.Button element304 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)element304).Click += this.RepairActionButton_Click;
                }
                break;
            case 305:
                {
                    global::Microsoft.UI.Xaml.Controls.Button element305 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)element305).Click += this.RepairActionButton_Click;
                }
                break;
            case 306:
                {
                    global::Microsoft.UI.Xaml.Controls.Button element306 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)element306).Click += this.RepairActionButton_Click;
                }
                break;
            case 307:
                {
                    this.RepairActionList = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ListView>(target);
                }
                break;
            case 309:
                {
                    global::Microsoft.UI.Xaml.Controls.Button element309 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)element309).Click += this.RepairActionButton_Click;
                }
                break;
            case 310:
                {
                    this.RepairSearchBox = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBox>(target);
                    this.RepairSearchBox.TextChanged += this.RepairActionFilter_Changed;
                }
                break;
            case 311:
                {
                    this.RepairCategoryFilter = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ComboBox>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.Selector)this.RepairCategoryFilter).SelectionChanged += this.RepairActionFilter_Changed;
                }
                break;
            case 312:
                {
                    this.RepairRiskFilter = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ComboBox>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.Selector)this.RepairRiskFilter).SelectionChanged += this.RepairActionFilter_Changed;
                }
                break;
            case 313:
                {
                    this.RepairLastResultText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 314:
                {
                    this.RepairLastResultMetaText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 315:
                {
                    this.RepairDismStatusText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 316:
                {
                    this.RepairDismMetaText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 317:
                {
                    this.RepairCbsStatusText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 318:
                {
                    this.RepairCbsMetaText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 319:
                {
                    this.RepairAdminStatusText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 320:
                {
                    this.RepairAdminMetaText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 321:
                {
                    this.RepairProgress = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ProgressRing>(target);
                }
                break;
            case 322:
                {
                    this.RefreshRepairStatusButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.RefreshRepairStatusButton).Click += this.RefreshRepairStatusButton_Click;
                }
                break;
            case 325:
                {
                    global::Microsoft.UI.Xaml.Controls.CheckBox element325 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.CheckBox>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ToggleButton)element325).Checked += this.UpdateSelection_Changed;
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ToggleButton)element325).Unchecked += this.UpdateSelection_Changed;
                }
                break;
            case 326:
                {
                    global::Microsoft.UI.Xaml.Controls.Button element326 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)element326).Click += this.UpdateDetailsButton_Click;
                }
                break;
            case 327:
                {
                    this.UpdateSummaryGrid = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Grid>(target);
                }
                break;
            case 328:
                {
                    this.UpdateErrorPanel = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Border>(target);
                }
                break;
            case 329:
                {
                    this.UpdateTabs = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TabView>(target);
                    this.UpdateTabs.SelectionChanged += this.UpdateTabs_SelectionChanged;
                }
                break;
            case 330:
                {
                    this.UpdateSettingsTab = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TabViewItem>(target);
                }
                break;
            case 331:
                {
                    this.UpdateSettingsStatus = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.InfoBar>(target);
                }
                break;
            case 332:
                {
                    this.UpdateAutomaticBehaviorCard = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Border>(target);
                }
                break;
            case 333:
                {
                    global::Microsoft.UI.Xaml.Controls.Button element333 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)element333).Click += this.ScheduleUpdateRestartButton_Click;
                }
                break;
            case 334:
                {
                    global::Microsoft.UI.Xaml.Controls.Button element334 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)element334).Click += this.CancelUpdateRestartButton_Click;
                }
                break;
            case 335:
                {
                    this.UpdateRestartDate = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.DatePicker>(target);
                }
                break;
            case 336:
                {
                    this.UpdateRestartTime = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TimePicker>(target);
                }
                break;
            case 337:
                {
                    global::Microsoft.UI.Xaml.Controls.Button element337 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)element337).Click += this.PauseUpdatesButton_Click;
                }
                break;
            case 338:
                {
                    global::Microsoft.UI.Xaml.Controls.Button element338 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)element338).Click += this.ResumeUpdatesButton_Click;
                }
                break;
            case 339:
                {
                    this.AutoRestartDeadlinePolicy = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ComboBox>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.Selector)this.AutoRestartDeadlinePolicy).SelectionChanged += this.UpdateAutoRestartDeadlinePolicyControl_Changed;
                }
                break;
            case 340:
                {
                    this.SaveAutoRestartDeadlinePolicyButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.SaveAutoRestartDeadlinePolicyButton).Click += this.SaveAutoRestartDeadlinePolicyButton_Click;
                }
                break;
            case 341:
                {
                    this.ResetAutoRestartDeadlinePolicyButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.ResetAutoRestartDeadlinePolicyButton).Click += this.ResetAutoRestartDeadlinePolicyButton_Click;
                }
                break;
            case 342:
                {
                    this.AutoRestartDeadlinePolicySummaryText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 343:
                {
                    this.AutoRestartQualityDeadlineDays = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.NumberBox>(target);
                }
                break;
            case 344:
                {
                    this.AutoRestartFeatureDeadlineDays = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.NumberBox>(target);
                }
                break;
            case 345:
                {
                    this.EngagedRestartPolicy = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ComboBox>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.Selector)this.EngagedRestartPolicy).SelectionChanged += this.UpdateEngagedRestartPolicyControl_Changed;
                }
                break;
            case 346:
                {
                    this.SaveEngagedRestartPolicyButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.SaveEngagedRestartPolicyButton).Click += this.SaveEngagedRestartPolicyButton_Click;
                }
                break;
            case 347:
                {
                    this.ResetEngagedRestartPolicyButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.ResetEngagedRestartPolicyButton).Click += this.ResetEngagedRestartPolicyButton_Click;
                }
                break;
            case 348:
                {
                    this.EngagedRestartPolicySummaryText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 349:
                {
                    this.FeatureEngagedTransitionDays = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.NumberBox>(target);
                }
                break;
            case 350:
                {
                    this.FeatureEngagedSnoozeDays = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.NumberBox>(target);
                }
                break;
            case 351:
                {
                    this.FeatureEngagedDeadlineDays = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.NumberBox>(target);
                }
                break;
            case 352:
                {
                    this.QualityEngagedTransitionDays = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.NumberBox>(target);
                }
                break;
            case 353:
                {
                    this.QualityEngagedSnoozeDays = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.NumberBox>(target);
                }
                break;
            case 354:
                {
                    this.QualityEngagedDeadlineDays = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.NumberBox>(target);
                }
                break;
            case 355:
                {
                    this.DisableAutoRestartNotificationsPolicy = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ComboBox>(target);
                }
                break;
            case 356:
                {
                    this.SaveRestartNotificationPolicyButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.SaveRestartNotificationPolicyButton).Click += this.SaveRestartNotificationPolicyButton_Click;
                }
                break;
            case 357:
                {
                    this.ResetRestartNotificationPolicyButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.ResetRestartNotificationPolicyButton).Click += this.ResetRestartNotificationPolicyButton_Click;
                }
                break;
            case 358:
                {
                    this.RestartNotificationPolicySummaryText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 359:
                {
                    this.ConfigureRestartWarningSchedule = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.CheckBox>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ToggleButton)this.ConfigureRestartWarningSchedule).Checked += this.UpdateRestartNotificationPolicyControl_Changed;
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ToggleButton)this.ConfigureRestartWarningSchedule).Unchecked += this.UpdateRestartNotificationPolicyControl_Changed;
                }
                break;
            case 360:
                {
                    this.ScheduleRestartWarningHours = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ComboBox>(target);
                }
                break;
            case 361:
                {
                    this.ScheduleImminentRestartWarningMinutes = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ComboBox>(target);
                }
                break;
            case 362:
                {
                    this.RequiredRestartDismissalPolicy = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ComboBox>(target);
                }
                break;
            case 363:
                {
                    this.AutoRestartNotificationSchedulePolicy = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ComboBox>(target);
                }
                break;
            case 364:
                {
                    this.RescheduleWaitPolicy = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ComboBox>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.Selector)this.RescheduleWaitPolicy).SelectionChanged += this.UpdateRestartNotificationPolicyControl_Changed;
                }
                break;
            case 365:
                {
                    this.RescheduleWaitMinutes = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.NumberBox>(target);
                }
                break;
            case 366:
                {
                    this.RebootWarningPolicy = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ComboBox>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.Selector)this.RebootWarningPolicy).SelectionChanged += this.UpdateRestartNotificationPolicyControl_Changed;
                }
                break;
            case 367:
                {
                    this.RebootWarningMinutes = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.NumberBox>(target);
                }
                break;
            case 368:
                {
                    this.RebootRelaunchPolicy = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ComboBox>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.Selector)this.RebootRelaunchPolicy).SelectionChanged += this.UpdateRestartNotificationPolicyControl_Changed;
                }
                break;
            case 369:
                {
                    this.RebootRelaunchMinutes = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.NumberBox>(target);
                }
                break;
            case 370:
                {
                    this.AlwaysAutoRebootPolicy = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ComboBox>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.Selector)this.AlwaysAutoRebootPolicy).SelectionChanged += this.UpdateRestartNotificationPolicyControl_Changed;
                }
                break;
            case 371:
                {
                    this.AlwaysAutoRebootMinutes = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.NumberBox>(target);
                }
                break;
            case 372:
                {
                    this.ConfigureUpdateActiveHours = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.CheckBox>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ToggleButton)this.ConfigureUpdateActiveHours).Checked += this.UpdatePolicyControl_Changed;
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ToggleButton)this.ConfigureUpdateActiveHours).Unchecked += this.UpdatePolicyControl_Changed;
                }
                break;
            case 373:
                {
                    this.OptionalContentPolicy = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ComboBox>(target);
                }
                break;
            case 374:
                {
                    this.MeteredDownloadPolicy = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ComboBox>(target);
                }
                break;
            case 375:
                {
                    this.UpdateNotificationLevelPolicy = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ComboBox>(target);
                }
                break;
            case 376:
                {
                    this.TemporaryEnterpriseFeatureControlPolicy = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ComboBox>(target);
                }
                break;
            case 377:
                {
                    global::Microsoft.UI.Xaml.Controls.Button element377 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)element377).Click += this.SaveUpdatePolicyButton_Click;
                }
                break;
            case 378:
                {
                    global::Microsoft.UI.Xaml.Controls.Button element378 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)element378).Click += this.ResetUpdatePolicyButton_Click;
                }
                break;
            case 379:
                {
                    this.ConfigureFeaturePauseStart = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.CheckBox>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ToggleButton)this.ConfigureFeaturePauseStart).Checked += this.UpdatePolicyControl_Changed;
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ToggleButton)this.ConfigureFeaturePauseStart).Unchecked += this.UpdatePolicyControl_Changed;
                }
                break;
            case 380:
                {
                    this.FeaturePauseStartDate = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.DatePicker>(target);
                }
                break;
            case 381:
                {
                    this.ConfigureQualityPauseStart = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.CheckBox>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ToggleButton)this.ConfigureQualityPauseStart).Checked += this.UpdatePolicyControl_Changed;
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ToggleButton)this.ConfigureQualityPauseStart).Unchecked += this.UpdatePolicyControl_Changed;
                }
                break;
            case 382:
                {
                    this.QualityPauseStartDate = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.DatePicker>(target);
                }
                break;
            case 383:
                {
                    this.ConfigureFeatureDeferral = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.CheckBox>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ToggleButton)this.ConfigureFeatureDeferral).Checked += this.UpdatePolicyControl_Changed;
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ToggleButton)this.ConfigureFeatureDeferral).Unchecked += this.UpdatePolicyControl_Changed;
                }
                break;
            case 384:
                {
                    this.FeatureDeferralDays = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.NumberBox>(target);
                }
                break;
            case 385:
                {
                    this.ConfigureQualityDeferral = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.CheckBox>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ToggleButton)this.ConfigureQualityDeferral).Checked += this.UpdatePolicyControl_Changed;
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ToggleButton)this.ConfigureQualityDeferral).Unchecked += this.UpdatePolicyControl_Changed;
                }
                break;
            case 386:
                {
                    this.QualityDeferralDays = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.NumberBox>(target);
                }
                break;
            case 387:
                {
                    this.ConfigureFeatureDeadline = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.CheckBox>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ToggleButton)this.ConfigureFeatureDeadline).Checked += this.UpdatePolicyControl_Changed;
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ToggleButton)this.ConfigureFeatureDeadline).Unchecked += this.UpdatePolicyControl_Changed;
                }
                break;
            case 388:
                {
                    this.FeatureDeadlineNoAutoReboot = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.CheckBox>(target);
                }
                break;
            case 389:
                {
                    this.FeatureDeadlineDays = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.NumberBox>(target);
                }
                break;
            case 390:
                {
                    this.FeatureDeadlineGraceDays = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.NumberBox>(target);
                }
                break;
            case 391:
                {
                    this.ConfigureQualityDeadline = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.CheckBox>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ToggleButton)this.ConfigureQualityDeadline).Checked += this.UpdatePolicyControl_Changed;
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ToggleButton)this.ConfigureQualityDeadline).Unchecked += this.UpdatePolicyControl_Changed;
                }
                break;
            case 392:
                {
                    this.QualityDeadlineNoAutoReboot = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.CheckBox>(target);
                }
                break;
            case 393:
                {
                    this.QualityDeadlineDays = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.NumberBox>(target);
                }
                break;
            case 394:
                {
                    this.QualityDeadlineGraceDays = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.NumberBox>(target);
                }
                break;
            case 395:
                {
                    this.PreviewBuildsPolicy = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ComboBox>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.Selector)this.PreviewBuildsPolicy).SelectionChanged += this.UpdatePolicySelection_Changed;
                }
                break;
            case 396:
                {
                    this.BranchReadinessLevelPolicy = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ComboBox>(target);
                }
                break;
            case 397:
                {
                    this.DisableSafeguardsPolicy = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ComboBox>(target);
                }
                break;
            case 398:
                {
                    this.ConfigureTargetRelease = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.CheckBox>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ToggleButton)this.ConfigureTargetRelease).Checked += this.UpdatePolicyControl_Changed;
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ToggleButton)this.ConfigureTargetRelease).Unchecked += this.UpdatePolicyControl_Changed;
                }
                break;
            case 399:
                {
                    this.TargetUpdateProductVersion = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBox>(target);
                }
                break;
            case 400:
                {
                    this.TargetUpdateReleaseVersion = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBox>(target);
                }
                break;
            case 401:
                {
                    this.MicrosoftUpdateServicePolicy = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ComboBox>(target);
                }
                break;
            case 402:
                {
                    this.ScheduledInstallEveryWeekPolicy = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.CheckBox>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ToggleButton)this.ScheduledInstallEveryWeekPolicy).Checked += this.UpdatePolicyControl_Changed;
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ToggleButton)this.ScheduledInstallEveryWeekPolicy).Unchecked += this.UpdatePolicyControl_Changed;
                }
                break;
            case 403:
                {
                    this.ScheduledInstallFirstWeekPolicy = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.CheckBox>(target);
                }
                break;
            case 404:
                {
                    this.ScheduledInstallSecondWeekPolicy = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.CheckBox>(target);
                }
                break;
            case 405:
                {
                    this.ScheduledInstallThirdWeekPolicy = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.CheckBox>(target);
                }
                break;
            case 406:
                {
                    this.ScheduledInstallFourthWeekPolicy = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.CheckBox>(target);
                }
                break;
            case 407:
                {
                    this.AutomaticUpdatePolicy = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ComboBox>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.Selector)this.AutomaticUpdatePolicy).SelectionChanged += this.UpdatePolicySelection_Changed;
                }
                break;
            case 408:
                {
                    this.ScheduledInstallDayPolicy = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ComboBox>(target);
                }
                break;
            case 409:
                {
                    this.ScheduledInstallTimePolicy = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.NumberBox>(target);
                }
                break;
            case 410:
                {
                    this.NotificationActiveHoursOnlyPolicy = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ComboBox>(target);
                }
                break;
            case 411:
                {
                    this.EduRestartPolicy = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ComboBox>(target);
                }
                break;
            case 412:
                {
                    this.PauseUpdatesAccessPolicy = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ComboBox>(target);
                }
                break;
            case 413:
                {
                    this.WindowsUpdateUxAccessPolicy = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ComboBox>(target);
                }
                break;
            case 414:
                {
                    this.DriverUpdatePolicy = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ComboBox>(target);
                }
                break;
            case 415:
                {
                    this.SignedInRestartPolicy = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ComboBox>(target);
                }
                break;
            case 416:
                {
                    this.ConfigureActiveHoursMaxRange = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.CheckBox>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ToggleButton)this.ConfigureActiveHoursMaxRange).Checked += this.UpdatePolicyControl_Changed;
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ToggleButton)this.ConfigureActiveHoursMaxRange).Unchecked += this.UpdatePolicyControl_Changed;
                }
                break;
            case 417:
                {
                    this.ActiveHoursMaxRangePolicy = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.NumberBox>(target);
                }
                break;
            case 418:
                {
                    this.UpdateActiveHoursStart = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.NumberBox>(target);
                }
                break;
            case 419:
                {
                    this.UpdateActiveHoursEnd = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.NumberBox>(target);
                }
                break;
            case 420:
                {
                    this.ResetUpdateComponentsButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.ResetUpdateComponentsButton).Click += this.ResetUpdateComponentsButton_Click;
                }
                break;
            case 421:
                {
                    this.UpdateServiceHealthList = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ItemsControl>(target);
                }
                break;
            case 423:
                {
                    this.RecheckUpdateServicesButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.RecheckUpdateServicesButton).Click += this.RecheckUpdateServicesButton_Click;
                }
                break;
            case 424:
                {
                    this.RepairUpdateServicesButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.RepairUpdateServicesButton).Click += this.RepairUpdateServicesButton_Click;
                }
                break;
            case 425:
                {
                    this.MaintenanceWindowSupportText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 426:
                {
                    this.ConfigureMaintenanceWindowPolicy = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.CheckBox>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ToggleButton)this.ConfigureMaintenanceWindowPolicy).Checked += this.UpdateMaintenanceWindowPolicyControl_Changed;
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ToggleButton)this.ConfigureMaintenanceWindowPolicy).Unchecked += this.UpdateMaintenanceWindowPolicyControl_Changed;
                }
                break;
            case 427:
                {
                    this.MaintenanceWindowEnabledSwitch = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ToggleSwitch>(target);
                    this.MaintenanceWindowEnabledSwitch.Toggled += this.UpdateMaintenanceWindowPolicyControl_Changed;
                }
                break;
            case 428:
                {
                    this.SaveMaintenanceWindowPolicyButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.SaveMaintenanceWindowPolicyButton).Click += this.SaveMaintenanceWindowPolicyButton_Click;
                }
                break;
            case 429:
                {
                    this.ResetMaintenanceWindowPolicyButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.ResetMaintenanceWindowPolicyButton).Click += this.ResetMaintenanceWindowPolicyButton_Click;
                }
                break;
            case 430:
                {
                    this.MaintenanceWindowSummaryText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 431:
                {
                    this.MaintenanceWindowMonthlySchedule = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ComboBox>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.Selector)this.MaintenanceWindowMonthlySchedule).SelectionChanged += this.UpdateMaintenanceWindowPolicySelection_Changed;
                }
                break;
            case 432:
                {
                    this.MaintenanceWindowMonthlyDay = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.NumberBox>(target);
                }
                break;
            case 433:
                {
                    this.MaintenanceWindowMonthlyOccurrence = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ComboBox>(target);
                }
                break;
            case 434:
                {
                    this.MaintenanceWindowMonthlyDayOfWeek = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ComboBox>(target);
                }
                break;
            case 435:
                {
                    this.MaintenanceWindowWeeklySunday = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.CheckBox>(target);
                }
                break;
            case 436:
                {
                    this.MaintenanceWindowWeeklyMonday = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.CheckBox>(target);
                }
                break;
            case 437:
                {
                    this.MaintenanceWindowWeeklyTuesday = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.CheckBox>(target);
                }
                break;
            case 438:
                {
                    this.MaintenanceWindowWeeklyWednesday = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.CheckBox>(target);
                }
                break;
            case 439:
                {
                    this.MaintenanceWindowWeeklyThursday = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.CheckBox>(target);
                }
                break;
            case 440:
                {
                    this.MaintenanceWindowWeeklyFriday = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.CheckBox>(target);
                }
                break;
            case 441:
                {
                    this.MaintenanceWindowWeeklySaturday = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.CheckBox>(target);
                }
                break;
            case 442:
                {
                    this.MaintenanceWindowUpdateActions = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ComboBox>(target);
                }
                break;
            case 443:
                {
                    this.MaintenanceWindowRepeatSchedule = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ComboBox>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.Selector)this.MaintenanceWindowRepeatSchedule).SelectionChanged += this.UpdateMaintenanceWindowPolicySelection_Changed;
                }
                break;
            case 444:
                {
                    this.MaintenanceWindowStartDate = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.DatePicker>(target);
                }
                break;
            case 445:
                {
                    this.MaintenanceWindowStartTime = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TimePicker>(target);
                }
                break;
            case 446:
                {
                    this.MaintenanceWindowDurationHours = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.NumberBox>(target);
                }
                break;
            case 447:
                {
                    this.MaintenanceWakePolicy = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ComboBox>(target);
                }
                break;
            case 448:
                {
                    this.SaveMaintenanceWakePolicyButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.SaveMaintenanceWakePolicyButton).Click += this.SaveMaintenanceWakePolicyButton_Click;
                }
                break;
            case 449:
                {
                    this.ResetMaintenanceWakePolicyButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.ResetMaintenanceWakePolicyButton).Click += this.ResetMaintenanceWakePolicyButton_Click;
                }
                break;
            case 450:
                {
                    this.MaintenanceWakePolicySummaryText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 451:
                {
                    this.DeliveryOptimizationMode = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ComboBox>(target);
                }
                break;
            case 452:
                {
                    this.SaveDeliveryOptimizationButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.SaveDeliveryOptimizationButton).Click += this.SaveDeliveryOptimizationButton_Click;
                }
                break;
            case 453:
                {
                    this.ResetDeliveryOptimizationButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.ResetDeliveryOptimizationButton).Click += this.ResetDeliveryOptimizationButton_Click;
                }
                break;
            case 454:
                {
                    this.DeliveryOptimizationSummaryText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 455:
                {
                    this.ConfigureWsusServerPolicy = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.CheckBox>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ToggleButton)this.ConfigureWsusServerPolicy).Checked += this.UpdateServerPolicyControl_Changed;
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ToggleButton)this.ConfigureWsusServerPolicy).Unchecked += this.UpdateServerPolicyControl_Changed;
                }
                break;
            case 456:
                {
                    this.WsusAlternateServerTextBox = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBox>(target);
                }
                break;
            case 457:
                {
                    this.ConfigureUpdateClassSourcePolicy = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.CheckBox>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ToggleButton)this.ConfigureUpdateClassSourcePolicy).Checked += this.UpdateServerPolicyControl_Changed;
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ToggleButton)this.ConfigureUpdateClassSourcePolicy).Unchecked += this.UpdateServerPolicyControl_Changed;
                }
                break;
            case 458:
                {
                    this.SaveUpdateServerPolicyButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.SaveUpdateServerPolicyButton).Click += this.SaveUpdateServerPolicyButton_Click;
                }
                break;
            case 459:
                {
                    this.ResetUpdateServerPolicyButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.ResetUpdateServerPolicyButton).Click += this.ResetUpdateServerPolicyButton_Click;
                }
                break;
            case 460:
                {
                    this.UpdateServerPolicySummaryText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 461:
                {
                    this.ConfigureDetectionFrequencyPolicy = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.CheckBox>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ToggleButton)this.ConfigureDetectionFrequencyPolicy).Checked += this.UpdateServerPolicyControl_Changed;
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ToggleButton)this.ConfigureDetectionFrequencyPolicy).Unchecked += this.UpdateServerPolicyControl_Changed;
                }
                break;
            case 462:
                {
                    this.DetectionFrequencyHours = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.NumberBox>(target);
                }
                break;
            case 463:
                {
                    this.FeatureUpdateSourcePolicy = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ComboBox>(target);
                }
                break;
            case 464:
                {
                    this.QualityUpdateSourcePolicy = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ComboBox>(target);
                }
                break;
            case 465:
                {
                    this.DriverUpdateSourcePolicy = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ComboBox>(target);
                }
                break;
            case 466:
                {
                    this.OtherUpdateSourcePolicy = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ComboBox>(target);
                }
                break;
            case 467:
                {
                    this.WsusTrustedPublisherPolicy = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ComboBox>(target);
                }
                break;
            case 468:
                {
                    this.WsusInternetFallbackPolicy = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ComboBox>(target);
                }
                break;
            case 469:
                {
                    this.WsusProxyBehaviorPolicy = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ComboBox>(target);
                }
                break;
            case 470:
                {
                    this.WsusFillEmptyContentUrls = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.CheckBox>(target);
                }
                break;
            case 471:
                {
                    this.WsusDoNotEnforceTlsPinning = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.CheckBox>(target);
                }
                break;
            case 472:
                {
                    this.ConfigureWsusTargetGroupPolicy = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.CheckBox>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ToggleButton)this.ConfigureWsusTargetGroupPolicy).Checked += this.UpdateServerPolicyControl_Changed;
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ToggleButton)this.ConfigureWsusTargetGroupPolicy).Unchecked += this.UpdateServerPolicyControl_Changed;
                }
                break;
            case 473:
                {
                    this.WsusTargetGroupTextBox = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBox>(target);
                }
                break;
            case 474:
                {
                    this.WsusServerTextBox = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBox>(target);
                }
                break;
            case 475:
                {
                    this.WsusStatusServerTextBox = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBox>(target);
                }
                break;
            case 476:
                {
                    this.MicrosoftUpdateToggle = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ToggleSwitch>(target);
                }
                break;
            case 477:
                {
                    this.UpdateSourceList = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ItemsControl>(target);
                }
                break;
            case 479:
                {
                    this.SaveUpdateSourceButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.SaveUpdateSourceButton).Click += this.SaveUpdateSourceButton_Click;
                }
                break;
            case 480:
                {
                    this.UpdateSourceSummaryText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 481:
                {
                    this.SaveUpdateUserPolicyButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.SaveUpdateUserPolicyButton).Click += this.SaveUpdateUserPolicyButton_Click;
                }
                break;
            case 482:
                {
                    this.ResetUpdateUserPolicyButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.ResetUpdateUserPolicyButton).Click += this.ResetUpdateUserPolicyButton_Click;
                }
                break;
            case 483:
                {
                    this.UpdateUserPolicySummaryText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 484:
                {
                    this.UserDefaultShutdownUpdateOptionPolicy = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ComboBox>(target);
                }
                break;
            case 485:
                {
                    this.UserDisableWindowsUpdateAccessMode = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ComboBox>(target);
                }
                break;
            case 486:
                {
                    this.UserHideInstallUpdatesAndShutdownPolicy = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ComboBox>(target);
                }
                break;
            case 487:
                {
                    this.UserRemoveWindowsUpdateFeaturesPolicy = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ComboBox>(target);
                }
                break;
            case 488:
                {
                    this.UserDisableWindowsUpdateAccessPolicy = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ComboBox>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.Selector)this.UserDisableWindowsUpdateAccessPolicy).SelectionChanged += this.UpdateUserPolicyControl_Changed;
                }
                break;
            case 489:
                {
                    this.SaveUpdateExperiencePolicyButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.SaveUpdateExperiencePolicyButton).Click += this.SaveUpdateExperiencePolicyButton_Click;
                }
                break;
            case 490:
                {
                    this.ResetUpdateExperiencePolicyButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.ResetUpdateExperiencePolicyButton).Click += this.ResetUpdateExperiencePolicyButton_Click;
                }
                break;
            case 491:
                {
                    this.UpdateExperiencePolicySummaryText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 492:
                {
                    this.UpdatePowerManagementPolicy = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ComboBox>(target);
                }
                break;
            case 493:
                {
                    this.DisableDualScanPolicy = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ComboBox>(target);
                }
                break;
            case 494:
                {
                    this.RecommendedUpdatesPolicy = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ComboBox>(target);
                }
                break;
            case 495:
                {
                    this.FeaturedSoftwarePolicy = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ComboBox>(target);
                }
                break;
            case 496:
                {
                    this.ElevateNonAdminsPolicy = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ComboBox>(target);
                }
                break;
            case 497:
                {
                    this.AutoInstallMinorUpdatesPolicy = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ComboBox>(target);
                }
                break;
            case 498:
                {
                    this.HideInstallUpdatesAndShutdownPolicy = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ComboBox>(target);
                }
                break;
            case 499:
                {
                    this.DefaultShutdownUpdateOptionPolicy = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ComboBox>(target);
                }
                break;
            case 500:
                {
                    this.AutomaticUpdateLevel = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ComboBox>(target);
                }
                break;
            case 501:
                {
                    this.IncludeRecommendedUpdates = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.CheckBox>(target);
                }
                break;
            case 502:
                {
                    this.FeaturedUpdatesEnabled = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.CheckBox>(target);
                }
                break;
            case 503:
                {
                    this.NonAdministratorsElevated = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.CheckBox>(target);
                }
                break;
            case 504:
                {
                    this.SaveUpdateSettingsButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.SaveUpdateSettingsButton).Click += this.SaveUpdateSettingsButton_Click;
                }
                break;
            case 505:
                {
                    this.UpdatePolicyStateText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 506:
                {
                    this.LastUpdateInstallText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 507:
                {
                    this.LastUpdateSearchText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 508:
                {
                    this.UpdateHistoryList = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ListView>(target);
                }
                break;
            case 509:
                {
                    this.UpdateHistoryProgress = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ProgressRing>(target);
                }
                break;
            case 510:
                {
                    this.InstalledUpdateList = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ListView>(target);
                }
                break;
            case 511:
                {
                    this.NoInstalledUpdatesText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 512:
                {
                    global::Microsoft.UI.Xaml.Controls.Button element512 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)element512).Click += this.SelectAllUpdatesButton_Click;
                }
                break;
            case 513:
                {
                    global::Microsoft.UI.Xaml.Controls.Button element513 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)element513).Click += this.ClearUpdateSelectionButton_Click;
                }
                break;
            case 514:
                {
                    this.UninstallUpdatesButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.UninstallUpdatesButton).Click += this.UninstallUpdatesButton_Click;
                }
                break;
            case 515:
                {
                    this.HiddenUpdateList = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ListView>(target);
                }
                break;
            case 516:
                {
                    this.NoHiddenUpdatesText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 517:
                {
                    global::Microsoft.UI.Xaml.Controls.Button element517 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)element517).Click += this.SelectAllUpdatesButton_Click;
                }
                break;
            case 518:
                {
                    global::Microsoft.UI.Xaml.Controls.Button element518 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)element518).Click += this.ClearUpdateSelectionButton_Click;
                }
                break;
            case 519:
                {
                    this.UnhideUpdatesButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.UnhideUpdatesButton).Click += this.UnhideUpdatesButton_Click;
                }
                break;
            case 520:
                {
                    this.OptionalUpdateList = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ListView>(target);
                }
                break;
            case 521:
                {
                    this.NoOptionalUpdatesText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 522:
                {
                    global::Microsoft.UI.Xaml.Controls.Button element522 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)element522).Click += this.SelectAllUpdatesButton_Click;
                }
                break;
            case 523:
                {
                    global::Microsoft.UI.Xaml.Controls.Button element523 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)element523).Click += this.ClearUpdateSelectionButton_Click;
                }
                break;
            case 524:
                {
                    this.HideOptionalUpdatesButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.HideOptionalUpdatesButton).Click += this.HideUpdatesButton_Click;
                }
                break;
            case 525:
                {
                    this.UpdateList = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ListView>(target);
                }
                break;
            case 526:
                {
                    this.NoUpdatesPanel = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.StackPanel>(target);
                }
                break;
            case 527:
                {
                    global::Microsoft.UI.Xaml.Controls.Button element527 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)element527).Click += this.SelectAllUpdatesButton_Click;
                }
                break;
            case 528:
                {
                    global::Microsoft.UI.Xaml.Controls.Button element528 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)element528).Click += this.ClearUpdateSelectionButton_Click;
                }
                break;
            case 529:
                {
                    this.HideUpdatesButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.HideUpdatesButton).Click += this.HideUpdatesButton_Click;
                }
                break;
            case 530:
                {
                    this.UpdateErrorText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 531:
                {
                    this.UpdateRestartText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 532:
                {
                    this.OptionalUpdateCountText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 533:
                {
                    this.UpdateCountText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 534:
                {
                    this.UpdateStateText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 535:
                {
                    this.UpdateScanProgress = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ProgressRing>(target);
                }
                break;
            case 536:
                {
                    this.ScanUpdatesButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.ScanUpdatesButton).Click += this.ScanUpdatesButton_Click;
                }
                break;
            case 537:
                {
                    this.PauseUpdatesToolbarButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.PauseUpdatesToolbarButton).Click += this.PauseUpdatesButton_Click;
                }
                break;
            case 538:
                {
                    this.ResumeUpdatesToolbarButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.ResumeUpdatesToolbarButton).Click += this.ResumeUpdatesButton_Click;
                }
                break;
            case 539:
                {
                    this.DownloadUpdatesButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.DownloadUpdatesButton).Click += this.DownloadUpdatesButton_Click;
                }
                break;
            case 540:
                {
                    this.InstallUpdatesButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.InstallUpdatesButton).Click += this.InstallUpdatesButton_Click;
                }
                break;
            case 541:
                {
                    this.RestartForUpdatesButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.RestartForUpdatesButton).Click += this.RestartForUpdatesButton_Click;
                }
                break;
            case 542:
                {
                    this.ServiceSummaryGrid = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Grid>(target);
                }
                break;
            case 543:
                {
                    this.ServiceList = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ListView>(target);
                    ((global::Microsoft.UI.Xaml.UIElement)this.ServiceList).DoubleTapped += this.ServiceList_DoubleTapped;
                }
                break;
            case 544:
                {
                    this.NoServicesPanel = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.StackPanel>(target);
                }
                break;
            case 545:
                {
                    global::Microsoft.UI.Xaml.Controls.Border element545 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Border>(target);
                    ((global::Microsoft.UI.Xaml.UIElement)element545).RightTapped += this.ServiceItem_RightTapped;
                }
                break;
            case 546:
                {
                    global::Microsoft.UI.Xaml.Controls.Button element546 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)element546).Click += this.ServiceSort_Click;
                }
                break;
            case 547:
                {
                    global::Microsoft.UI.Xaml.Controls.Button element547 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)element547).Click += this.ServiceSort_Click;
                }
                break;
            case 548:
                {
                    global::Microsoft.UI.Xaml.Controls.Button element548 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)element548).Click += this.ServiceSort_Click;
                }
                break;
            case 549:
                {
                    global::Microsoft.UI.Xaml.Controls.Button element549 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)element549).Click += this.ServiceSort_Click;
                }
                break;
            case 550:
                {
                    global::Microsoft.UI.Xaml.Controls.Button element550 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)element550).Click += this.ServiceSort_Click;
                }
                break;
            case 551:
                {
                    global::Microsoft.UI.Xaml.Controls.Button element551 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)element551).Click += this.ServiceSort_Click;
                }
                break;
            case 552:
                {
                    global::Microsoft.UI.Xaml.Controls.Button element552 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)element552).Click += this.ServiceSort_Click;
                }
                break;
            case 553:
                {
                    this.ServiceProcessIdHeader = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 554:
                {
                    this.ServiceDependenciesHeader = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 555:
                {
                    this.ServiceStartNameHeader = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 556:
                {
                    this.ServiceStartModeHeader = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 557:
                {
                    this.ServiceStateHeader = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 558:
                {
                    this.ServiceNameHeader = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 559:
                {
                    this.ServiceDisplayNameHeader = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 560:
                {
                    this.ServiceVisibleCount = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 561:
                {
                    this.ServiceSearchBox = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBox>(target);
                    this.ServiceSearchBox.TextChanged += this.ServiceFilter_Changed;
                }
                break;
            case 562:
                {
                    this.ServiceStateFilter = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ComboBox>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.Selector)this.ServiceStateFilter).SelectionChanged += this.ServiceFilter_Changed;
                }
                break;
            case 563:
                {
                    this.ServiceStartModeFilter = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ComboBox>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.Selector)this.ServiceStartModeFilter).SelectionChanged += this.ServiceFilter_Changed;
                }
                break;
            case 564:
                {
                    this.ServiceDisabledCount = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 565:
                {
                    this.ServiceStoppedCount = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 566:
                {
                    this.ServiceRunningCount = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 567:
                {
                    this.ServiceTotalCount = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 568:
                {
                    this.ServiceScanProgress = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ProgressRing>(target);
                }
                break;
            case 569:
                {
                    this.ConnectServiceComputerButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.ConnectServiceComputerButton).Click += this.ConnectServiceComputerButton_Click;
                }
                break;
            case 570:
                {
                    this.ExportServicesButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.ExportServicesButton).Click += this.ExportServicesButton_Click;
                }
                break;
            case 571:
                {
                    this.RefreshServicesButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.RefreshServicesButton).Click += this.RefreshServicesButton_Click;
                }
                break;
            case 572:
                {
                    this.ServicePageTitle = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 573:
                {
                    this.ServiceTargetText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 574:
                {
                    this.PcieSummaryGrid = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Grid>(target);
                }
                break;
            case 575:
                {
                    this.PcieDeviceTableViewport = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ScrollViewer>(target);
                }
                break;
            case 576:
                {
                    this.PcieList = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ListView>(target);
                }
                break;
            case 577:
                {
                    global::Microsoft.UI.Xaml.Controls.Border element577 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Border>(target);
                    ((global::Microsoft.UI.Xaml.UIElement)element577).DoubleTapped += this.PcieItem_DoubleTapped;
                    ((global::Microsoft.UI.Xaml.UIElement)element577).RightTapped += this.PcieItem_RightTapped;
                }
                break;
            case 578:
                {
                    this.DeviceScopeFilter = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ComboBox>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.Selector)this.DeviceScopeFilter).SelectionChanged += this.DeviceFilter_Changed;
                }
                break;
            case 579:
                {
                    this.DeviceClassFilter = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ComboBox>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.Selector)this.DeviceClassFilter).SelectionChanged += this.DeviceFilter_Changed;
                }
                break;
            case 580:
                {
                    this.DeviceSearchBox = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBox>(target);
                    this.DeviceSearchBox.TextChanged += this.DeviceSearchBox_TextChanged;
                }
                break;
            case 581:
                {
                    this.PcieVisibleCountText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 582:
                {
                    this.PcieCriticalCount = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 583:
                {
                    this.PcieErrorCount = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 584:
                {
                    this.PcieWarningCount = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 585:
                {
                    this.PcieHealthyCount = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 586:
                {
                    this.PcieActionProgress = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ProgressRing>(target);
                }
                break;
            case 587:
                {
                    this.RefreshPcieButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.RefreshPcieButton).Click += this.RefreshPcieButton_Click;
                }
                break;
            case 588:
                {
                    this.ScanPcieHardwareButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.ScanPcieHardwareButton).Click += this.ScanPcieHardwareButton_Click;
                }
                break;
            case 589:
                {
                    this.GpuAdapterIdentityCard = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.StackPanel>(target);
                }
                break;
            case 590:
                {
                    this.GpuMemoryCard = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Border>(target);
                }
                break;
            case 591:
                {
                    this.GpuLiveTelemetryCard = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Border>(target);
                }
                break;
            case 592:
                {
                    this.GpuLiveTelemetryList = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ListView>(target);
                }
                break;
            case 594:
                {
                    this.GpuLiveTelemetryHeader = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 595:
                {
                    this.GpuMemoryList = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ListView>(target);
                }
                break;
            case 597:
                {
                    this.GpuMemoryHeader = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 598:
                {
                    this.GpuAdapterIdentityHeader = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 599:
                {
                    this.GpuGrid = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.GridView>(target);
                }
                break;
            case 601:
                {
                    this.StorageScrollViewer = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ScrollViewer>(target);
                }
                break;
            case 602:
                {
                    this.StorageSummaryGrid = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Grid>(target);
                }
                break;
            case 603:
                {
                    this.StorageDeepHealthCard = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Border>(target);
                }
                break;
            case 604:
                {
                    this.StoragePhysicalDisksCard = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Border>(target);
                }
                break;
            case 605:
                {
                    this.StorageDiskLayoutCard = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Border>(target);
                }
                break;
            case 606:
                {
                    this.DiskManagerList = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ListView>(target);
                }
                break;
            case 607:
                {
                    global::Microsoft.UI.Xaml.Controls.Border element607 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Border>(target);
                    ((global::Microsoft.UI.Xaml.UIElement)element607).RightTapped += this.DiskManagerItem_RightTapped;
                }
                break;
            case 608:
                {
                    global::Microsoft.UI.Xaml.Controls.Border element608 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Border>(target);
                    ((global::Microsoft.UI.Xaml.UIElement)element608).RightTapped += this.PartitionItem_RightTapped;
                }
                break;
            case 609:
                {
                    global::Microsoft.UI.Xaml.Controls.Border element609 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Border>(target);
                    ((global::Microsoft.UI.Xaml.UIElement)element609).RightTapped += this.PartitionItem_RightTapped;
                }
                break;
            case 610:
                {
                    this.RefreshStorageButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.RefreshStorageButton).Click += this.RefreshStorageButton_Click;
                }
                break;
            case 611:
                {
                    this.DiskList = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ListView>(target);
                }
                break;
            case 613:
                {
                    this.DeepStorageEventList = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ListView>(target);
                }
                break;
            case 615:
                {
                    this.DeepStorageVolumeList = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ListView>(target);
                }
                break;
            case 617:
                {
                    this.DeepStorageDiskList = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ListView>(target);
                }
                break;
            case 619:
                {
                    this.DeepStorageFindingList = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ListView>(target);
                }
                break;
            case 621:
                {
                    this.StorageHealthProgress = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ProgressRing>(target);
                }
                break;
            case 622:
                {
                    this.StorageHealthWarningText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 623:
                {
                    this.StorageHealthEventText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 624:
                {
                    this.StorageHealthEventMetaText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 625:
                {
                    this.StorageHealthVolumeText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 626:
                {
                    this.StorageHealthVolumeMetaText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 627:
                {
                    this.StorageHealthTempText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 628:
                {
                    this.StorageHealthTempMetaText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 629:
                {
                    this.StorageHealthOverallText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 630:
                {
                    this.StorageHealthFindingMetaText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 631:
                {
                    this.PowerSummaryGrid = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Grid>(target);
                }
                break;
            case 632:
                {
                    this.PowerTabs = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TabView>(target);
                }
                break;
            case 633:
                {
                    this.PowerFindingsTab = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TabViewItem>(target);
                }
                break;
            case 634:
                {
                    this.PowerEventsTab = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TabViewItem>(target);
                }
                break;
            case 635:
                {
                    this.PowerWakeTimerList = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ListView>(target);
                }
                break;
            case 637:
                {
                    this.PowerBlockerList = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ListView>(target);
                }
                break;
            case 639:
                {
                    this.PowerEventList = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ListView>(target);
                }
                break;
            case 641:
                {
                    this.PowerBatteryList = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ListView>(target);
                }
                break;
            case 643:
                {
                    this.PowerWarningText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 644:
                {
                    this.PowerFindingList = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ListView>(target);
                }
                break;
            case 646:
                {
                    this.PowerFastStartupText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 647:
                {
                    this.PowerLastWakeText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 648:
                {
                    this.PowerBlockerText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 649:
                {
                    this.PowerBlockerMetaText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 650:
                {
                    this.PowerWakeTimerText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 651:
                {
                    this.PowerWakeTimerMetaText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 652:
                {
                    this.PowerSleepText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 653:
                {
                    this.PowerSleepMetaText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 654:
                {
                    this.PowerBatteryText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 655:
                {
                    this.PowerBatteryMetaText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 656:
                {
                    this.PowerPlanText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 657:
                {
                    this.PowerPlanMetaText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 658:
                {
                    this.PowerOverallText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 659:
                {
                    this.PowerFindingCountText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 660:
                {
                    this.PowerProgress = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ProgressRing>(target);
                }
                break;
            case 661:
                {
                    this.RefreshPowerButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.RefreshPowerButton).Click += this.RefreshPowerButton_Click;
                }
                break;
            case 662:
                {
                    this.ToggleFastStartupButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.ToggleFastStartupButton).Click += this.ToggleFastStartupButton_Click;
                }
                break;
            case 663:
                {
                    this.ToggleHibernateButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.ToggleHibernateButton).Click += this.ToggleHibernateButton_Click;
                }
                break;
            case 664:
                {
                    this.BatteryReportButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.BatteryReportButton).Click += this.BatteryReportButton_Click;
                }
                break;
            case 665:
                {
                    this.ToggleHibernateButtonText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 666:
                {
                    this.ToggleFastStartupButtonText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 667:
                {
                    this.PerformanceSummaryGrid = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Grid>(target);
                }
                break;
            case 668:
                {
                    this.PerformanceTabs = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TabView>(target);
                }
                break;
            case 669:
                {
                    this.PerformanceFindingsTab = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TabViewItem>(target);
                }
                break;
            case 670:
                {
                    this.PerformanceTraceTab = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TabViewItem>(target);
                }
                break;
            case 671:
                {
                    this.PerformanceTraceCard = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Border>(target);
                }
                break;
            case 672:
                {
                    this.PerformanceTraceStatusTitleText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 673:
                {
                    this.PerformanceTraceStatusText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 674:
                {
                    this.PerformanceTraceStopCommandText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 675:
                {
                    this.PerformanceTraceStartCommandText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 676:
                {
                    this.PerformanceTraceProgress = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ProgressRing>(target);
                }
                break;
            case 677:
                {
                    this.RefreshPerformanceTraceStatusButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.RefreshPerformanceTraceStatusButton).Click += this.RefreshPerformanceTraceStatusButton_Click;
                }
                break;
            case 678:
                {
                    this.StartPerformanceTraceButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.StartPerformanceTraceButton).Click += this.StartPerformanceTraceButton_Click;
                }
                break;
            case 679:
                {
                    this.StopPerformanceTraceButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.StopPerformanceTraceButton).Click += this.StopPerformanceTraceButton_Click;
                }
                break;
            case 680:
                {
                    this.CancelPerformanceTraceButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.CancelPerformanceTraceButton).Click += this.CancelPerformanceTraceButton_Click;
                }
                break;
            case 681:
                {
                    this.PerformanceTraceDescriptionText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 682:
                {
                    this.PerformanceTraceModeText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 683:
                {
                    this.PerformanceTraceRiskText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 684:
                {
                    this.PerformanceTraceProfileComboBox = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ComboBox>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.Selector)this.PerformanceTraceProfileComboBox).SelectionChanged += this.PerformanceTraceProfileComboBox_SelectionChanged;
                }
                break;
            case 685:
                {
                    this.PerformanceGpuList = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ListView>(target);
                }
                break;
            case 687:
                {
                    this.PerformanceNetworkList = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ListView>(target);
                }
                break;
            case 689:
                {
                    this.PerformanceDiskList = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ListView>(target);
                }
                break;
            case 691:
                {
                    this.PerformanceProcessList = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ListView>(target);
                }
                break;
            case 693:
                {
                    this.PerformanceWarningText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 694:
                {
                    this.PerformanceFindingList = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ListView>(target);
                }
                break;
            case 696:
                {
                    this.PerformanceGpuText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 697:
                {
                    this.PerformanceGpuMetaText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 698:
                {
                    this.PerformanceNetworkText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 699:
                {
                    this.PerformanceNetworkMetaText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 700:
                {
                    this.PerformanceDiskText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 701:
                {
                    this.PerformanceDiskMetaText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 702:
                {
                    this.PerformancePacketLossText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 703:
                {
                    this.PerformancePingText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 704:
                {
                    this.PerformanceMemoryText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 705:
                {
                    this.PerformanceMemoryMetaText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 706:
                {
                    this.PerformanceCpuText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 707:
                {
                    this.PerformanceCpuMetaText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 708:
                {
                    this.PerformanceOverallText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 709:
                {
                    this.PerformanceFindingCountText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 710:
                {
                    this.PerformanceProgress = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ProgressRing>(target);
                }
                break;
            case 711:
                {
                    this.OpenPerformanceOverlayButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.OpenPerformanceOverlayButton).Click += this.OpenPerformanceOverlayButton_Click;
                }
                break;
            case 712:
                {
                    this.PerformanceLiveStatusText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 713:
                {
                    this.HardwarePlatformIdentityGrid = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Grid>(target);
                }
                break;
            case 714:
                {
                    this.HardwareLivePerformanceCard = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Border>(target);
                }
                break;
            case 715:
                {
                    this.HardwarePlatformSecurityCard = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Border>(target);
                }
                break;
            case 716:
                {
                    this.RamList = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ListView>(target);
                }
                break;
            case 718:
                {
                    this.MemoryProfileEvidenceText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 719:
                {
                    this.MemoryProfileSpeedText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 720:
                {
                    this.MemoryProfileConfidenceText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 721:
                {
                    this.MemoryProfileStatusText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 722:
                {
                    this.RamTotalText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 723:
                {
                    this.TpmManufacturerVersionText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 724:
                {
                    this.TpmPhysicalPresenceText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 725:
                {
                    this.TpmSpecDetailsText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 726:
                {
                    this.TpmSpecVersionText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 727:
                {
                    this.TpmReadyText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 728:
                {
                    this.TpmEnabledText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 729:
                {
                    this.TpmActivatedText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 730:
                {
                    this.TpmOwnedText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 731:
                {
                    this.TpmReadinessDetailText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 732:
                {
                    this.SecureBootText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 733:
                {
                    this.LiveGpuTelemetryList = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ListView>(target);
                }
                break;
            case 735:
                {
                    this.LiveCpuTelemetryList = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ListView>(target);
                }
                break;
            case 737:
                {
                    this.LiveGpuHotSpotText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 738:
                {
                    this.LiveTemperatureUpdatedText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 739:
                {
                    this.LiveGpuTemperatureText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 740:
                {
                    this.LiveGpuNameText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 741:
                {
                    this.LiveCpuTemperatureText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 742:
                {
                    this.LiveCpuSensorText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 743:
                {
                    this.OpenTemperatureOverlayButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.OpenTemperatureOverlayButton).Click += this.OpenTemperatureOverlayButton_Click;
                }
                break;
            case 744:
                {
                    this.BoardModelText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 745:
                {
                    this.BoardManufacturerText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 746:
                {
                    this.BoardVersionText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 747:
                {
                    this.BoardSerialText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 748:
                {
                    this.BoardBiosText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 749:
                {
                    this.BoardBiosDateText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 750:
                {
                    this.CpuNameText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 751:
                {
                    this.CpuFeatureText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 752:
                {
                    this.CpuCoreText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 753:
                {
                    this.CpuArchitectureText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 754:
                {
                    this.CpuManufacturerText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 755:
                {
                    this.OverviewUpdateCard = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Border>(target);
                }
                break;
            case 756:
                {
                    this.OverviewHealthCardGrid = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Grid>(target);
                }
                break;
            case 757:
                {
                    this.HardwareIdentityGrid = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Grid>(target);
                }
                break;
            case 758:
                {
                    this.OverviewRecentEventsCard = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Border>(target);
                }
                break;
            case 759:
                {
                    this.RecentEventsList = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ListView>(target);
                }
                break;
            case 761:
                {
                    this.OverviewBoardValue = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 762:
                {
                    this.OverviewBiosValue = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 763:
                {
                    this.OverviewTpmValue = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 764:
                {
                    this.OverviewSecureBootValue = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 765:
                {
                    this.OverviewSystemEventsCard = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Border>(target);
                }
                break;
            case 766:
                {
                    this.OverviewPcieValue = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 767:
                {
                    this.OverviewPcieMeta = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 768:
                {
                    this.OverviewEventValue = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 769:
                {
                    this.OverviewEventMeta = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 770:
                {
                    this.OverviewDiskValue = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 771:
                {
                    this.OverviewDiskMeta = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 772:
                {
                    this.OverviewGpuValue = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 773:
                {
                    this.OverviewGpuMeta = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 774:
                {
                    this.OverviewMemoryValue = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 775:
                {
                    this.OverviewMemoryMeta = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 776:
                {
                    this.OverviewCpuValue = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 777:
                {
                    this.OverviewCpuMeta = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 778:
                {
                    global::Microsoft.UI.Xaml.Controls.Button element778 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)element778).Click += this.OpenUpdatesButton_Click;
                }
                break;
            case 779:
                {
                    this.OverviewUpdateCount = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 780:
                {
                    this.OverviewUpdateState = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                }
                break;
            case 781:
                {
                    this.RefreshButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.RefreshButton).Click += this.RefreshButton_Click;
                }
                break;
            default:
                break;
            }
            this._contentLoaded = true;
        }
    }
}
