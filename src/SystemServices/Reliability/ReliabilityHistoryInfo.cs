using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;

namespace SystemServices.Reliability
{
    /// <summary>
    /// Reads the Reliability Monitor history when constructed: the records of WMI
    /// Win32_ReliabilityRecords (newest first, each given a category and severity by Classify) and
    /// the stability index samples of Win32_ReliabilityStabilityMetrics (oldest first), then builds
    /// the findings. A class that cannot be read (the RAC task disabled, or not Windows) adds a line
    /// to Warnings and leaves its list empty.
    /// </summary>
    public sealed class ReliabilityHistoryInfo
    {
        private static readonly Dictionary<string, string> Recommendations = new()
        {
            ["Windows failure"] = "Open Crash dumps and the Timeline to see what came just before; check drivers, power and temperatures.",
            ["Application failure"] = "Update or reinstall the application named most often; the record message names the faulting module.",
            ["Hardware failure"] = "Check drivers and firmware of the device named in the report, and the GPU and storage health.",
            ["Update failure"] = "Retry on the Updates page; failures that repeat point to the update components (Repair page).",
            ["Install failure"] = "Run the installer again as administrator; the MSI message gives its error code.",
            ["Miscellaneous failure"] = "Read the problem reports of the product named most often."
        };

        public List<ReliabilityRecordInfo> Records { get; } = [];
        public List<ReliabilityStabilitySample> StabilitySamples { get; } = [];
        public List<ReliabilityFinding> Findings { get; }
        public List<string> Warnings { get; } = [];

        public ReliabilityHistoryInfo()
        {
            Read("Reliability records", "SELECT TimeGenerated, SourceName, ProductName, EventIdentifier, Logfile, Message, User, ComputerName FROM Win32_ReliabilityRecords", item =>
            {
                string source = item["SourceName"] as string ?? "";
                uint id = Convert.ToUInt32(item["EventIdentifier"] ?? 0u);
                string message = item["Message"] as string ?? "";
                (string category, string severity) = Classify(source, id, message);
                Records.Add(new ReliabilityRecordInfo(ToDate(item["TimeGenerated"]), category, severity, item["ProductName"] as string ?? "", source, id,
                    item["Logfile"] as string ?? "", message, item["User"] as string ?? "", item["ComputerName"] as string ?? ""));
            });
            Read("Stability index", "SELECT TimeGenerated, StartMeasurementDate, EndMeasurementDate, SystemStabilityIndex FROM Win32_ReliabilityStabilityMetrics", item =>
                StabilitySamples.Add(new ReliabilityStabilitySample(ToDate(item["TimeGenerated"]), ToDate(item["StartMeasurementDate"]),
                    ToDate(item["EndMeasurementDate"]), Convert.ToDouble(item["SystemStabilityIndex"] ?? 0.0))));
            Records.Sort((a, b) => b.TimeGenerated.CompareTo(a.TimeGenerated));
            StabilitySamples.Sort((a, b) => a.TimeGenerated.CompareTo(b.TimeGenerated));
            Findings = BuildFindings(Records, StabilitySamples);
        }

        private void Read(string source, string query, Action<ManagementBaseObject> add)
        {
            try
            {
                using ManagementObjectSearcher searcher = new(@"root\cimv2", query);
                using ManagementObjectCollection results = searcher.Get();
                foreach (ManagementBaseObject item in results)
                {
                    using (item)
                    {
                        add(item);
                    }
                }
            }
            catch (Exception exception)
            {
                Warnings.Add($"{source}: {exception.Message}");
            }
        }

        private static DateTime ToDate(object? value) => value is string text ? ManagementDateTimeConverter.ToDateTime(text) : DateTime.MinValue;

        /// <summary>
        /// Category and severity (Critical, Warning or Info) of a record, from its source and event
        /// id as Reliability Monitor sorts them: crashes and unexpected shutdowns are Windows
        /// failures, Application Error 1000 and Application Hang 1002 application failures, a WER
        /// LiveKernelEvent report a hardware failure (other WER reports miscellaneous failures),
        /// WindowsUpdateClient 20 an update failure, MsiInstaller 11708 or a failed MSI an install
        /// failure. Successful updates, installs and driver changes are Info.
        /// </summary>
        internal static (string Category, string Severity) Classify(string source, uint eventId, string message)
        {
            bool Has(string part) => source.Contains(part, StringComparison.OrdinalIgnoreCase);
            if (Has("BugCheck") || Has("SystemErrorReporting") || (Has("Kernel-Power") && eventId == 41) || (Has("EventLog") && eventId == 6008))
                return ("Windows failure", "Critical");
            if (Has("Application Error") || Has("Application Hang"))
                return ("Application failure", "Critical");
            if (Has("Windows Error Reporting"))
                return message.Contains("LiveKernelEvent", StringComparison.OrdinalIgnoreCase) ? ("Hardware failure", "Critical") : ("Miscellaneous failure", "Warning");
            if (Has("WindowsUpdateClient"))
                return eventId == 20 ? ("Update failure", "Warning") : ("Windows Update", "Info");
            if (Has("MsiInstaller"))
                return eventId == 11708 || message.Contains("failed", StringComparison.OrdinalIgnoreCase) ? ("Install failure", "Warning") : ("Software change", "Info");
            return Has("Pnp") || Has("Driver") ? ("Driver change", "Info") : ("Other", "Info");
        }

        /// <summary>
        /// One finding per failure category (Critical or Warning records) naming its count, the
        /// products seen most and the latest record; one for a latest stability index under 5
        /// (Critical under 3); when records exist but none fails, one Info finding that says so.
        /// Most severe first.
        /// </summary>
        internal static List<ReliabilityFinding> BuildFindings(IReadOnlyList<ReliabilityRecordInfo> records, IReadOnlyList<ReliabilityStabilitySample> samples)
        {
            List<ReliabilityFinding> findings = records
                .Where(record => record.Severity != "Info")
                .GroupBy(record => record.Category)
                .Select(group =>
                {
                    ReliabilityRecordInfo latest = group.MaxBy(record => record.TimeGenerated)!;
                    string products = string.Join(", ", group.GroupBy(record => record.ProductName.Length > 0 ? record.ProductName : record.SourceName)
                        .OrderByDescending(product => product.Count()).Take(3).Select(product => $"{product.Key} ({product.Count()})"));
                    return new ReliabilityFinding(latest.Severity, $"{group.Key}: {group.Count()} record(s)", $"Most often: {products}. Latest {latest.TimeGenerated:g}.",
                        Recommendations.GetValueOrDefault(group.Key, ""), $"{latest.SourceName} event {latest.EventIdentifier}: {latest.Message}");
                })
                .ToList();

            if (samples.Count > 0 && samples[^1].SystemStabilityIndex < 5)
            {
                ReliabilityStabilitySample last = samples[^1];
                findings.Add(new ReliabilityFinding(last.SystemStabilityIndex < 3 ? "Critical" : "Warning", $"Stability index is low: {last.SystemStabilityIndex:0.0} of 10",
                    $"Lowest of {samples.Count} samples: {samples.Min(sample => sample.SystemStabilityIndex):0.0}.",
                    "The index falls with each failure and recovers over days without one; fix the failure categories listed here first.",
                    $"Win32_ReliabilityStabilityMetrics, {last.TimeGenerated:g}"));
            }

            if (findings.Count == 0 && records.Count > 0)
            {
                findings.Add(new ReliabilityFinding("Info", "No failures recorded", $"{records.Count} record(s), none of them a failure.", "", "Win32_ReliabilityRecords"));
            }

            return findings.OrderBy(finding => finding.Severity switch { "Critical" => 0, "Warning" => 1, _ => 2 }).ToList();
        }
    }
}
