#pragma warning disable 1591

using System;
using System.Linq;

namespace SysDiagWinUI3Preview
{
    public sealed partial class MainWindow : global::Microsoft.UI.Xaml.Window, global::Microsoft.UI.Xaml.Markup.IComponentConnector
    {
        /// <summary>
        /// Single-flight loader for the Security page. Re-entry is refused by isLoadingSecurity,
        /// which is checked and set before the first await, so two calls on the UI thread cannot
        /// both start a scan.
        /// </summary>
        private async global::System.Threading.Tasks.Task LoadSecurityAsync()
        {
            if (isLoadingSecurity)
            {
                return;
            }
            isLoadingSecurity = true;
            RefreshSecurityButton.IsEnabled = false;
            SecurityProgress.IsActive = true;
            SecurityProgress.Visibility = global::Microsoft.UI.Xaml.Visibility.Visible;
            SecurityWarningText.Text = "Reading Secure Boot, TPM, Defender, firewall, UAC, BitLocker, VBS, and update-reboot state...";
            SetPageLoading(SecurityPage, "Security", true, "Checking security posture...", "Reading Secure Boot, TPM, BitLocker, Defender, firewall, UAC, local administrators, remote access, SMB shares, VBS, and warnings.", AssistantPoseGentle);

            try
            {
                // Only the construction of the posture object runs on a pool thread.
                // ApplySecurityPosture touches controls, so it runs after the await, back on the
                // UI thread.
                SecurityPosture.SecurityPostureInfo info = await global::System.Threading.Tasks.Task.Run(() => new global::SecurityPosture.SecurityPostureInfo());
                ApplySecurityPosture(info);
                // Set only when the scan was applied; a failed scan leaves the flag as it was.
                hasLoadedSecurity = true;
                LastUpdatedText.Text = $"Security updated {DateTime.Now:HH:mm:ss}";
            }
            catch (global::System.Exception ex)
            {
                SecurityWarningText.Text = "Security posture scan failed: " + ex.Message;
                global::Microsoft.UI.Xaml.Controls.ContentDialog dialog = new global::Microsoft.UI.Xaml.Controls.ContentDialog
                {
                    // A ContentDialog in a desktop WinUI 3 window needs a XamlRoot before
                    // ShowAsync, or showing it fails.
                    XamlRoot = RootGrid.XamlRoot,
                    Title = "Security posture scan failed",
                    Content = ex.Message,
                    CloseButtonText = "Close"
                };
                await dialog.ShowAsync();
            }
            finally
            {
                // Runs on success and on failure, after any error dialog has closed. The flag is
                // cleared last, so a new load cannot start while controls are still being reset.
                SecurityProgress.IsActive = false;
                SecurityProgress.Visibility = global::Microsoft.UI.Xaml.Visibility.Collapsed;
                SetPageLoading(SecurityPage, "Security", false, "", "", AssistantPoseGentle);
                RefreshSecurityButton.IsEnabled = true;
                isLoadingSecurity = false;
            }
        }

        /// <summary>
        /// Same shape as LoadSecurityAsync, guarded by isLoadingStartup.
        /// </summary>
        private async global::System.Threading.Tasks.Task LoadStartupAsync()
        {
            if (isLoadingStartup)
            {
                return;
            }
            isLoadingStartup = true;
            RefreshStartupButton.IsEnabled = false;
            // The per-entry actions are locked too, because the scan replaces the entries they act
            // on.
            EnableStartupEntryButton.IsEnabled = false;
            DisableStartupEntryButton.IsEnabled = false;
            CopyStartupCommandButton.IsEnabled = false;
            OpenStartupFileButton.IsEnabled = false;
            StartupProgress.IsActive = true;
            StartupProgress.Visibility = global::Microsoft.UI.Xaml.Visibility.Visible;
            StartupWarningText.Text = "Scanning registry Run keys, Startup folders, logon and boot scheduled tasks, and automatic services...";
            SetPageLoading(StartupPage, "Startup", true, "Scanning startup entries...", "Checking Run keys, Startup folders, scheduled tasks, boot drivers, automatic services, and broken entries.", AssistantPosePointing);

            try
            {
                SystemServices.Startup.StartupAutostartInfo info = await global::System.Threading.Tasks.Task.Run(() => new global::SystemServices.Startup.StartupAutostartInfo());
                ApplyStartupAutostart(info);
                hasLoadedStartup = true;
                LastUpdatedText.Text = $"Startup updated {DateTime.Now:HH:mm:ss}";
            }
            catch (global::System.Exception ex)
            {
                StartupWarningText.Text = "Startup analyzer failed: " + ex.Message;
                global::Microsoft.UI.Xaml.Controls.ContentDialog dialog = new global::Microsoft.UI.Xaml.Controls.ContentDialog
                {
                    XamlRoot = RootGrid.XamlRoot,
                    Title = "Startup analyzer failed",
                    Content = ex.Message,
                    CloseButtonText = "Close"
                };
                await dialog.ShowAsync();
            }
            finally
            {
                StartupProgress.IsActive = false;
                StartupProgress.Visibility = global::Microsoft.UI.Xaml.Visibility.Collapsed;
                SetPageLoading(StartupPage, "Startup", false, "", "", AssistantPosePointing);
                RefreshStartupButton.IsEnabled = true;
                isLoadingStartup = false;
                // The entry actions are not re-enabled blindly. UpdateStartupActionButtons decides
                // them once the scan has finished and the flag is clear.
                UpdateStartupActionButtons();
            }
        }

        private async void PauseUpdatesButton_Click(object sender, global::Microsoft.UI.Xaml.RoutedEventArgs e)
        {
            var dialog = new global::Microsoft.UI.Xaml.Controls.ContentDialog
            {
                XamlRoot = RootGrid.XamlRoot,
                Title = "Pause automatic updates temporarily?",
                Content = "This uses the public Windows Update Agent pause call. Windows treats it as temporary, usually for a short maintenance window.",
                PrimaryButtonText = "Pause updates",
                CloseButtonText = "Cancel",
                DefaultButton = global::Microsoft.UI.Xaml.Controls.ContentDialogButton.Close
            };
            if (await dialog.ShowAsync() != global::Microsoft.UI.Xaml.Controls.ContentDialogResult.Primary)
            {
                return;
            }

            // The busy state is dropped before the result dialog, so the page is usable again
            // while the outcome is read.
            SetUpdateOperationBusy(true, "Pausing automatic updates...");
            global::WinUpdates.UpdateOperationResult result = await global::System.Threading.Tasks.Task.Run(() => new global::WinUpdates.AutomaticUpdateConfiguration().Pause());
            SetUpdateOperationBusy(false, null);
            await ShowUpdateOperationResultAsync("Pause updates", result);
            ShowUpdateSettingsStatus(result.Result, result.Success ? global::Microsoft.UI.Xaml.Controls.InfoBarSeverity.Success : global::Microsoft.UI.Xaml.Controls.InfoBarSeverity.Error);
            await LoadUpdatesAsync();
            // Reset just before the settings reload, after the update list has refreshed.
            updateSettingsLoaded = false;
            await LoadAutomaticUpdateSettingsAsync();
        }

        private async global::System.Threading.Tasks.Task<string> PickFolderAsync()
        {
            var picker = new global::Windows.Storage.Pickers.FolderPicker
            {
                SuggestedStartLocation = global::Windows.Storage.Pickers.PickerLocationId.Downloads
            };
            // A FolderPicker needs at least one file-type filter before it can be shown.
            picker.FileTypeFilter.Add("*");
            // Desktop apps must give the picker an owner window handle, or it cannot open.
            global::WinRT.Interop.InitializeWithWindow.Initialize(picker, global::WinRT.Interop.WindowNative.GetWindowHandle(this));
            var folder = await picker.PickSingleFolderAsync();
            // Null when the user cancels the picker.
            return folder?.Path;
        }

        private async global::System.Threading.Tasks.Task<string> AskDriveLetterAsync()
        {
            var box = new global::Microsoft.UI.Xaml.Controls.TextBox
            {
                Header = "Drive letter",
                PlaceholderText = "E",
                MaxLength = 2,
                Width = 220
            };
            var dialog = new global::Microsoft.UI.Xaml.Controls.ContentDialog
            {
                XamlRoot = RootGrid.XamlRoot,
                Title = "Choose a drive letter",
                Content = box,
                PrimaryButtonText = "Continue",
                CloseButtonText = "Cancel",
                DefaultButton = global::Microsoft.UI.Xaml.Controls.ContentDialogButton.Primary
            };
            if (await dialog.ShowAsync() != global::Microsoft.UI.Xaml.Controls.ContentDialogResult.Primary)
            {
                return null;
            }
            // Accepts "e", "E:", "e:\" or "E/". For example, "e:" becomes "e" and then "E".
            // MaxLength is 2 so the colon form fits.
            string letter = box.Text.Replace("\0", "").Trim().TrimEnd(':', '\\', '/');
            // Empty input and two-letter input are rejected here.
            if (letter.Length != 1 || !char.IsLetter(letter[0]))
            {
                await ShowDiskManagerResultDialogAsync("Invalid drive letter", "Enter one letter from A through Z.");
                return null;
            }
            string selected = char.ToUpperInvariant(letter[0]).ToString();
            // Checked against the partitions in diskManagerRows, i.e. the last listing loaded into
            // the page.
            if (AllPartitions(diskManagerRows).Any(partition => IsPartitionOnDriveLetter(partition, selected)))
            {
                await ShowDiskManagerResultDialogAsync("Drive letter already in use", selected + ": is already assigned to another volume.");
                return null;
            }
            return selected;
        }

        private async global::System.Threading.Tasks.Task<global::System.UInt64?> ReviewPartitionHardDiskSizeAsync(global::SysDiagWinUI3Preview.MainWindow.PartitionRow partition)
        {
            // End of the partition on the disk, i.e. offset plus size. For example, offset 16 MiB
            // and size 512 MiB give 528 MiB. It is larger than the size whenever the offset is
            // above zero.
            ulong originalHardDiskBytes = partition.OffsetBytes + partition.SizeBytes;
            ulong currentSizeBytes = partition.SizeBytes;
            var sizeLabel = new global::Microsoft.UI.Xaml.Controls.TextBlock
            {
                Text = "Hard-disk size",
                FontWeight = global::Microsoft.UI.Text.FontWeights.SemiBold
            };
            // The minimum is rounded up to a whole MiB. A 1.5 MiB minimum gives 2, and no minimum
            // gives 0.
            double currentMinimumMb = Math.Ceiling((partition.SupportedSizeMinBytes ?? 0) / BytesPerMib);
            // The box starts at the current size rounded up, and never below the minimum.
            double defaultMb = Math.Max(currentMinimumMb, Math.Ceiling(currentSizeBytes / BytesPerMib));
            var sizeBox = new global::Microsoft.UI.Xaml.Controls.NumberBox
            {
                PlaceholderText = "Size in MB",
                Minimum = currentMinimumMb,
                Value = defaultMb,
                SpinButtonPlacementMode = global::Microsoft.UI.Xaml.Controls.NumberBoxSpinButtonPlacementMode.Inline,
                Width = 220
            };
            var sizeFormatText = new global::Microsoft.UI.Xaml.Controls.TextBlock
            {
                Foreground = (global::Microsoft.UI.Xaml.Media.Brush)global::Microsoft.UI.Xaml.Application.Current.Resources["TextFillColorSecondaryBrush"],
                Text = $"Currently {FormatBytes(currentSizeBytes)} | {FormatBytes(originalHardDiskBytes)} hard disk"
            };
            var warning = new global::Microsoft.UI.Xaml.Controls.TextBlock
            {
                TextWrapping = global::Microsoft.UI.Xaml.TextWrapping.WrapWholeWords,
                Foreground = (global::Microsoft.UI.Xaml.Media.Brush)global::Microsoft.UI.Xaml.Application.Current.Resources["SystemControlErrorTextForegroundBrush"]
            };
            // Built once and reused on every pass of the loop, so the typed value survives an
            // error dialog.
            var container = new global::Microsoft.UI.Xaml.Controls.StackPanel
            {
                Spacing = 8,
                Width = 360,
                Children = { sizeLabel, sizeBox, sizeFormatText, warning }
            };
            // Each validation failure shows its message and then reopens the dialog. Only Cancel
            // or a valid size leaves the loop.
            while (true)
            {
                var dialog = new global::Microsoft.UI.Xaml.Controls.ContentDialog
                {
                    XamlRoot = RootGrid.XamlRoot,
                    Title = "Change partition hard-disk size",
                    Content = container,
                    PrimaryButtonText = "Continue",
                    CloseButtonText = "Cancel",
                    DefaultButton = global::Microsoft.UI.Xaml.Controls.ContentDialogButton.Primary
                };
                if (await dialog.ShowAsync() != global::Microsoft.UI.Xaml.Controls.ContentDialogResult.Primary)
                {
                    return null;
                }
                // The closed dialog lets go of the panel, so the next pass can show it again.
                dialog.Content = null;
                // An empty NumberBox holds NaN, which passes this test. The checked conversion
                // below then throws, so it ends in the "too large" branch.
                if (sizeBox.Value <= 0)
                {
                    await ShowDiskManagerResultDialogAsync("Invalid hard-disk size", "The hard-disk size must be greater than zero.");
                    continue;
                }
                ulong requestedHardDiskBytes;
                try
                {
                    // Checked, so a value beyond the ulong range throws instead of wrapping. The
                    // value is rounded to the nearest byte.
                    requestedHardDiskBytes = checked((ulong)Math.Round(sizeBox.Value * BytesPerMib));
                }
                catch (OverflowException)
                {
                    await ShowDiskManagerResultDialogAsync("Hard-disk size too large", "The requested hard-disk size cannot be represented.");
                    continue;
                }
                // Compared in bytes, because the MiB shown in the box was rounded up.
                if (requestedHardDiskBytes < (partition.SupportedSizeMinBytes ?? 0))
                {
                    await ShowDiskManagerResultDialogAsync("Requested size below minimum", FormatBytes(partition.SupportedSizeMinBytes ?? 0) + " is the minimum operational size.");
                    continue;
                }
                // Applies only when the partition has an offset and the request reaches its end.
                // For example, offset 1 MiB and size 99 MiB give an end of 100 MiB, so a request
                // of 100 MiB asks for confirmation.
                if (originalHardDiskBytes > currentSizeBytes && requestedHardDiskBytes >= originalHardDiskBytes)
                {
                    var confirm = new global::Microsoft.UI.Xaml.Controls.ContentDialog
                    {
                        XamlRoot = RootGrid.XamlRoot,
                        Title = "Request the full remaining space",
                        Content = "The requested size is at the 100% limit exposed by Windows, which can leave a small unused area. The app will request Windows' full remaining-space calculation instead of the exact visible size.",
                        PrimaryButtonText = "Continue",
                        CloseButtonText = "Cancel",
                        DefaultButton = global::Microsoft.UI.Xaml.Controls.ContentDialogButton.Close
                    };
                    // Cancelling this confirmation abandons the whole resize; the size dialog is
                    // not reopened.
                    if (await confirm.ShowAsync() != global::Microsoft.UI.Xaml.Controls.ContentDialogResult.Primary)
                    {
                        return null;
                    }
                }
                return requestedHardDiskBytes;
            }
        }
    }
}
