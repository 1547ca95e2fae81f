/*
 * Event handlers on the main window for four operations: choosing which computer's services are
 * managed, building a ZIP collector package to run on another PC, downloading selected Windows
 * updates, and creating a simple volume on unallocated disk space. Each handler asks the user for
 * input or confirmation through a ContentDialog before acting. The heavy work runs on the thread
 * pool through Task.Run. The handler switches a section's busy state on before that work and off
 * after it, then refreshes that section by reloading services, updates or storage.
 */
using Microsoft.UI.Dispatching;
using Microsoft.UI;
using Microsoft.UI.Text;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Automation;
using Microsoft.UI.Xaml.Automation.Peers;
using Microsoft.UI.Xaml.Automation.Provider;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using System;
using System.Collections.Generic;
using System.Diagnostics.Eventing.Reader;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Management;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Security.Principal;
using System.Text.Json;
using System.Threading.Tasks;
using Vortice.DXGI;
using Windows.ApplicationModel.DataTransfer;
using Windows.Storage.Pickers;
using Windows.System;
using WinRT.Interop;
using TabViewItem = Microsoft.UI.Xaml.Controls.TabViewItem;
using Slider = Microsoft.UI.Xaml.Controls.Slider;
using Services;
using Hardware;
using WinUpdates;
using SystemServices.Remote;

using Color = Windows.UI.Color;

namespace SysDiagWinUI3Preview
{
    public sealed partial class MainWindow : Window
    {
        // =====================
        // REMOTE SERVICE MANAGEMENT METHODS
        // =====================

        private async void ConnectServiceComputerButton_Click(object sender, RoutedEventArgs e)
        {
            // Prefills the current remote machine name, so reopening the dialog shows what is
            // connected; it stays empty while the target is local, and a null MachineName also
            // becomes empty.
            var computerNameBox = new TextBox
            {
                Header = "Computer name",
                PlaceholderText = "Computer name, DNS name or \\\\computer",
                Text = serviceTarget.IsLocal ? string.Empty : serviceTarget.MachineName ?? string.Empty
            };

            var panel = new StackPanel { Spacing = 10 };
            panel.Children.Add(new TextBlock
            {
                Text = "The current Windows credentials are used. Remote Service Management, WMI, firewall rules, and permissions must allow the connection.",
                TextWrapping = TextWrapping.Wrap,
                Foreground = MutedBrush
            });
            panel.Children.Add(computerNameBox);

            var dialog = new ContentDialog
            {
                XamlRoot = RootGrid.XamlRoot,
                Title = "Choose service computer",
                Content = panel,
                PrimaryButtonText = "Connect",
                SecondaryButtonText = "This computer",
                CloseButtonText = "Cancel",
                DefaultButton = ContentDialogButton.Primary
            };

            // None means Cancel, Primary means Connect and Secondary means "This computer".
            ContentDialogResult result = await dialog.ShowAsync();
            if (result == ContentDialogResult.None)
            {
                return;
            }

            // Only Connect needs a name, and whitespace-only text counts as empty; returning here
            // leaves serviceTarget unchanged and reloads nothing.
            if (result == ContentDialogResult.Primary &&
                string.IsNullOrWhiteSpace(computerNameBox.Text))
            {
                var emptyDialog = new ContentDialog
                {
                    XamlRoot = RootGrid.XamlRoot,
                    Title = "Computer name required",
                    Content = "Enter the computer that should be managed.",
                    CloseButtonText = "Close"
                };

                await emptyDialog.ShowAsync();
                return;
            }

            // The text is passed to ServiceTarget as typed, so forms like a DNS name or a leading
            // "\\" reach the constructor unchanged.
            serviceTarget = result == ContentDialogResult.Secondary
                ? ServiceTarget.Local
                : new ServiceTarget(computerNameBox.Text);

            // Clears the old search text and updates the target label before LoadServicesAsync
            // fetches the service list from the new target.
            ServiceSearchBox.Text = string.Empty;
            UpdateServiceTargetDisplay();
            await LoadServicesAsync();
        }

        private async void CreateRemotePackageButton_Click(object sender, RoutedEventArgs e)
        {
            // A local timestamp in yyyyMMdd-HHmmss form gives each package a distinct name that
            // sorts by creation time, down to the second.
            string defaultName =
                "SysDiag-remote-collector-" +
                DateTime.Now.ToString("yyyyMMdd-HHmmss") +
                ".zip";

            // The filter uses Win32 style: description and pattern pairs separated by null
            // characters and ended by a double null. A null path means the user cancelled the save
            // dialog.
            string? path = NativeSaveFileDialog.Show(
                WindowNative.GetWindowHandle(this),
                "Create SysDiag remote collector package",
                defaultName,
                "ZIP archive (*.zip)\0*.zip\0All files (*.*)\0*.*\0\0",
                "zip");

            if (path == null)
            {
                return;
            }

            // Busy state is set before the try so the finally block can clear it after both
            // success and failure.
            SetRemoteBusy(true, "Creating remote collector package...");

            try
            {
                // Building the ZIP on the thread pool keeps the window responsive; the code after
                // the await updates controls, so it relies on resuming on the UI thread.
                RemoteCollectorPackageResult result =
                    await Task.Run(() => new RemoteCollectorPackageJob { path = path }.Create());

                RemotePackageStatusText.Text = "Package ready";
                RemotePackageStatusText.Foreground = HealthyBrush;
                // Math.Max clamps a negative size to zero before the cast, because casting a
                // negative long such as -1 to ulong would give 18446744073709551615.
                RemotePackageMetaText.Text =
                    FormatBytes((ulong)Math.Max(0, result.SizeBytes)) +
                    " | " +
                    result.Entries.Count +
                    " files";

                RemoteSummaryText.Text =
                    "Created " +
                    Path.GetFileName(result.FilePath) +
                    ". Send this ZIP to the other PC. They extract it, run Collect-SysDiag.cmd as administrator, then send back the generated SysDiag-remote ZIP.";

                RemoteHealthPanel.Visibility = Visibility.Collapsed;

                var doneDialog = new ContentDialog
                {
                    XamlRoot = RootGrid.XamlRoot,
                    Title = "Remote collector package created",
                    Content = result.FilePath + "\n\nSend this package to the other machine. The returned support bundle can be inspected from this Remote diagnostics page.",
                    CloseButtonText = "Close"
                };

                await doneDialog.ShowAsync();
            }
            catch (Exception ex)
            {
                // On failure the message appears both in the summary text and in a dialog, and the
                // health panel is hidden as it is on success.
                RemotePackageStatusText.Text = "Package failed";
                RemotePackageStatusText.Foreground = CriticalBrush;
                RemoteSummaryText.Text = ex.Message;
                RemoteHealthPanel.Visibility = Visibility.Collapsed;

                await ShowSimpleDialogAsync("Remote package failed", ex.Message);
            }
            finally
            {
                // Runs even if the result dialog throws, so the remote page does not stay busy.
                SetRemoteBusy(false, "");
            }
        }

        private async void DownloadUpdatesButton_Click(object sender, RoutedEventArgs e)
        {
            // A null in any of these three fields means no update scan has finished, so the
            // handler does nothing.
            if (pendingUpdates == null || updateState == null || updateErrors == null)
            {
                return;
            }

            // Updates that are already downloaded are removed from the selection; if none are
            // left, no dialog appears.
            List<UpdateRow> selected = GetSelectedVisibleUpdates()
                .Where(update => !update.IsDownloaded)
                .ToList();

            if (selected.Count == 0)
            {
                return;
            }

            // Adds the reported maximum sizes, so updates of 50 MB and 200 MB give 250 MB in the
            // confirmation text.
            ulong maximumDownloadSize = selected.Aggregate(
                0UL,
                (total, update) => total + update.MaximumDownloadSize);

            var confirmDialog = new ContentDialog
            {
                XamlRoot = RootGrid.XamlRoot,
                Title = $"Download {selected.Count} " + (selected.Count == 1 ? "update?" : "updates?"),
                Content =
                    "Maximum reported download size: " +
                    FormatBytes(maximumDownloadSize) +
                    ".\n\nLicense terms required by the selected updates will be accepted.",
                PrimaryButtonText = "Download",
                CloseButtonText = "Cancel",
                DefaultButton = ContentDialogButton.Primary
            };

            // Any result other than Download, including closing the dialog, cancels the operation.
            if (await confirmDialog.ShowAsync() != ContentDialogResult.Primary)
            {
                return;
            }

            SetUpdateOperationBusy(true, "Downloading selected Windows updates...");

            // The job gets this window as owner along with the filtered list, and it runs on the
            // thread pool.
            UpdateOperationResult result =
                await Task.Run(() => new UpdateDownloadJob { owner = this, selected = selected }.Run());

            // Busy state is cleared before the result dialog so the page is usable while the
            // dialog is open.
            SetUpdateOperationBusy(false, null);

            await ShowUpdateOperationResultAsync("Update download", result);
            // Reloading refreshes download states, so updates fetched now show as downloaded and
            // are skipped next time.
            await LoadUpdatesAsync();
        }

        private async Task CreateSimpleVolumeAsync(PartitionRow range)
        {
            // Only one disk edit runs at a time; while another is active, this request is ignored.
            if (isEditingDisk)
            {
                return;
            }

            // A null draft means the user cancelled the volume settings prompt.
            SimpleVolumeDraft? draft = await PromptForSimpleVolumeAsync(range);
            if (draft == null)
            {
                return;
            }

            // DefaultButton is Close, so pressing Enter cancels this destructive action. A blank
            // drive letter is shown as "next available", and a letter such as "e" is shown as
            // "E:".
            var confirmDialog = new ContentDialog
            {
                XamlRoot = RootGrid.XamlRoot,
                Title = "Create simple volume?",
                Content =
                    $"Disk {range.DiskNumber}, unallocated space\n" +
                    $"Offset: {FormatBytes(range.OffsetBytes)}\n" +
                    $"Size: {FormatBytes(draft.SizeBytes)}\n" +
                    $"File system: {draft.FileSystem}\n" +
                    $"Label: {FormatEmptyLabel(draft.Label)}\n" +
                    "Drive letter: " +
                    (string.IsNullOrWhiteSpace(draft.DriveLetter)
                        ? "next available"
                        : draft.DriveLetter.ToUpperInvariant() + ":") +
                    "\n\nThis creates and formats a live partition. Make sure the selected unallocated space is correct.",
                PrimaryButtonText = "Create volume",
                CloseButtonText = "Cancel",
                DefaultButton = ContentDialogButton.Close
            };

            if (await confirmDialog.ShowAsync() != ContentDialogResult.Primary)
            {
                return;
            }

            SetDiskBusy(true, "Creating simple volume...");

            // Creation and formatting run on the thread pool, using the same range and draft that
            // were shown in the confirmation.
            SimpleVolumeManagerActionResult result = await Task.Run(() => CreateSimpleVolume(range, draft));

            SetDiskBusy(false, "");

            // Success picks the dialog title, and the formatted result supplies the details.
            await ShowDiskManagerResultDialogAsync(
                result.Success ? "Simple volume created" : "Create simple volume failed",
                FormatSimpleVolumeManagerActionResult(result));

            // Reloading storage shows the new partition in place of the unallocated space.
            await LoadStorageAsync();
        }
    }
}
