using Hardware;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Windows.Graphics;

namespace SysDiagWinUI3Preview;

/// <summary>
/// A small always-on-top window, built in code, that shows the CPU and GPU temperatures, clocks
/// and loads of each snapshot the main window's live timer gives it.
/// </summary>
public sealed class TemperatureOverlayWindow : Window
{
    private readonly TextBlock readings = new() { Margin = new Thickness(12), TextWrapping = TextWrapping.Wrap, Text = "Reading sensors..." };

    public TemperatureOverlayWindow()
    {
        Title = "SysDiag temperatures";
        Content = new ScrollViewer { Content = readings };
        AppWindow.Resize(new SizeInt32(420, 220));
        if (AppWindow.Presenter is OverlappedPresenter presenter)
        {
            presenter.IsAlwaysOnTop = true;
        }
    }

    public void ApplySnapshot(TemperatureSnapshot snapshot) => readings.Text = LiveTelemetryText.Overlay(snapshot);

    public void ShowError(string message) => readings.Text = $"Live sensors unavailable: {message}";
}
