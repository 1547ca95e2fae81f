/*
 * A small fixed-size window with a status line and a progress bar, kept off the taskbar. Its
 * Progress<string?> takes reports: a numeric string makes the bar determinate and sets it to that
 * percent, and a message containing "Staging cached Installer" makes it indeterminate again.
 * Reports never change the status text. Dispose closes the window, so a using block ties the
 * window's lifetime to one operation.
 */
using Microsoft.UI;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Windows.Win32;
using Windows.Win32.Foundation;
using WinRT.Interop;

namespace SysDiagWinUI3Preview;

public sealed partial class MainWindow : Window
{
    private sealed class DownloadProgressWindow : Window, IDisposable
    {
        public DownloadProgressWindow(string title, string initialStatus)
        {
            Title = title;
            TextBlock statusText = new()
            {
                Text = initialStatus,
                TextWrapping = TextWrapping.Wrap
            };

            // The bar stays indeterminate until the first numeric report arrives.
            ProgressBar = new ProgressBar
            {
                IsIndeterminate = true,
                Minimum = 0,
                Maximum = 100,
                Value = 0
            };

            Grid contentGrid = new()
            {
                Padding = new Thickness(20),
                RowSpacing = 12
            };
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            contentGrid.Children.Add(statusText);
            Grid.SetRow(ProgressBar, 1);
            contentGrid.Children.Add(ProgressBar);

            Content = contentGrid;

            // Compact fixed-size progress window.
            const int windowWidth = 440;
            const int windowHeight = 118;
            AppWindow.Resize(new Windows.Graphics.SizeInt32(windowWidth, windowHeight));
            if (AppWindow.Presenter is OverlappedPresenter op)
            {
                op.IsResizable = false;
            }

            void HideActiveFromTaskbar()
            {
                // Turn off WS_EX_APPWINDOW so it no longer appears as a standalone
                // taskbar button.
                HWND hwnd = (HWND)WindowNative.GetWindowHandle(this);
                const int WS_EX_APPWINDOW = 0x00040000;

                nint exStyle = PInvoke.GetWindowLongPtr(hwnd, Windows.Win32.UI.WindowsAndMessaging.WINDOW_LONG_PTR_INDEX.GWL_EXSTYLE);
                // Clears only the WS_EX_APPWINDOW bit and keeps every other extended style.
                exStyle &= ~new nint(WS_EX_APPWINDOW);
                PInvoke.SetWindowLongPtr(hwnd, Windows.Win32.UI.WindowsAndMessaging.WINDOW_LONG_PTR_INDEX.GWL_EXSTYLE, exStyle);
            }

            // Runs on every activation, so the style is applied again each time the window is
            // activated. Failures are swallowed so that they cannot break the window.
            Activated += (s, e) =>
            {
                try
                {
                    HideActiveFromTaskbar();
                }
                catch
                {
                    // Ignore failures in which Win32 style access is not supported.
                }
            };

            // Built in the constructor on the UI thread, so callbacks for reports sent by worker
            // threads run on that thread and can touch the bar.
            Progress = new Progress<string?>(value =>
            {
                // For example, "42" sets the bar to 42 and switches it to determinate; text such
                // as "Downloading" that is neither a number nor the staging message leaves the bar
                // unchanged.
                if (value is string text && int.TryParse(text, out int percent))
                {
                    if (ProgressBar.IsIndeterminate)
                    {
                        ProgressBar.IsIndeterminate = false;
                    }
                    ProgressBar.Value = percent;
                }
                else if (value != null && value.Contains("Staging cached Installer", StringComparison.OrdinalIgnoreCase))
                {
                    if (!ProgressBar.IsIndeterminate)
                    {
                        ProgressBar.IsIndeterminate = true;
                    }
                }
            });
        }


        public ProgressBar ProgressBar { get; }
        public Progress<string?> Progress { get; }

        public void Dispose()
        {
            Close();
        }
    }
}
