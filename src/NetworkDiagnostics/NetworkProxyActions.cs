using System;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Microsoft.Win32;

namespace NetworkDiagnostics
{
    /// <summary>
    /// Changes the current user's WinINet proxy settings, the same values that
    /// NetworkDiagnosticsInfo reads under HKCU Internet Settings, and tells WinINet to reload them.
    /// The machine-wide WinHTTP proxy is left alone (the "Reset WinHTTP proxy" repair covers it).
    /// </summary>
    public sealed class NetworkProxyActions
    {
        private const string InternetSettingsKey = @"Software\Microsoft\Windows\CurrentVersion\Internet Settings";
        private const int InternetOptionRefresh = 37;
        private const int InternetOptionSettingsChanged = 39;

        /// <summary>
        /// Stores the server (expected to have passed ValidateProxyServer) and turns the manual
        /// proxy on.
        /// </summary>
        public Task<NetworkAdapterActionResult> SaveManualProxy(string server)
        {
            return ApplyAsync("Save manual proxy", "Manual proxy set to " + server.Trim() + ".", key =>
            {
                key.SetValue("ProxyServer", server.Trim(), RegistryValueKind.String);
                key.SetValue("ProxyEnable", 1, RegistryValueKind.DWord);
            });
        }

        /// <summary>
        /// Turns the manual proxy off and keeps the stored server for later.
        /// </summary>
        public Task<NetworkAdapterActionResult> DisableManualProxy()
        {
            return ApplyAsync("Disable manual proxy", "Manual proxy turned off.", key => key.SetValue("ProxyEnable", 0, RegistryValueKind.DWord));
        }

        public Task<NetworkAdapterActionResult> SetAutoDetect(bool enabled)
        {
            return ApplyAsync(
                enabled ? "Turn on proxy auto-detect" : "Turn off proxy auto-detect",
                "Proxy auto-detect turned " + (enabled ? "on." : "off."),
                key => key.SetValue("AutoDetect", enabled ? 1 : 0, RegistryValueKind.DWord));
        }

        /// <summary>
        /// Turns the manual proxy off and removes the stored server and the setup script address;
        /// auto-detect keeps its state.
        /// </summary>
        public Task<NetworkAdapterActionResult> ClearUserProxy()
        {
            return ApplyAsync("Clear user proxy", "Manual proxy server and setup script removed.", key =>
            {
                key.SetValue("ProxyEnable", 0, RegistryValueKind.DWord);
                key.DeleteValue("ProxyServer", false);
                key.DeleteValue("AutoConfigURL", false);
            });
        }

        /// <summary>
        /// Returns why the text cannot be used as a proxy server, or null: it must not be empty.
        /// WinINet takes "host" (port 80), "host:port" and "http=host:port;https=host:port".
        /// </summary>
        public static string? ValidateProxyServer(string server)
        {
            return string.IsNullOrWhiteSpace(server) ? "Enter a proxy server, for example proxy.example.com:8080." : null;
        }

        private static Task<NetworkAdapterActionResult> ApplyAsync(string operation, string doneText, Action<RegistryKey> change)
        {
            return Task.Run(() =>
            {
                try
                {
                    using (RegistryKey key = Registry.CurrentUser.CreateSubKey(InternetSettingsKey))
                    {
                        change(key);
                    }

                    // Running programs keep their old settings until WinINet is told to reload.
                    bool notified = InternetSetOption(IntPtr.Zero, InternetOptionSettingsChanged, IntPtr.Zero, 0) &&
                        InternetSetOption(IntPtr.Zero, InternetOptionRefresh, IntPtr.Zero, 0);
                    return new NetworkAdapterActionResult(operation, true, notified ? doneText : doneText + " Programs that are open pick it up after a restart.");
                }
                catch (Exception exception)
                {
                    return new NetworkAdapterActionResult(operation, false, exception.Message);
                }
            });
        }

        [DllImport("wininet.dll", SetLastError = true)]
        private static extern bool InternetSetOption(IntPtr internet, int option, IntPtr buffer, int bufferLength);
    }
}
