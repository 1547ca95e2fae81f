/*
 * Builds the posture once from a SecurityChecks value, which is either read by
 * SecurityPostureReader or passed in, and keeps the findings that SecurityRules.Evaluate draws
 * from those checks beside them. The two counts and OverallStatus are recomputed from that stored
 * findings list on each access, so they always agree with Findings. Actions come straight from
 * SecurityActionCatalog and do not depend on the checks.
 */
namespace SecurityPosture;

/// <summary>
/// Ordered from most to least serious, so sorting by it puts critical findings first.
/// </summary>
public enum SecuritySeverity
{
    /// <summary>
    /// Declaration order gives Critical 0, Warning 1 and Info 2; Evaluate sorts by these values, so
    /// a member inserted between them changes where its findings appear.
    /// </summary>
    Critical,
    Warning,
    Info,
}

public sealed record SecurityFinding(SecuritySeverity Severity, string Area, string Title, string Detail, string Recommendation);

/// <summary>
/// The security posture, read when constructed: the checks, the findings drawn from them and the
/// actions the page offers.
/// </summary>
public sealed class SecurityPostureInfo
{
    public SecurityPostureInfo()
        : this(SecurityPostureReader.Read())
    {
    }

    /// <summary>
    /// Lets code in the assembly evaluate the rules on a given SecurityChecks without reading the
    /// machine.
    /// </summary>
    internal SecurityPostureInfo(SecurityChecks checks)
    {
        Checks = checks;
        // Evaluated once here, so Findings, the counts and OverallStatus describe the checks as
        // they were at construction.
        Findings = SecurityRules.Evaluate(checks);
    }

    public SecurityChecks Checks { get; }
    public IReadOnlyList<SecurityFinding> Findings { get; }
    public IReadOnlyList<SecurityAction> Actions => SecurityActionCatalog.Actions;
    /// <summary>
    /// Both counts walk the list on every access; Info findings are counted by neither.
    /// </summary>
    public int CriticalCount => Findings.Count(finding => finding.Severity == SecuritySeverity.Critical);
    public int WarningCount => Findings.Count(finding => finding.Severity == SecuritySeverity.Warning);

    /// <summary>
    /// One Critical and three Warnings give "At risk"; a list holding only Info findings still
    /// gives "No problems found".
    /// </summary>
    public string OverallStatus => CriticalCount > 0 ? "At risk" : WarningCount > 0 ? "Needs attention" : "No problems found";
}

/// <summary>
/// Turns the checks into findings; a check that could not run gives none.
/// </summary>
public static class SecurityRules
{
    /// <summary>
    /// Signatures older than this many days count as out of date.
    /// </summary>
    public const int MaxSignatureAgeDays = 7;

    /// <summary>
    /// The admin prompt of ConsentPromptBehaviorAdmin 0-5; 5 is the Windows default.
    /// </summary>
    public static string DescribeConsent(int behavior) => behavior switch
    {
        0 => "Elevates without prompting",
        1 or 3 => "Asks for credentials",
        2 or 4 => "Asks for consent",
        5 => "Asks for consent for non-Windows programs (default)",
        _ => $"Unknown prompt setting ({behavior})"
    };

    /// <summary>
    /// Nullable checks are tested with == true, == false or property patterns, so a null value adds
    /// nothing; each rule appends through the local Add and the final sort is stable.
    /// </summary>
    public static IReadOnlyList<SecurityFinding> Evaluate(SecurityChecks checks)
    {
        List<SecurityFinding> findings = [];
        void Add(SecuritySeverity severity, string area, string title, string detail, string recommendation)
            => findings.Add(new SecurityFinding(severity, area, title, detail, recommendation));

        if (checks.SecureBoot == false)
        {
            Add(SecuritySeverity.Warning, "Secure Boot", "Secure Boot is off or not supported", "Boot-level malware can load before Windows.", "Turn on Secure Boot in the UEFI firmware settings.");
        }

        // At most one TPM finding: a missing TPM never also reports not ready.
        if (checks.Tpm is { } tpm)
        {
            if (!tpm.Present)
            {
                Add(SecuritySeverity.Warning, "TPM", "No TPM found", "BitLocker, Windows Hello and Windows 11 rely on a TPM.", "Enable the TPM (fTPM / PTT) in the firmware settings.");
            }
            else if (!tpm.Enabled || !tpm.Activated)
            {
                Add(SecuritySeverity.Warning, "TPM", "The TPM is not ready", "The TPM is present but not enabled or not activated.", "Open tpm.msc or the firmware settings to prepare it.");
            }
        }

        // A null volume list counts as empty. The suspended test runs first, so a fully encrypted
        // volume with protection off gets only that warning. An unprotected volume that is neither
        // "Operating system" nor "Fixed data" and not fully encrypted gets nothing. An
        // unprotected, partly converted system volume gives a Warning; the same data volume gives
        // Info.
        foreach (BitLockerVolume volume in checks.BitLockerVolumes ?? [])
        {
            bool system = volume.VolumeType == "Operating system";
            if (!volume.ProtectionOn && volume.Conversion == "Fully encrypted")
            {
                Add(SecuritySeverity.Warning, "BitLocker", $"BitLocker protection is suspended on {volume.Drive}", "The drive is encrypted but its key is stored in the clear.", "Resume BitLocker protection.");
            }
            else if (!volume.ProtectionOn && (system || volume.VolumeType == "Fixed data"))
            {
                Add(system ? SecuritySeverity.Warning : SecuritySeverity.Info, "BitLocker", $"{volume.Drive} is not encrypted", "A lost or stolen disk can be read on another computer.", "Turn on BitLocker or device encryption.");
            }
        }

        // Defender counts as active only when both antivirus and real-time protection are on.
        // Products whose name contains "Defender" in any case are excluded, so a Defender entry in
        // the product list cannot stand in for Defender's own state.
        bool defenderActive = checks.Defender is { AntivirusEnabled: true, RealTimeProtection: true };
        List<AntivirusProduct> others = (checks.AntivirusProducts ?? [])
            .Where(product => product.Enabled && !product.Name.Contains("Defender", StringComparison.OrdinalIgnoreCase)).ToList();
        // Raised only when at least one of the two sources was read; when both are null, no
        // antivirus finding is made.
        if ((checks.Defender is not null || checks.AntivirusProducts is not null) && !defenderActive && others.Count == 0)
        {
            Add(SecuritySeverity.Critical, "Antivirus", "No active real-time antivirus", "Neither Microsoft Defender nor another product is protecting in real time.", "Turn on real-time protection in Windows Security.");
        }

        // Signature age and tamper protection are checked whenever Defender antivirus is enabled,
        // even with real-time protection off. An age of 8 days exceeds 7 and warns; exactly 7 does
        // not.
        if (checks.Defender is { AntivirusEnabled: true } defender)
        {
            if (defender.SignatureAgeDays > MaxSignatureAgeDays)
            {
                Add(SecuritySeverity.Warning, "Defender", $"Defender signatures are {defender.SignatureAgeDays} days old", "New threats are not recognised until signatures update.", "Update Defender signatures.");
            }

            if (!defender.TamperProtected)
            {
                Add(SecuritySeverity.Info, "Defender", "Tamper protection is off", "Malware could turn Defender off.", "Turn on tamper protection in Windows Security.");
            }
        }

        // Disabled profile names are kept in the order read. With Domain and Private off, one
        // Warning reads "Firewall off for Domain, Private"; a profile named exactly "Public"
        // (case-sensitive) raises it to Critical.
        List<string> firewallOff = (checks.FirewallProfiles ?? []).Where(profile => !profile.Enabled).Select(profile => profile.Name).ToList();
        if (firewallOff.Count > 0)
        {
            Add(firewallOff.Contains("Public") ? SecuritySeverity.Critical : SecuritySeverity.Warning, "Firewall", "Firewall off for " + string.Join(", ", firewallOff),
                "Incoming connections are not filtered on these networks.", "Turn on all firewall profiles.");
        }

        // The else-if chain reports only the most serious UAC problem.
        if (checks.Uac is { } uac)
        {
            if (!uac.Enabled)
            {
                Add(SecuritySeverity.Critical, "UAC", "User Account Control is off", "Every program runs with full rights without asking.", "Restore the default UAC settings and restart.");
            }
            else if (uac.ConsentPromptBehaviorAdmin == 0)
            {
                Add(SecuritySeverity.Warning, "UAC", "Administrators elevate without a prompt", "Programs can gain administrator rights silently.", "Restore the default UAC settings.");
            }
            else if (!uac.SecureDesktop)
            {
                Add(SecuritySeverity.Info, "UAC", "UAC prompts are not on the secure desktop", "Other programs can interact with the prompt.", "Restore the default UAC settings.");
            }
        }

        // Fires for three or more administrators, and the detail lists their names.
        if (checks.LocalAdministrators is { Count: > 2 } admins)
        {
            Add(SecuritySeverity.Warning, "Accounts", $"{admins.Count} local administrators", string.Join(", ", admins), "Keep daily accounts as standard users.");
        }

        // Network Level Authentication decides between Info and Critical for the same condition;
        // the Remote Assistance rule below is independent, so both findings can appear.
        if (checks.RemoteAccess is { RemoteDesktopEnabled: true } remote)
        {
            Add(remote.NlaRequired ? SecuritySeverity.Info : SecuritySeverity.Critical, "Remote access",
                remote.NlaRequired ? "Remote Desktop is on" : "Remote Desktop is on without Network Level Authentication",
                "The computer accepts remote sign-ins.", remote.NlaRequired ? "Turn it off when not needed." : "Require Network Level Authentication, or turn Remote Desktop off.");
        }

        if (checks.RemoteAccess is { RemoteAssistanceEnabled: true })
        {
            Add(SecuritySeverity.Info, "Remote access", "Remote Assistance invitations are allowed", "Helpers you invite can see and control the screen.", "Turn it off in System Properties when not needed.");
        }

        if (checks.Smb1Enabled == true)
        {
            Add(SecuritySeverity.Critical, "SMB", "The SMB1 server is on", "SMB1 is obsolete and was used by WannaCry-style worms.", "Turn off the SMB1 server.");
        }

        if (checks.Shares is { Count: > 0 } shares)
        {
            Add(SecuritySeverity.Info, "SMB", $"{shares.Count} shared folder(s)", string.Join(", ", shares), "Remove shares you no longer use.");
        }

        // Any Status other than 2 gives the not-running finding; memory integrity is checked only
        // when Status is 2.
        if (checks.Vbs is { } vbs)
        {
            if (vbs.Status != 2)
            {
                Add(SecuritySeverity.Info, "VBS", "Virtualization-based security is not running", "Memory integrity and Credential Guard need it.", "Turn on memory integrity in Windows Security > Device security.");
            }
            else if (!vbs.MemoryIntegrity)
            {
                Add(SecuritySeverity.Info, "VBS", "Memory integrity is off", "Kernel drivers are not checked by the hypervisor.", "Turn on memory integrity in Windows Security > Device security.");
            }
        }

        // Only the values 0 and 2 give a finding; any other value, including null, gives none.
        if (checks.SmartAppControl is 0 or 2)
        {
            Add(SecuritySeverity.Info, "Smart App Control", checks.SmartAppControl == 0 ? "Smart App Control is off" : "Smart App Control is in evaluation",
                "Untrusted apps are not blocked.", "See Windows Security > App & browser control.");
        }

        if (checks.PendingRestartReasons is { Count: > 0 } reasons)
        {
            Add(SecuritySeverity.Warning, "Updates", "A restart is pending", "Waiting for: " + string.Join(", ", reasons) + ".", "Restart to finish installing updates.");
        }

        // The stable sort puts Critical, then Warning, then Info, and within one severity keeps
        // the order in which the rules above ran.
        return findings.OrderBy(finding => finding.Severity).ToList();
    }
}
