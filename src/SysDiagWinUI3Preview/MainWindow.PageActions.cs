/*
 * Event handlers and a loader for the main window's Support, Timeline and Updates pages. Each one
 * disables its trigger, shows a progress indicator and page loading state, and hands the slow work
 * to a background job through Task.Run. It then applies the result on the UI thread and restores
 * the controls in a finally block. Shared window state includes the timeline flags, the cached
 * update search fields and the support bundle row collection.
 */
using Microsoft.UI.Text;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Windowing;
using Microsoft.UI;
using System;
using System.IO.Compression;
using System.Collections.Generic;
using System.Linq;
using Microsoft.UI.Xaml.Controls.Primitives;
using Windows.UI.ViewManagement;
using WinRT.Interop;
using System.IO;
using System.Management;
using System.Text.Json;
using Microsoft.Win32;
using System.Diagnostics.Eventing.Reader;
using System.Security.Principal;
using System.Net.NetworkInformation;
using System.Net.Http;
using System.Threading.Tasks;
using Windows.ApplicationModel.DataTransfer;
using Windows.Graphics;
using Windows.Storage;
using Windows.Storage.Pickers;
using Windows.System;
using Microsoft.UI.Xaml.Input;
using System.Collections.Concurrent;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Media;

namespace SysDiagWinUI3Preview;

public sealed partial class MainWindow : Window
{
	private async void ExportSupportBundleButton_Click(object sender, RoutedEventArgs e)
	{
		// The filter string follows the Win32 common-dialog form: description and pattern pairs
		// separated by null characters and ended by a double null. The suggested file name is
		// stamped with the local time.
		var path = NativeSaveFileDialog.Show(
			WindowNative.GetWindowHandle(this),
			"Export SysDiag support bundle",
			$"SysDiag-support-{DateTime.Now:yyyyMMdd-HHmmss}.zip",
			"ZIP archive (*.zip)\0*.zip\0All files (*.*)\0*.*\0\0",
			"zip");
		// When no path comes back, the handler stops before any control is touched.
		if (path is null)
			return;

		try
		{
			ExportSupportBundleButton.IsEnabled = false;
			SupportBundleProgress.IsActive = true;
			SupportBundleProgress.Visibility = Visibility.Visible;
			SupportBundleStatusText.Text = "Collecting diagnostics and building support bundle...";
			SetPageLoading(SupportPage, "Support", true,
				"Building diagnostic package...",
				"Collecting summaries, applying privacy controls, writing the ZIP, and preparing the contents list.",
				AssistantPoseGentle);

			// Controls are read here on the UI thread so that the background job only receives
			// plain values. Because IsChecked is a nullable bool, comparing with true turns an
			// indeterminate box into false.
			var options = new SupportBundle.SupportBundlePrivacyOptions
			{
				RedactUserName = SupportRedactUserNameCheckBox.IsChecked == true,
				RedactMachineName = SupportRedactMachineNameCheckBox.IsChecked == true,
				RedactSerialNumbers = SupportRedactSerialNumbersCheckBox.IsChecked == true,
				RedactIpAddresses = SupportRedactIpAddressesCheckBox.IsChecked == true,
				RedactFilePaths = SupportRedactFilePathsCheckBox.IsChecked == true,
				IncludeCrashDumpSummaries = SupportIncludeCrashDumpSummariesCheckBox.IsChecked == true,
				IncludeRawLogs = SupportIncludeRawLogsCheckBox.IsChecked == true
			};

			var result = await Task.Run(() => new SupportBundleJob { path = path, options = options }.Create());
			var info = new FileInfo(path);
			// The collection is bound before it is cleared, so the list then shows only this
			// bundle's entries, sorted by name.
			SupportBundleEntryList.ItemsSource = supportBundleEntryRows;
			supportBundleEntryRows.Clear();
			foreach (var entry in result.Entries.OrderBy(entry => entry.Name))
				supportBundleEntryRows.Add(new SupportBundleEntryRow(entry.Name, FormatBytes((ulong)Math.Max(0L, entry.SizeBytes))));
			SupportBundleEmptyPanel.Visibility = Visibility.Collapsed;
			SupportBundleEntryList.Visibility = Visibility.Visible;
			// With, for example, 3 warnings, this reads "3 section(s) could not be collected."
			var warningText = result.Warnings.Count == 0
				? "No collection warnings."
				: $"{result.Warnings.Count} section(s) could not be collected. See collection-warnings.txt inside the bundle.";
			SupportBundleStatusText.Text = $"Created {Path.GetFileName(path)} ({FormatBytes((ulong)Math.Max(0L, info.Length))}). Privacy controls applied. {warningText}";

			var dialog = new ContentDialog
			{
				XamlRoot = RootGrid.XamlRoot,
				Title = "Support bundle exported",
				Content = $"{result.Entries.Count} files were written to {path}\n\n{warningText}",
				CloseButtonText = "Close"
			};
			await dialog.ShowAsync();
		}
		catch (Exception ex)
		{
			// This handler catches failures from the job, from reading the file size and from the
			// success dialog.
			SupportBundleStatusText.Text = $"Support bundle export failed: {ex.Message}";
			var dialog = new ContentDialog
			{
				XamlRoot = RootGrid.XamlRoot,
				Title = "Unable to export support bundle",
				Content = ex.Message,
				CloseButtonText = "Close"
			};
			await dialog.ShowAsync();
		}
		finally
		{
			// The finally block runs on success, failure and dialog close alike, so the button is
			// always re-enabled.
			SupportBundleProgress.IsActive = false;
			SupportBundleProgress.Visibility = Visibility.Collapsed;
			SetPageLoading(SupportPage, "Support", false, "", "", AssistantPoseGentle);
			ExportSupportBundleButton.IsEnabled = true;
		}
	}
	
	private async Task LoadTimelineAsync()
	{
		// Handlers run on the UI thread, so this check and the assignment below happen before any
		// await and block overlapping refreshes. The flag is cleared in finally, so a failed scan
		// does not lock the page.
		if (isLoadingTimeline)
			return;

		isLoadingTimeline = true;
		RefreshTimelineButton.IsEnabled = false;
		TimelineProgress.IsActive = true;
		TimelineProgress.Visibility = Visibility.Visible;
		TimelineWarningText.Text = "Reading event logs, Windows Update history, crash dumps, and current device state...";
		SetPageLoading(TimelinePage,
			"Timeline",
			true,
			"Building problem timeline...",
			"Correlating event logs, Windows Update history, crash dumps, services, devices, and current system state.",
			AssistantPosePointing);

		try
		{
			// The timeline does its collection in its constructor, so building it inside Task.Run
			// keeps the event log and dump reads off the UI thread. ApplyCorrelationTimeline then
			// runs after the await on the UI context.
			var timeline = await Task.Run(() => new SystemServices.Correlation.ProblemCorrelationTimeline());
			ApplyCorrelationTimeline(timeline);
			// This flag and the timestamp are set only after a successful apply.
			hasLoadedTimeline = true;
			LastUpdatedText.Text = $"Timeline updated {DateTime.Now:HH:mm:ss}";
		}
		catch (Exception ex)
		{
			TimelineWarningText.Text = $"Timeline scan failed: {ex.Message}";
			var dialog = new ContentDialog
			{
				XamlRoot = RootGrid.XamlRoot,
				Title = "Timeline scan failed",
				Content = ex.Message,
				CloseButtonText = "Close"
			};
			await dialog.ShowAsync();
		}
		finally
		{
			TimelineProgress.IsActive = false;
			TimelineProgress.Visibility = Visibility.Collapsed;
			SetPageLoading(TimelinePage, "Timeline", false, "", "", AssistantPosePointing);
			RefreshTimelineButton.IsEnabled = true;
			isLoadingTimeline = false;
		}
	}

	private async void HideUpdatesButton_Click(object sender, RoutedEventArgs e)
	{
		// Nothing happens until an update search has filled pendingUpdates.
		if (pendingUpdates == null)
			return;
		var selected = GetSelectedVisibleUpdates();
		if (selected.Count == 0)
			return;

		// DefaultButton is Close, so pressing Enter cancels instead of hiding.
		var dialog = new ContentDialog
		{
			XamlRoot = RootGrid.XamlRoot,
			Title = $"Hide {selected.Count} {(selected.Count == 1 ? "update" : "updates")}?",
			Content = "Hidden updates will not be offered by normal Windows Update searches until they are unhidden.",
			PrimaryButtonText = "Hide",
			CloseButtonText = "Cancel",
			DefaultButton = ContentDialogButton.Close
		};
		if (await dialog.ShowAsync() != ContentDialogResult.Primary)
			return;

		SetUpdateOperationBusy(true, "Hiding selected updates...");
		// Each selected row is changed on its own by UpdateVisibilityController, so a row missing
		// from the saved search result becomes a per-item failure and the rest still change.
		var result = await Task.Run(() => new UpdateHideJob { owner = this, selected = selected }.Run());
		// Busy state is cleared before the result dialog, and the list is then reloaded so it
		// shows the new visibility.
		SetUpdateOperationBusy(false);
		await ShowUpdateOperationResultAsync("Update visibility", result);
		await LoadUpdatesAsync();
	}

	private async void InstallUpdatesButton_Click(object sender, RoutedEventArgs e)
	{
		// Installation needs all three update search fields to be set.
		if (pendingUpdates == null || updateState == null || updateErrors == null)
			return;
		var selected = GetSelectedVisibleUpdates();
		// The handler stops without a message if any selected update is not yet downloaded. One
		// pending download among five selected therefore blocks the whole install.
		if (selected.Count == 0 || selected.Any(update => !update.IsDownloaded))
			return;

		var dialog = new ContentDialog
		{
			XamlRoot = RootGrid.XamlRoot,
			Title = $"Install {selected.Count} {(selected.Count == 1 ? "update" : "updates")}?",
			Content = "Windows will install only the selected, already-downloaded updates. A restart may be required.",
			PrimaryButtonText = "Install",
			CloseButtonText = "Cancel",
			DefaultButton = ContentDialogButton.Close
		};
		if (await dialog.ShowAsync() != ContentDialogResult.Primary)
			return;

		SetUpdateOperationBusy(true, "Installing selected Windows updates...");
		var result = await Task.Run(() => new UpdateInstallJob { owner = this, selected = selected }.Run());
		SetUpdateOperationBusy(false);
		await ShowUpdateOperationResultAsync("Update installation", result);
		// The list is reloaded after the result dialog closes, so rows show their post-install
		// state.
		await LoadUpdatesAsync();
	}
}
