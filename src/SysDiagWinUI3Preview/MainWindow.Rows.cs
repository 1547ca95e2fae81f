/*
 * Defines the row types that the main window shows in its plugin, GPU, GPU memory, live telemetry
 * and PCIe lists, with each value already turned into display text or a brush. Plugin, GPU, GPU
 * memory and PCIe rows are immutable records, so changing one means building a new record. Live
 * telemetry rows are the exception: one long-lived object can be refreshed in place, and bindings
 * hear about each field that changed.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Media;
using SystemServices.Plugins;

namespace SysDiagWinUI3Preview;

public sealed partial class MainWindow : Window
{
    /// <summary>
    /// Keeps the CustomCollectorPlugin object alongside its display strings and risk brush, so code
    /// that works with a row can reach the plugin it came from.
    /// </summary>
    public sealed record PluginRow(
        string Name,
        string Description,
        string Category,
        string Risk,
        string Status,
        string Timeout,
        string ManifestPath,
        string Command,
        string Arguments,
        SolidColorBrush RiskBrush,
        CustomCollectorPlugin Plugin);

    public sealed record GpuRow(
        string Name,
        string Vram,
        string Driver,
        string DriverDate,
        string MemoryType);

    /// <summary>
    /// Every memory figure is a preformatted string, and Explanation holds free text that is shown
    /// next to the numbers.
    /// </summary>
    public sealed record GpuMemoryRow(
        string Name,
        string DedicatedVideoMemory,
        string SharedSystemMemory,
        string DedicatedSystemMemory,
        string LocalBudgetUsage,
        string NonLocalBudgetUsage,
        string WindowsMemoryClass,
        string VramTechnology,
        string SourceDetail,
        string Explanation);

    /// <summary>
    /// The setters are private, so after construction the only way to change a row is UpdateFrom,
    /// which copies from another row.
    /// </summary>
    public sealed class LiveTelemetryRow : INotifyPropertyChanged
    {
        private string name;
        private string temperature;
        private string frequency;
        private string detail;
        private string sensorLine;
        private SolidColorBrush temperatureBrush;

        public LiveTelemetryRow(string name, string temperature, string frequency, string detail, string sensorLine, SolidColorBrush temperatureBrush)
        {
            this.name = name;
            this.temperature = temperature;
            this.frequency = frequency;
            this.detail = detail;
            this.sensorLine = sensorLine;
            this.temperatureBrush = temperatureBrush;
        }

        public event PropertyChangedEventHandler? PropertyChanged;

        public string Name
        {
            get => name;
            private set => SetValue(ref name, value, nameof(Name));
        }

        public string Temperature
        {
            get => temperature;
            private set => SetValue(ref temperature, value, nameof(Temperature));
        }

        public string Frequency
        {
            get => frequency;
            private set => SetValue(ref frequency, value, nameof(Frequency));
        }

        public string Detail
        {
            get => detail;
            private set => SetValue(ref detail, value, nameof(Detail));
        }

        public string SensorLine
        {
            get => sensorLine;
            private set => SetValue(ref sensorLine, value, nameof(SensorLine));
        }

        public SolidColorBrush TemperatureBrush
        {
            get => temperatureBrush;
            private set => SetValue(ref temperatureBrush, value, nameof(TemperatureBrush));
        }

        /// <summary>
        /// Copies all six properties in turn, and each setter raises an event only on a real
        /// change. For example, if only Temperature differs, exactly one PropertyChanged fires, for
        /// "Temperature". The source row is only read.
        /// </summary>
        public void UpdateFrom(LiveTelemetryRow row)
        {
            Name = row.Name;
            Temperature = row.Temperature;
            Frequency = row.Frequency;
            Detail = row.Detail;
            SensorLine = row.SensorLine;
            TemperatureBrush = row.TemperatureBrush;
        }

        /// <summary>
        /// Fills every value field with fixed "not reported" text and the window's MutedBrush, so a
        /// sensor with no live data still gets a row.
        /// </summary>
        public static LiveTelemetryRow Placeholder(string name, string detail)
            => new(name, "Not reported", "Clock: not reported", detail, "No live sensor source", MutedBrush);

        private void SetValue<T>(ref T field, T value, string propertyName)
        {
            // Uses the type's default equality, so an unchanged value leaves the field alone and
            // raises no event.
            if (EqualityComparer<T>.Default.Equals(field, value)) return;
            field = value;
            // Raised after the field is assigned, so handlers that read the property see the new
            // value. When nothing is subscribed, nothing is raised.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public sealed partial record PcieRow(
        string Severity,
        string DeviceId,
        string Name,
        string Manufacturer,
        string PnpClass,
        string Service,
        string Status,
        string Present,
        string InstallDate,
        uint ConfigCode,
        string Code,
        string RecommendedAction,
        string InfName,
        string DriverProvider,
        string DriverVersion,
        bool IsPci,
        string CurrentLink,
        string MaximumLink,
        string LinkStatus,
        string PayloadInfo,
        string ExpressSpecVersion,
        string AerCapability,
        SolidColorBrush SeverityBrush);
}
