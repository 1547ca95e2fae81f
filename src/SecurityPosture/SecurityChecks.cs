/*
 * Takes one snapshot of the machine's security settings from the registry and WMI.
 * SecurityPostureReader.Read runs every check through Check, which returns the check's value or,
 * on any exception, null. In that case Check also adds a "name: message" line to one list shared
 * by all checks, which ends up as Errors. WMI checks go through Query, while registry checks pass
 * a default to Registry.GetValue so a missing value yields a reading instead of an error.
 */
using System.Management;
using Microsoft.Win32;

namespace SecurityPosture;

/// <summary>
/// When WMI returns no TPM instance, ReadTpm builds Present false, with both flags false and an
/// empty SpecVersion.
/// </summary>
public sealed record TpmState(bool Present, bool Enabled, bool Activated, string SpecVersion);

/// <summary>
/// Drive is "(no letter)" for volumes without a letter; ProtectionOn is true only when
/// ProtectionStatus is 1.
/// </summary>
public sealed record BitLockerVolume(string Drive, string VolumeType, bool ProtectionOn, string Conversion);

/// <summary>
/// SignatureUpdated is null when WMI supplies no date string.
/// </summary>
public sealed record DefenderState(bool AntivirusEnabled, bool RealTimeProtection, bool TamperProtected, uint SignatureAgeDays, DateTime? SignatureUpdated, string RunningMode);

public sealed record AntivirusProduct(string Name, bool Enabled, bool UpToDate);

public sealed record FirewallProfileState(string Name, bool Enabled);

public sealed record UacState(bool Enabled, int ConsentPromptBehaviorAdmin, bool SecureDesktop);

public sealed record RemoteAccessState(bool RemoteDesktopEnabled, bool NlaRequired, bool RemoteAssistanceEnabled);

/// <summary>
/// Status 0 is off, 1 enabled but not running, 2 running.
/// </summary>
public sealed record VbsState(int Status, bool MemoryIntegrity, bool CredentialGuard);

/// <summary>
/// What each posture check read. A null value means the check could not run; its reason is in
/// Errors as "Check: message".
/// </summary>
public sealed record SecurityChecks
{
    /// <summary>
    /// False, not null, when the value or its key is missing or holds anything but the integer 1;
    /// null only when reading throws.
    /// </summary>
    public bool? SecureBoot { get; init; }
    public TpmState? Tpm { get; init; }
    public IReadOnlyList<BitLockerVolume>? BitLockerVolumes { get; init; }
    /// <summary>
    /// Defender, Smb1Enabled and Vbs use FirstOrDefault, so each is also null, with no entry in
    /// Errors, when its WMI class returns no instance.
    /// </summary>
    public DefenderState? Defender { get; init; }
    public IReadOnlyList<AntivirusProduct>? AntivirusProducts { get; init; }
    public IReadOnlyList<FirewallProfileState>? FirewallProfiles { get; init; }
    /// <summary>
    /// Missing policy values read as EnableLUA 1, ConsentPromptBehaviorAdmin 5 and
    /// PromptOnSecureDesktop 1, so an untouched key reports UAC on with secure desktop.
    /// </summary>
    public UacState? Uac { get; init; }
    public IReadOnlyList<string>? LocalAdministrators { get; init; }
    /// <summary>
    /// Missing values read as Remote Desktop off, Network Level Authentication required and Remote
    /// Assistance off.
    /// </summary>
    public RemoteAccessState? RemoteAccess { get; init; }
    /// <summary>
    /// Each entry is "Name (Path)", and only shares whose Type is 0 are kept.
    /// </summary>
    public IReadOnlyList<string>? Shares { get; init; }
    public bool? Smb1Enabled { get; init; }
    public VbsState? Vbs { get; init; }

    /// <summary>
    /// Smart App Control: 0 off, 1 on, 2 evaluation; null where Windows does not have it.
    /// </summary>
    public int? SmartAppControl { get; init; }
    public IReadOnlyList<string>? PendingRestartReasons { get; init; }
    /// <summary>
    /// Read fills this list with one line per failed check, in the order the checks ran.
    /// </summary>
    public IReadOnlyList<string> Errors { get; init; } = [];
}

/// <summary>
/// Reads the posture from the registry and WMI. Each check runs on its own: one that fails (no
/// rights, class missing on this edition) leaves its value null and adds its reason to Errors.
/// </summary>
public static class SecurityPostureReader
{
    /// <summary>
    /// Registry.GetValue needs the full key path starting with the root name, so every key read
    /// here gets this prefix.
    /// </summary>
    private const string Hklm = "HKEY_LOCAL_MACHINE\\";

    /// <summary>
    /// Checks run one after another in initializer order on the calling thread; none uses another's
    /// result, so reordering them only changes the order of Errors.
    /// </summary>
    public static SecurityChecks Read()
    {
        List<string> errors = [];
        return new SecurityChecks
        {
            SecureBoot = Check("Secure Boot", errors, () => (bool?)(Registry.GetValue(Hklm + @"SYSTEM\CurrentControlSet\Control\SecureBoot\State", "UEFISecureBootEnabled", 0) is 1)),
            Tpm = Check("TPM", errors, ReadTpm),
            BitLockerVolumes = Check("BitLocker", errors, () => Query(@"root\CIMV2\Security\MicrosoftVolumeEncryption", "SELECT DriveLetter, ProtectionStatus, ConversionStatus, VolumeType FROM Win32_EncryptableVolume",
                volume => new BitLockerVolume(volume["DriveLetter"] as string ?? "(no letter)", VolumeTypeName(volume["VolumeType"]), Convert.ToUInt32(volume["ProtectionStatus"]) == 1, ConversionName(Convert.ToUInt32(volume["ConversionStatus"]))))),
            Defender = Check("Defender", errors, () => Query(@"root\Microsoft\Windows\Defender", "SELECT * FROM MSFT_MpComputerStatus",
                status => new DefenderState(status["AntivirusEnabled"] is true, status["RealTimeProtectionEnabled"] is true, status["IsTamperProtected"] is true,
                    Convert.ToUInt32(status["AntivirusSignatureAge"]), status["AntivirusSignatureLastUpdated"] is string updated ? ManagementDateTimeConverter.ToDateTime(updated) : null,
                    status["AMRunningMode"] as string ?? "")).FirstOrDefault()),
            AntivirusProducts = Check("Security Center", errors, () => Query(@"root\SecurityCenter2", "SELECT displayName, productState FROM AntiVirusProduct", product =>
            {
                (bool enabled, bool upToDate) = DecodeProductState(Convert.ToUInt32(product["productState"]));
                // A product without a displayName is listed with an empty name.
                return new AntivirusProduct(product["displayName"] as string ?? "", enabled, upToDate);
            })),
            FirewallProfiles = Check("Firewall", errors, () => (IReadOnlyList<FirewallProfileState>)
                [FirewallProfile("Domain", "DomainProfile"), FirewallProfile("Private", "StandardProfile"), FirewallProfile("Public", "PublicProfile")]),
            Uac = Check("UAC", errors, () => new UacState(
                PolicyValue("EnableLUA", 1) != 0, PolicyValue("ConsentPromptBehaviorAdmin", 5), PolicyValue("PromptOnSecureDesktop", 1) != 0)),
            LocalAdministrators = Check("Local administrators", errors, ReadLocalAdministrators),
            RemoteAccess = Check("Remote access", errors, () => new RemoteAccessState(
                Registry.GetValue(Hklm + @"SYSTEM\CurrentControlSet\Control\Terminal Server", "fDenyTSConnections", 1) is 0,
                Registry.GetValue(Hklm + @"SYSTEM\CurrentControlSet\Control\Terminal Server\WinStations\RDP-Tcp", "UserAuthentication", 1) is 1,
                Registry.GetValue(Hklm + @"SYSTEM\CurrentControlSet\Control\Remote Assistance", "fAllowToGetHelp", 0) is 1)),
            Shares = Check("SMB shares", errors, () => Query(@"root\CIMV2", "SELECT Name, Path, Type FROM Win32_Share",
                share => (Type: Convert.ToUInt32(share["Type"]), Text: $"{share["Name"]} ({share["Path"]})")).Where(share => share.Type == 0).Select(share => share.Text).ToList()),
            Smb1Enabled = Check("SMB1", errors, () => Query(@"root\Microsoft\Windows\SMB", "SELECT EnableSMB1Protocol FROM MSFT_SmbServerConfiguration",
                config => (bool?)(config["EnableSMB1Protocol"] is true)).FirstOrDefault()),
            Vbs = Check("VBS", errors, () => Query(@"root\Microsoft\Windows\DeviceGuard", "SELECT * FROM Win32_DeviceGuard", guard =>
            {
                // A missing or non-uint[] SecurityServicesRunning counts as no services running.
                uint[] running = guard["SecurityServicesRunning"] as uint[] ?? [];
                // The code treats service 2 as memory integrity and service 1 as Credential Guard.
                return new VbsState(Convert.ToInt32(guard["VirtualizationBasedSecurityStatus"]), running.Contains(2u), running.Contains(1u));
            }).FirstOrDefault()),
            SmartAppControl = Check("Smart App Control", errors, () => Registry.GetValue(Hklm + @"SYSTEM\CurrentControlSet\Control\CI\Policy", "VerifiedAndReputablePolicyState", null) as int?),
            PendingRestartReasons = Check("Pending restart", errors, SystemServices.Repair.RepairCenterInfo.ReadPendingRestartReasons),
            Errors = errors,
        };
    }

    /// <summary>
    /// Security Center's productState: the second nibble of the middle byte is 1 when the
    /// product is on, and the high nibble of the low byte is 0 when its signatures are current
    /// (e.g. 0x61100 on and current, 0x60100 off, 0x61110 out of date).
    /// </summary>
    internal static (bool Enabled, bool UpToDate) DecodeProductState(uint state) => (((state >> 12) & 0xF) == 1, ((state >> 4) & 0xF) == 0);

    /// <summary>
    /// Codes outside 0 to 5 keep their number, e.g. 7 gives "Unknown (7)".
    /// </summary>
    internal static string ConversionName(uint status) => status switch
    {
        0 => "Fully decrypted",
        1 => "Fully encrypted",
        2 => "Encrypting",
        3 => "Decrypting",
        4 => "Encryption paused",
        5 => "Decryption paused",
        _ => $"Unknown ({status})"
    };

    /// <summary>
    /// A null property or any code above 2 falls back to the generic "Volume".
    /// </summary>
    private static string VolumeTypeName(object? type) => type is null ? "Volume" : Convert.ToUInt32(type) switch
    {
        0 => "Operating system",
        1 => "Fixed data",
        2 => "Removable data",
        _ => "Volume"
    };

    /// <summary>
    /// Catches every exception, so one broken check never stops the others; default gives null
    /// because every T used here is a reference type or a nullable value type.
    /// </summary>
    private static T? Check<T>(string name, List<string> errors, Func<T?> read)
    {
        try
        {
            return read();
        }
        catch (Exception exception)
        {
            // The line reads, for example, "UAC: " followed by the exception message.
            errors.Add(name + ": " + exception.Message);
            return default;
        }
    }

    private static List<T> Query<T>(string scope, string wql, Func<ManagementBaseObject, T> map)
    {
        using ManagementObjectSearcher searcher = new(scope, wql);
        using ManagementObjectCollection results = searcher.Get();
        // ToList runs map over every result while the collection is still open; a lazy sequence
        // would only be read after the using declarations had disposed it.
        return results.Cast<ManagementBaseObject>().Select(map).ToList();
    }

    private static TpmState ReadTpm()
    {
        // Only the first Win32_Tpm instance is used; the enabled and activated flags count only
        // when their InitialValue properties are exactly true.
        var tpm = Query(@"root\CIMV2\Security\MicrosoftTpm", "SELECT * FROM Win32_Tpm",
            item => new TpmState(true, item["IsEnabled_InitialValue"] is true, item["IsActivated_InitialValue"] is true, item["SpecVersion"] as string ?? "")).FirstOrDefault();
        return tpm ?? new TpmState(false, false, false, "");
    }

    /// <summary>
    /// Only an explicit 0 reads as disabled: a missing value defaults to 1 and a missing key gives
    /// null, so the profile is reported as on in both cases.
    /// </summary>
    private static FirewallProfileState FirewallProfile(string name, string key)
        => new(name, Registry.GetValue(Hklm + @"SYSTEM\CurrentControlSet\Services\SharedAccess\Parameters\FirewallPolicy\" + key, "EnableFirewall", 1) is not 0);

    /// <summary>
    /// Falls back both when the value is missing and when it is not a DWORD, since "as int?" yields
    /// null for any other type; e.g. an absent EnableLUA gives 1.
    /// </summary>
    private static int PolicyValue(string name, int fallback)
        => Registry.GetValue(Hklm + @"SOFTWARE\Microsoft\Windows\CurrentVersion\Policies\System", name, fallback) as int? ?? fallback;

    /// <summary>
    /// The built-in Administrators group is found by its well-known SID, so a localized group
    /// name does not matter; members are "DOMAIN\name".
    /// </summary>
    private static List<string> ReadLocalAdministrators()
    {
        using ManagementObjectSearcher searcher = new(@"root\CIMV2", "SELECT * FROM Win32_Group WHERE LocalAccount = TRUE AND SID = 'S-1-5-32-544'");
        using ManagementObjectCollection groups = searcher.Get();
        // Single throws unless exactly one group matches; Check then records the failure under
        // "Local administrators" and the list stays null.
        ManagementObject group = groups.Cast<ManagementObject>().Single();
        using ManagementObjectCollection members = group.GetRelated(null, "Win32_GroupUser", null, null, "PartComponent", "GroupComponent", false, null);
        // GetRelated follows the Win32_GroupUser associations from the group to each member
        // account.
        return members.Cast<ManagementBaseObject>().Select(member => $"{member["Domain"]}\\{member["Name"]}").ToList();
    }
}
