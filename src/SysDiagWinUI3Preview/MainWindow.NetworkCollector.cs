using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using UI = Microsoft.UI.Xaml.Controls.Control;
using WindowsAppSDKWindow = Microsoft.UI.Xaml.Window;

namespace SysDiagWinUI3Preview
{
    public sealed partial class MainWindow : WindowsAppSDKWindow
    {
        #region Network Diagnostics Page and Logic Handling

        /// <summary>
        /// Returns a new instance on every call, so nothing is reused between refreshes.
        /// </summary>
        private static NetworkDiagnostics.NetworkDiagnosticsInfo CollectNetworkDiagnostics()
        {
            return new NetworkDiagnostics.NetworkDiagnosticsInfo();
        }
        #endregion
    }
}
