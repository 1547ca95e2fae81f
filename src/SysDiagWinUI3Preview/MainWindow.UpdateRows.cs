/*
 * Defines the row types that the window's update lists display: one per update, per history entry,
 * per source and per service. Each row takes its values once, through its constructor or
 * positional parameters, and derives display text from them in computed properties. Only UpdateRow
 * changes after creation, through IsSelected, and it announces that change so bound controls can
 * follow it.
 */
using LibreHardwareMonitor.Hardware;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;
using Microsoft.Win32;
using System;
using System.Buffers.Binary;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.Eventing.Reader;
using System.IO.Compression;
using System.Management;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Security.Principal;
using System.Text.Json;
using Windows.Foundation.Collections;
using Windows.Graphics;
using Windows.Media.Control;
using Windows.Storage.Pickers;
using Windows.System;
using Debugger = System.Diagnostics.Debugger;
using Process = System.Diagnostics.Process;

namespace SysDiagWinUI3Preview
{
    public sealed partial class MainWindow : Window
    {
        /// <summary>
        /// IsSelected is the only member that raises PropertyChanged, so a binding to any other
        /// property shows the value given at construction and never refreshes.
        /// </summary>
        public sealed class UpdateRow : INotifyPropertyChanged
        {
            private bool isSelected;

            public UpdateRow(
                string identity,
                string title,
                string description,
                string summary,
                string updateType,
                ulong maximumDownloadSize,
                bool isDownloaded,
                bool isOptional,
                bool isHidden,
                bool isInstalled,
                bool isUninstallable,
                string rebootBehavior,
                string supportUrl,
                SolidColorBrush statusBrush)
            {
                Identity = identity;
                Title = title;
                Description = description;
                Summary = summary;
                UpdateType = updateType;
                MaximumDownloadSize = maximumDownloadSize;
                IsDownloaded = isDownloaded;
                IsOptional = isOptional;
                IsHidden = isHidden;
                IsInstalled = isInstalled;
                IsUninstallable = isUninstallable;
                RebootBehavior = rebootBehavior;
                SupportUrl = supportUrl;
                StatusBrush = statusBrush;
            }

            public bool IsSelected
            {
                get => isSelected;
                set
                {
                    // Skipping equal assignments means setting true twice in a row raises
                    // PropertyChanged only once, which avoids redundant notifications to
                    // listeners.
                    if (isSelected == value)
                    {
                        return;
                    }

                    isSelected = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsSelected)));
                }
            }

            public string Identity { get; }
            public string Title { get; }
            public string Description { get; }
            public string Summary { get; }
            public string UpdateType { get; }
            public ulong MaximumDownloadSize { get; }
            public bool IsDownloaded { get; }
            public bool IsOptional { get; }
            public bool IsHidden { get; }
            public bool IsInstalled { get; }
            public bool IsUninstallable { get; }
            public string RebootBehavior { get; }
            public string SupportUrl { get; }
            public SolidColorBrush StatusBrush { get; }

            /// <summary>
            /// The text is recomputed by FormatBytes on every read from the fixed
            /// MaximumDownloadSize, so no change notification is needed.
            /// </summary>
            public string SizeText => FormatBytes(MaximumDownloadSize);
            /// <summary>
            /// Checks run in order, so the first true flag wins: installed and hidden yields
            /// "Installed", and hidden and downloaded yields "Hidden". Only when all three flags
            /// are false is "Not downloaded" shown.
            /// </summary>
            public string DownloadStatus =>
                IsInstalled ? "Installed"
                : IsHidden ? "Hidden"
                : IsDownloaded ? "Downloaded"
                : "Not downloaded";

            public event PropertyChangedEventHandler PropertyChanged;
        }

        public sealed record UpdateHistoryRow(
            DateTime Date,
            string Title,
            string Operation,
            string Result,
            int HResult,
            string ClientApplicationId,
            SolidColorBrush ResultBrush)
        {
            /// <summary>
            /// No culture is passed, so the month abbreviation follows the current culture; HH
            /// gives a 24-hour clock.
            /// </summary>
            public string DateText => Date.ToString("dd MMM yyyy HH:mm");
            /// <summary>
            /// X8 formats the int's two's-complement bits, so a negative value such as -1 becomes
            /// "HRESULT 0xFFFFFFFF" rather than a minus sign.
            /// </summary>
            public string HResultText => HResult == 0 ? "No error" : $"HRESULT 0x{HResult:X8}";
        }

        /// <summary>
        /// A positional record with no extra logic; equality compares all three values, including
        /// the brush reference.
        /// </summary>
        public sealed record UpdateSourceRow(
            string Name,
            string RegistrationText,
            SolidColorBrush StateBrush);

        public sealed partial record UpdateServiceHealthRow(
            string DisplayName,
            string Importance,
            string Detail,
            string StartModeText,
            string StateText,
            SolidColorBrush StateBrush);
    }
}
