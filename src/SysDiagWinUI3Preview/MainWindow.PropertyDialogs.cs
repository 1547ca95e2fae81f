/*
 * Opens the window's modal dialogs: PCIe device properties, raw driver package details, plain text
 * and result messages, caller-built panels, and service properties. The PCIe and service flows
 * share one pattern: show a busy indicator, do the slow read on the thread pool with Task.Run, and
 * hide the indicator in a finally block. Only after that do they build a ContentDialog on the UI
 * thread. Every dialog is anchored to RootGrid.XamlRoot, which ContentDialog needs in order to
 * know which window hosts it. The service dialog gets its apply, runtime and account-loading
 * callbacks from a ServicePropertiesContext, and the service list is reloaded only when the dialog
 * reports a change.
 */
using System;
using System.Buffers;
using System.Buffers.Binary;
using System.Buffers.Text;
using System.Collections.Immutable;
using System.Diagnostics.Eventing.Reader;
using System.IO.Compression;
using System.Management;
using System.Net.NetworkInformation;
using System.Security;
using System.Security.Principal;
using System.Text;
using System.Text.Json;
using System.Threading.Channels;
using System.Threading.Tasks;
using Microsoft.UI;
using Microsoft.UI.Composition;
using Microsoft.UI.Composition.SystemBackdrops;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Text;
using Windows.Storage;
using WinRT;
using WinRT.Interop;
using Windows.Graphics;

namespace SysDiagWinUI3Preview
{
    public sealed partial class MainWindow : Window
    {
        /// <summary>
        /// Reads the device details in the background, then shows them in a tabbed dialog or shows
        /// an error dialog if the read threw.
        /// </summary>
        private async Task ShowPciePropertiesAsync(PcieRow device)
        {
            SetPcieBusy(true);
            Hardware.PnpDeviceDetails? details = null;
            Exception? failure = null;
            try
            {
                // The read runs off the UI thread so the window stays responsive. The await then
                // resumes on the UI context, so the dialog code below can touch XAML objects.
                details = await Task.Run(() => ReadDeviceDetailsAsync(device));
            }
            catch (Exception ex)
            {
                // The exception is only stored here and reported after the finally block. The busy
                // state is therefore cleared before the modal error dialog is awaited.
                failure = ex;
            }
            finally
            {
                SetPcieBusy(false);
            }

            if (failure is not null)
            {
                await ShowPcieResultDialogAsync("Device properties failed", failure.Message);
                return;
            }

            // Width and MaxWidth come from the same call, so the dialog's maximum width is never
            // smaller than the width it asks for.
            var dialog = new ContentDialog
            {
                XamlRoot = RootGrid.XamlRoot,
                Title = device.Name,
                CloseButtonText = "Close",
                Width = GetPciePropertiesDialogWidth(),
                MaxWidth = GetPciePropertiesDialogWidth()
            };

            // details is non-null here because a missing failure means the awaited read returned.
            // The dialog itself is passed in so the tab content can refer to it.
            dialog.Content = CreatePciePropertiesTabs(device, details!, dialog);
            await dialog.ShowAsync();
        }

        private async Task ShowRawDriverPackageDetailsAsync(PcieRow device)
        {
            // This guard runs before the busy state or any background work. A device with no INF
            // name gets an explanatory message instead of a query.
            if (string.IsNullOrWhiteSpace(device.InfName))
            {
                await ShowTextDialogAsync("Driver details", "This device does not appear to have loaded a named driver package.");
                return;
            }

            SetPcieBusy(true);
            Hardware.PnpDriverPackageDetails? details = null;
            Exception? failure = null;
            try
            {
                details = await Task.Run(() => ReadDriverPackageDetailsAsync(device));
            }
            catch (Exception ex)
            {
                failure = ex;
            }
            finally
            {
                SetPcieBusy(false);
            }

            if (failure is not null)
            {
                await ShowPcieResultDialogAsync("Driver details failed", failure.Message);
                return;
            }

            var outputBuilder = new StringBuilder();
            outputBuilder.AppendLine(device.Name);
            outputBuilder.AppendLine($"INF: {device.InfName}");
            outputBuilder.AppendLine($"Provider: {device.DriverProvider}");
            outputBuilder.AppendLine($"Version: {device.DriverVersion}");
            // A zero exit code is treated as normal and left out. Any other value, for example 2,
            // adds an "Exit code: 2" line.
            if (details!.ExitCode != 0)
            {
                outputBuilder.AppendLine($"Exit code: {details.ExitCode}");
            }

            outputBuilder.AppendLine();
            // Blank or whitespace-only details are replaced by a placeholder, so the report always
            // has a body. The error text is appended after it only when it has content.
            outputBuilder.AppendLine(string.IsNullOrWhiteSpace(details.Details) ? "No package details were reported." : details.Details);
            if (!string.IsNullOrWhiteSpace(details.Error))
            {
                outputBuilder.AppendLine();
                outputBuilder.AppendLine(details.Error);
            }

            // Monospace text keeps column-aligned package output lined up. Selection is enabled so
            // the text can be copied. The final Trim drops the trailing newline left by
            // AppendLine.
            var text = new TextBlock
            {
                Text = outputBuilder.ToString().Trim(),
                FontFamily = new FontFamily("Cascadia Mono"),
                FontSize = 12,
                TextWrapping = TextWrapping.Wrap,
                IsTextSelectionEnabled = true
            };

            var dialog = new ContentDialog
            {
                XamlRoot = RootGrid.XamlRoot,
                Title = details.Found ? "Driver package details" : "Driver package details unavailable",
                CloseButtonText = "Close",
                Content = new ScrollViewer
                {
                    Width = 780,
                    Height = 500,
                    Content = new Border
                    {
                        Padding = new Thickness(12),
                        Child = text
                    }
                },
                MaxWidth = 860
            };

            await dialog.ShowAsync();
        }

        /// <summary>
        /// Shows a message in a wrapping TextBlock whose scroll viewer is capped at 420 pixels
        /// high, so long text scrolls instead of growing the dialog.
        /// </summary>
        private async Task ShowTextDialogAsync(string title, string message)
        {
            var dialog = new ContentDialog
            {
                XamlRoot = RootGrid.XamlRoot,
                Title = title,
                Content = new ScrollViewer
                {
                    MaxHeight = 420,
                    Content = new TextBlock
                    {
                        Text = message,
                        TextWrapping = TextWrapping.Wrap
                    }
                },
                CloseButtonText = "Close"
            };

            await dialog.ShowAsync();
        }

        /// <summary>
        /// Builds the same capped, wrapping message layout as ShowTextDialogAsync and is used for
        /// PCIe failure reports.
        /// </summary>
        private async Task ShowPcieResultDialogAsync(string title, string message)
        {
            var dialog = new ContentDialog
            {
                XamlRoot = RootGrid.XamlRoot,
                Title = title,
                Content = new ScrollViewer
                {
                    MaxHeight = 420,
                    Content = new TextBlock
                    {
                        Text = message,
                        TextWrapping = TextWrapping.Wrap
                    }
                },
                CloseButtonText = "Close"
            };

            await dialog.ShowAsync();
        }

        /// <summary>
        /// The caller's StackPanel becomes the scroll content, with the viewer capped at 520 pixels
        /// high.
        /// </summary>
        private async Task ShowPanelDialogAsync(string title, StackPanel content)
        {
            var dialog = new ContentDialog
            {
                XamlRoot = RootGrid.XamlRoot,
                Title = title,
                Content = new ScrollViewer
                {
                    MaxHeight = 520,
                    Content = content
                },
                CloseButtonText = "Close"
            };

            await dialog.ShowAsync();
        }

        private async Task ShowServicePropertiesAsync(ServiceRow service)
        {
            // The context bundles the service row, this window and serviceTarget. Its methods are
            // handed to the dialog below as callbacks.
            var context = new ServicePropertiesContext { service = service, owner = this, target = serviceTarget };
            Services.ServiceDependencies dependencies;
            Services.ServiceRecoverySettings recovery;

            try
            {
                // The progress ring is shown only while dependencies and recovery settings load.
                // The finally block hides it on both success and failure.
                ServiceScanProgress.IsActive = true;
                ServiceScanProgress.Visibility = Visibility.Visible;
                (dependencies, recovery) = await Task.Run(() => context.LoadDependenciesAndRecovery());
            }
            catch (Exception ex)
            {
                // On failure, the message is shown and the method returns, so no properties dialog
                // opens with partial data.
                var errorDialog = new ContentDialog
                {
                    XamlRoot = RootGrid.XamlRoot,
                    Title = "Unable to load service properties",
                    Content = ex.Message,
                    CloseButtonText = "Close"
                };
                await errorDialog.ShowAsync();
                return;
            }
            finally
            {
                ServiceScanProgress.IsActive = false;
                ServiceScanProgress.Visibility = Visibility.Collapsed;
            }

            // The model is built from the row plus the two freshly loaded values. The start mode
            // text combines the raw start mode with the delayed auto-start flag.
            var dialog = new ServicePropertiesDialog(
                new ServicePropertiesModel(
                    service.Name,
                    service.DisplayName,
                    service.Description,
                    service.PathName,
                    FormatServiceStartMode(service.RawStartMode, service.DelayedAutoStart),
                    service.StartName,
                    service.DesktopInteract,
                    service.State,
                    service.ProcessIdText,
                    service.ServiceType,
                    service.AcceptPause,
                    service.AcceptStop,
                    dependencies,
                    recovery),
                context.ApplyChanges,
                context.ExecuteRuntime,
                context.LoadAccountsAsync);
            dialog.XamlRoot = RootGrid.XamlRoot;
            await dialog.ShowAsync();
            // The service list is reloaded only when the dialog reports a change, so closing
            // without edits skips a rescan.
            if (dialog.Changed)
            {
                await LoadServicesAsync();
            }
        }
    }
}
