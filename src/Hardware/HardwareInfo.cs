/*
 * Fills the CPU, board, TPM, Secure Boot, memory and memory-profile properties once, in the
 * constructor, from WMI queries, the registry, the runtime's intrinsics checks and RamInfo. Each
 * property goes through Read, which catches any exception and builds a fallback value from
 * "Unavailable: message", so a failing query leaves the other properties filled. The memory
 * profile is judged from the modules on Ram, so Ram must be assigned first. TPM readiness needs a
 * method call that can fail without administrator rights; the other TPM fields are read even then.
 */
using System.Management;
using System.Runtime.Intrinsics.Arm;
using System.Runtime.Intrinsics.X86;
using Microsoft.Win32;

namespace Hardware;

public sealed record CpuIdentity(string Name, string Manufacturer, string Cores, string Architecture, string Features);

public sealed record BoardIdentity(string Model, string Manufacturer, string Version, string Serial, string Bios, string BiosDate);

/// <summary>
/// TPM state as text; the yes/no values are "Yes", "No" or "Unknown".
/// </summary>
public sealed record TpmStatus(
    string ManufacturerVersion,
    string PhysicalPresence,
    string SpecVersion,
    string SpecDetails,
    string Ready,
    string Enabled,
    string Activated,
    string Owned,
    string ReadinessDetail);

public sealed record MemoryProfile(string Status, string Confidence, string Speed, string Evidence);

/// <summary>
/// Reads the CPU, board and BIOS identity, TPM, Secure Boot and memory modules when constructed.
/// A part that cannot be read carries "Unavailable: reason" in its texts instead of failing the rest.
/// </summary>
public sealed class HardwareInfo
{
    private const string TpmNamespace = @"root\CIMV2\Security\MicrosoftTpm";

    public CpuIdentity Cpu { get; }
    public BoardIdentity Board { get; }
    public TpmStatus Tpm { get; }
    public string SecureBoot { get; }
    public RamInfo? Ram { get; }
    public MemoryProfile MemoryProfile { get; }

    public HardwareInfo()
    {
        // The fallback still calls CpuFeatures, because the intrinsics checks do not use WMI and
        // so still give a real answer when the processor query fails.
        Cpu = Read(ReadCpu, text => new CpuIdentity(text, text, text, text, CpuFeatures()));
        Board = Read(ReadBoard, text => new BoardIdentity(text, text, text, text, text, text));
        Tpm = Read(ReadTpm, text => new TpmStatus(text, text, text, text, text, text, text, text, text));
        // The default is null, so a missing key or value reaches DescribeSecureBoot as null and is
        // shown as not supported.
        SecureBoot = Read(() => DescribeSecureBoot(Registry.GetValue(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Control\SecureBoot\State", "UEFISecureBootEnabled", null)), text => text);
        // Unlike the other properties, a failure here leaves Ram null instead of holding an error
        // text.
        Ram = Read<RamInfo?>(() => new RamInfo(), _ => null);
        // Depends on Ram being set on the line above; when Ram is null the throw lands in Read's
        // catch and gives the status "Unavailable: memory modules could not be read" with
        // confidence "None".
        MemoryProfile = Read(() => EvaluateMemoryProfile(Ram?.RamModules ?? throw new InvalidOperationException("memory modules could not be read")),
            text => new MemoryProfile(text, "None", text, text));
    }

    /// <summary>
    /// Both the property value and its error fallback are built by the caller, so every record
    /// keeps its own shape on failure.
    /// </summary>
    private static T Read<T>(Func<T> read, Func<string, T> failed)
    {
        try
        {
            return read();
        }
        catch (Exception ex)
        {
            return failed($"Unavailable: {ex.Message}");
        }
    }

    private static ManagementObject? First(string query, string scope = @"root\CIMV2")
    {
        using ManagementObjectSearcher searcher = new(scope, query);
        return searcher.Get().Cast<ManagementObject>().FirstOrDefault();
    }

    /// <summary>
    /// A null object, a missing property or a blank value all become "Unknown"; for example "  "
    /// trims to length 0 and gives "Unknown".
    /// </summary>
    private static string Text(ManagementBaseObject? source, string property) =>
        source?[property]?.ToString()?.Trim() is { Length: > 0 } value ? value : "Unknown";

    private static CpuIdentity ReadCpu()
    {
        using ManagementObjectSearcher searcher = new("SELECT Name, Manufacturer, NumberOfCores, NumberOfLogicalProcessors, Architecture FROM Win32_Processor");
        List<ManagementObject> processors = searcher.Get().Cast<ManagementObject>().ToList();
        ManagementObject? first = processors.FirstOrDefault();
        // Counts are summed over every processor row, and a missing count adds 0; two rows of 8
        // cores and 16 threads each give "16 cores, 32 logical processors in 2 sockets".
        long cores = processors.Sum(cpu => Convert.ToInt64(cpu["NumberOfCores"] ?? 0));
        long threads = processors.Sum(cpu => Convert.ToInt64(cpu["NumberOfLogicalProcessors"] ?? 0));
        // Name, manufacturer and architecture come from the first row only; no rows at all gives
        // "Unknown" texts, architecture -1 ("Unknown") and "0 cores, 0 logical processors".
        return new CpuIdentity(
            Text(first, "Name"),
            Text(first, "Manufacturer"),
            $"{cores} cores, {threads} logical processors" + (processors.Count > 1 ? $" in {processors.Count} sockets" : ""),
            ArchitectureName(Convert.ToInt32(first?["Architecture"] ?? -1)),
            CpuFeatures());
    }

    /// <summary>
    /// The Win32_Processor Architecture code as a name.
    /// </summary>
    internal static string ArchitectureName(int code) => code switch
    {
        0 => "x86",
        5 => "ARM",
        6 => "Itanium",
        9 => "x64",
        12 => "ARM64",
        _ => "Unknown"
    };

    /// <summary>
    /// The instruction set extensions this process can use, from the runtime's intrinsics checks.
    /// </summary>
    internal static string CpuFeatures()
    {
        (bool Supported, string Name)[] features =
        [
            (Sse42.IsSupported, "SSE4.2"), (Avx.IsSupported, "AVX"), (Avx2.IsSupported, "AVX2"), (Fma.IsSupported, "FMA"),
            (Avx512F.IsSupported, "AVX-512"), (System.Runtime.Intrinsics.X86.Aes.IsSupported, "AES-NI"), (Bmi2.IsSupported, "BMI2"),
            (AdvSimd.IsSupported, "NEON"), (System.Runtime.Intrinsics.Arm.Aes.IsSupported, "AES"), (Crc32.IsSupported, "CRC32"), (Sha256.IsSupported, "SHA-256")
        ];
        // The list keeps the table's order, and x86 and Arm checks share it because only the
        // host's set reports true.
        string list = string.Join(", ", features.Where(feature => feature.Supported).Select(feature => feature.Name));
        return list.Length > 0 ? list : "None reported";
    }

    private static BoardIdentity ReadBoard()
    {
        ManagementObject? board = First("SELECT Product, Manufacturer, Version, SerialNumber FROM Win32_BaseBoard");
        // A missing BIOS row makes the BIOS text "Unknown Unknown"; a non-string ReleaseDate gives
        // "Unknown", and a real date is shown in the current culture's short format.
        ManagementObject? bios = First("SELECT Manufacturer, SMBIOSBIOSVersion, ReleaseDate FROM Win32_BIOS");
        return new BoardIdentity(
            Text(board, "Product"),
            Text(board, "Manufacturer"),
            Text(board, "Version"),
            Text(board, "SerialNumber"),
            $"{Text(bios, "Manufacturer")} {Text(bios, "SMBIOSBIOSVersion")}",
            bios?["ReleaseDate"] is string date ? ManagementDateTimeConverter.ToDateTime(date).ToShortDateString() : "Unknown");
    }

    private static TpmStatus ReadTpm()
    {
        // No Win32_Tpm row is treated as no TPM at all rather than as a read failure.
        ManagementObject? tpm = First("SELECT * FROM Win32_Tpm", TpmNamespace);
        if (tpm is null)
        {
            const string none = "No TPM found";
            return new TpmStatus(none, none, none, none, "No", "No", "No", "No", "Windows reports no TPM on this device.");
        }

        (string version, string details) = ParseSpecVersion(Text(tpm, "SpecVersion"));
        // These stay null and 0 when IsReadyInformation cannot be called, which DescribeReadiness
        // reports as not read.
        bool? ready = null;
        uint information = 0;
        try
        {
            ManagementBaseObject result = tpm.InvokeMethod("IsReadyInformation", null, null);
            // A missing or non-boolean IsReady stays null.
            ready = result["IsReady"] as bool?;
            information = Convert.ToUInt32(result["Information"] ?? 0u);
        }
        catch (ManagementException)
        {
            // Needs administrator rights; readiness then stays unknown.
        }

        // Enabled, activated and owned come from the *_InitialValue properties on the queried
        // object, so they are filled even when the readiness call failed.
        return new TpmStatus(
            $"{Text(tpm, "ManufacturerIdTxt")} {Text(tpm, "ManufacturerVersion")}",
            Text(tpm, "PhysicalPresenceVersionInfo"),
            version,
            details,
            YesNo(ready),
            YesNo(tpm["IsEnabled_InitialValue"] as bool?),
            YesNo(tpm["IsActivated_InitialValue"] as bool?),
            YesNo(tpm["IsOwned_InitialValue"] as bool?),
            DescribeReadiness(ready, information));
    }

    private static string YesNo(bool? value) => value switch { true => "Yes", false => "No", null => "Unknown" };

    /// <summary>
    /// Win32_Tpm SpecVersion is "version, level, revision", e.g. "2.0, 0, 1.38".
    /// </summary>
    internal static (string Version, string Details) ParseSpecVersion(string spec)
    {
        // "2.0, 0, 1.38" gives ("2.0", "Level 0, revision 1.38"); fewer than three parts, as with
        // "Unknown", keeps the whole text with "Not reported".
        string[] parts = spec.Split(',', StringSplitOptions.TrimEntries);
        return parts.Length >= 3
            ? (parts[0], $"Level {parts[1]}, revision {parts[2]}")
            : (spec, "Not reported");
    }

    /// <summary>
    /// Information bits not listed here are ignored.
    /// </summary>
    private static readonly (uint Flag, string Meaning)[] ReadinessFlags =
    [
        (0x2, "a shutdown is required"),
        (0x4, "a restart is required"),
        (0x8, "the TPM must be cleared or its owner authorization imported"),
        (0x10, "physical presence is required to provision it"),
        (0x20, "the TPM is disabled or deactivated"),
        (0x100, "the owner authorization is not stored in the registry"),
        (0x800, "the stored storage root key does not match the TPM"),
    ];

    /// <summary>
    /// Readiness from Win32_Tpm.IsReadyInformation: the meanings of the known information flags
    /// that are set, or why nothing is known.
    /// </summary>
    internal static string DescribeReadiness(bool? ready, uint information)
    {
        if (ready is null)
        {
            return "Readiness not read (administrator rights are needed).";
        }

        // Meanings follow the table's order; information 0x6 with ready false gives "Not ready.
        // Needed: a shutdown is required; a restart is required.".
        string[] needs = ReadinessFlags.Where(flag => (information & flag.Flag) != 0).Select(flag => flag.Meaning).ToArray();
        string text = ready.Value ? "Ready for use." : "Not ready.";
        return needs.Length == 0 ? text : $"{text} Needed: {string.Join("; ", needs)}.";
    }

    /// <summary>
    /// The UEFISecureBootEnabled registry value: 1 on, 0 off, missing when the firmware is legacy
    /// BIOS or has no Secure Boot.
    /// </summary>
    internal static string DescribeSecureBoot(object? value) => value switch
    {
        1 => "On",
        0 => "Off (UEFI firmware, Secure Boot disabled)",
        null => "Not supported (legacy BIOS or no Secure Boot state)",
        _ => $"Unknown ({value})"
    };

    /// <summary>
    /// Guesses whether an XMP/EXPO memory profile runs: a configured speed above the modules'
    /// rated (SPD) speed or above the highest JEDEC speed of the type means yes; below the rated
    /// speed means the profile is likely off; soldered LPDDR has no profile.
    /// </summary>
    internal static MemoryProfile EvaluateMemoryProfile(IReadOnlyList<StickInfo> modules)
    {
        if (modules.Count == 0)
        {
            return new MemoryProfile("Unknown", "None", "Not reported", "Windows reported no memory modules.");
        }

        // The slowest configured speed is set against the highest rating; sticks at 3200 and 3600
        // rated 3200 and 3600 give 3200 configured and 3600 rated.
        int configured = modules.Min(module => module.ConfiguredSpeed);
        int rated = modules.Max(module => module.ReportedSpeed);
        // The type is taken from the first module only.
        string type = modules[0].TypeName;
        // Other types get null, and any comparison against null is false, so the JEDEC test below
        // never fires for them.
        int? jedecMax = type switch { "DDR3" => 2133, "DDR4" => 3200, "DDR5" => 6400, _ => null };
        string speed = $"{configured} MT/s configured, {rated} MT/s rated ({type})";
        // LPDDR is decided before any speed test, so its speeds never count as a profile.
        if (type.StartsWith("LPDDR", StringComparison.Ordinal))
        {
            return new MemoryProfile("Fixed (soldered LPDDR)", "High", speed, "Soldered memory runs at the speed the maker set; there is no XMP/EXPO profile.");
        }

        // DDR4 configured at 3600 exceeds 3200 and is reported active, whatever the rated speed.
        if (configured > jedecMax)
        {
            return new MemoryProfile("XMP/EXPO profile active", "High", speed, $"{configured} MT/s is above the highest JEDEC {type} speed ({jedecMax} MT/s).");
        }

        // The rated > 0 guard keeps an unreported (0) rating from making every speed look raised.
        if (configured > rated && rated > 0)
        {
            return new MemoryProfile("XMP/EXPO profile active", "High", speed, $"{configured} MT/s is above the modules' rated (SPD) speed of {rated} MT/s.");
        }

        // A configured speed of 0 means unreported and does not count as running slow.
        if (configured > 0 && configured < rated)
        {
            return new MemoryProfile("Running below rated speed", "Medium", speed,
                $"The modules are rated {rated} MT/s but run at {configured} MT/s; a memory profile may be off in firmware.");
        }

        // Reached when configured equals rated or exceeds an unreported rating; DDR4 configured
        // and rated at 3200 gives "JEDEC default".
        return jedecMax is null || configured == 0
            ? new MemoryProfile("Unknown", "Low", speed, $"No configured speed or JEDEC speed table for {type}.")
            : new MemoryProfile("JEDEC default", "Medium", speed, $"{configured} MT/s is within JEDEC {type} speeds; a profile set to a JEDEC speed cannot be told apart.");
    }
}
