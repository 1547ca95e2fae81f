/*
 * Defines the display rows that the partial MainWindow uses for its power, startup and reliability
 * reports. Each row is an immutable, sealed positional record of text already formatted for
 * display, plus one or more SolidColorBrush values that carry its color coding. Only the startup
 * entry row keeps a reference back to its source data.
 */
using System.Management;
using System.Net.NetworkInformation;
using Windows.Graphics;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;

using System.Net.Http;
using System.Text.Json;
using System.Security.Cryptography;
using System.IO.Compression;
using Microsoft.UI;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Windowing;
using LibreHardwareMonitor.Hardware;
using SystemServices.Performance;
using SystemServices.Startup;



namespace SysDiagWinUI3Preview
{
    public sealed partial class MainWindow : Window
    {
        /// <summary>
        /// Event time and event ID are held as preformatted strings, so the row does no formatting
        /// or sorting of its own.
        /// </summary>
        public sealed record PowerEventRow(
            string TimeText,
            string EventIdText,
            string Source,
            string Title,
            string Detail,
            SolidColorBrush SeverityBrush);
        /// <summary>
        /// Blockers, wake timers and batteries share one pattern: text fields plus a single brush
        /// that colors the whole row.
        /// </summary>
        public sealed record PowerBlockerRow(
            string Category,
            string Detail,
            SolidColorBrush SeverityBrush);
        public sealed record PowerWakeTimerRow(
            string Severity,
            string Detail,
            SolidColorBrush SeverityBrush);
        public sealed record PowerBatteryRow(
            string Name,
            string ChargeText,
            string HealthText,
            string Detail,
            SolidColorBrush SeverityBrush);
        /// <summary>
        /// Findings pair a Severity string with its own brush, so the text label and the color are
        /// set independently.
        /// </summary>
        public sealed record PowerFindingRow(
            string Area,
            string Severity,
            string Title,
            string Detail,
            string Recommendation,
            SolidColorBrush SeverityBrush);
        public sealed record StartupFindingRow(
            string Severity,
            string Title,
            string Detail,
            string Recommendation,
            string Evidence,
            SolidColorBrush SeverityBrush);
        /// <summary>
        /// Keeps the original StartupEntryInfo beside its flattened text. A row therefore carries
        /// both what is shown and the entry it came from, and uses three brushes for state, impact
        /// and action.
        /// </summary>
        public sealed record StartupEntryRow(
            StartupEntryInfo Entry,
            string Source,
            string Name,
            string State,
            string Impact,
            string Publisher,
            string Location,
            string Detail,
            string Command,
            string ExecutablePath,
            bool CanToggle,
            bool CanOpenFile,
            string ActionHint,
            SolidColorBrush StateBrush,
            SolidColorBrush ImpactBrush,
            SolidColorBrush ActionBrush)
        {
            /// <summary>
            /// Category is computed from Entry on each read and has no backing field, so record
            /// equality and deconstruction do not include it.
            /// </summary>
            public string Category => Entry.Category;
        }
        /// <summary>
        /// Has the same shape as StartupFindingRow.
        /// </summary>
        public sealed record ReliabilityFindingRow(
            string Severity,
            string Title,
            string Detail,
            string Recommendation,
            string Evidence,
            SolidColorBrush SeverityBrush);
    }
}
