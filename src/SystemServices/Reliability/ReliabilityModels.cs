/*
 * Defines three immutable value records for reliability data: recorded events, stability-index
 * samples and findings built from them. None of them checks its input. Equality compares every
 * property, and `with` copies can replace any of them.
 */
using System;

namespace SystemServices.Reliability
{
    public sealed record ReliabilityRecordInfo(
        DateTime TimeGenerated,
        string Category,
        string Severity,
        string ProductName,
        string SourceName,
        uint EventIdentifier,
        string LogFile,
        string Message,
        string User,
        string ComputerName)
    {
        #region Properties

        /// <summary>
        /// Each explicit property replaces the one the positional record would generate and takes
        /// the parameter of the same name, so construction and deconstruction still line up with
        /// the parameter order.
        /// </summary>
        public DateTime TimeGenerated { get; init; } = TimeGenerated;

        public string Category { get; init; } = Category;

        public string Severity { get; init; } = Severity;

        public string ProductName { get; init; } = ProductName;

        public string SourceName { get; init; } = SourceName;

        /// <summary>
        /// Unsigned, so an identifier can never be negative.
        /// </summary>
        public uint EventIdentifier { get; init; } = EventIdentifier;

        public string LogFile { get; init; } = LogFile;

        public string Message { get; init; } = Message;

        public string User { get; init; } = User;

        public string ComputerName { get; init; } = ComputerName;

        #endregion Properties
    }

    /// <summary>
    /// One stability reading, with the start and end of the window it measured.
    /// </summary>
    public sealed record ReliabilityStabilitySample(
        DateTime TimeGenerated,
        DateTime StartMeasurementDate,
        DateTime EndMeasurementDate,
        double SystemStabilityIndex)
    {
        #region Properties

        public DateTime TimeGenerated { get; init; } = TimeGenerated;

        public DateTime StartMeasurementDate { get; init; } = StartMeasurementDate;

        public DateTime EndMeasurementDate { get; init; } = EndMeasurementDate;

        /// <summary>
        /// Any double is accepted; no range is enforced here.
        /// </summary>
        public double SystemStabilityIndex { get; init; } = SystemStabilityIndex;

        #endregion Properties
    }

    /// <summary>
    /// Severity is free text rather than an enum, so every value of it is accepted as given.
    /// </summary>
    public sealed record ReliabilityFinding(
        string Severity,
        string Title,
        string Detail,
        string Recommendation,
        string Evidence)
    {
        #region Properties

        public string Severity { get; init; } = Severity;

        public string Title { get; init; } = Title;

        public string Detail { get; init; } = Detail;

        public string Recommendation { get; init; } = Recommendation;

        public string Evidence { get; init; } = Evidence;

        #endregion Properties
    }
}
