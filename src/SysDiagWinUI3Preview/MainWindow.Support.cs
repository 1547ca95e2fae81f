using System.Collections.ObjectModel;
using Microsoft.UI.Xaml;

namespace SysDiagWinUI3Preview;

public sealed partial class MainWindow : Window
{
    /// <summary>
    /// One file of the last exported support bundle; Size is its uncompressed size.
    /// </summary>
    public sealed record SupportBundleEntryRow(string Name, string Size);

    private readonly ObservableCollection<SupportBundleEntryRow> supportBundleEntryRows = [];
}
