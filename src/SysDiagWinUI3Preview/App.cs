using System;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Windowing;

namespace SysDiagWinUI3Preview;

public partial class App : Application
{
    public App()
    {
        InitializeComponent();
    }

    public Window? MainWindow
    {
        get;
        private set;
    }

    protected override void OnLaunched(LaunchActivatedEventArgs args)
    {
        MainWindow = new MainWindow();
        // The presenter is switched before the first Activate, so in overlay mode the window first
        // appears already as a compact overlay.
        if (IsPerformanceOverlayLaunch())
        {
            AppWindow window = ((MainWindow)MainWindow).GetAppWindow();
            window.SetPresenter(AppWindowPresenterKind.CompactOverlay);
            MainWindow.Activate();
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
}
