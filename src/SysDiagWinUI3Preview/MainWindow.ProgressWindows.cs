/*
 * Both factories return a new DownloadProgressWindow; the download variant calls the modify
 * variant, so the two differ only in name.
 */
using Microsoft.UI.Xaml;
namespace SysDiagWinUI3Preview;

public sealed partial class MainWindow : Window
{
    private DownloadProgressWindow CreateModifyProgressWindow(string title, string initialStatus)
    {
        return new DownloadProgressWindow(title, initialStatus);
    }

    private DownloadProgressWindow CreateDownloadProgressWindow(string title, string initialStatus)
    {
        return CreateModifyProgressWindow(title, initialStatus);
    }
}
