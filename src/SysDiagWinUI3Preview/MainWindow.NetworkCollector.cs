/*
 * Gives the main window a network diagnostics snapshot by constructing a new
 * NetworkDiagnosticsInfo object and returning it as is.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;

namespace SysDiagWinUI3Preview
{
    public sealed partial class MainWindow : Window
    {
        #region Network Diagnostics Page and Logic Handling

        private static NetworkDiagnostics.NetworkDiagnosticsInfo CollectNetworkDiagnostics()
        {
            return new NetworkDiagnostics.NetworkDiagnosticsInfo();
        }
        #endregion
    }
}
