using System;
using System.Diagnostics;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml.Markup;
using Microsoft.UI.Xaml.XamlTypeInfo;

namespace SysDiagWinUI3Preview;

public partial class App : Application, IXamlMetadataProvider
{
    private XamlControlsXamlMetaDataProvider? xamlMetaDataProvider;

    public Window? MainWindow
    {
        get;
        private set;
    }

    protected override void OnLaunched(LaunchActivatedEventArgs args)
    {
        MainWindow = new MainWindow();
        // In overlay mode only the overlay window shows; the main window, never activated, samples
        // for it, as it does for the overlay opened from the Performance page.
        if (IsPerformanceOverlayLaunch())
        {
            ((MainWindow)MainWindow).OpenPerformanceOverlay();
            return;
        }

        MainWindow.Activate();
    }

    /// <summary>
    /// The array from Environment.GetCommandLineArgs holds the executable path as its first
    /// element, followed by the arguments.
    /// </summary>
    internal static bool IsPerformanceOverlayLaunch()
        => global::SysDiagWinUI3Preview.MainWindow.IsPerformanceOverlayStartupArgument(Environment.GetCommandLineArgs());

    /// <summary>
    /// What the XAML compiler generates from an App.xaml that merges XamlControlsResources: the
    /// WinUI control styles become the application's resources.
    /// </summary>
    private void InitializeComponent()
    {
        Resources.MergedDictionaries.Add(new XamlControlsResources());
    }

    /// <summary>
    /// Writes a handled exception with the operation it interrupted to the debug output.
    /// </summary>
    internal static void LogException(string operation, Exception exception)
    {
        Debug.WriteLine($"{operation} failed: {exception}");
    }

    /// <summary>
    /// XAML type lookups hand on to the WinUI controls' own metadata provider.
    /// </summary>
    public IXamlType GetXamlType(Type type) => XamlMetaDataProvider.GetXamlType(type);

    public IXamlType GetXamlType(string fullName) => XamlMetaDataProvider.GetXamlType(fullName);

    public XmlnsDefinition[] GetXmlnsDefinitions() => XamlMetaDataProvider.GetXmlnsDefinitions();

    private XamlControlsXamlMetaDataProvider XamlMetaDataProvider => xamlMetaDataProvider ??= new XamlControlsXamlMetaDataProvider();
}
