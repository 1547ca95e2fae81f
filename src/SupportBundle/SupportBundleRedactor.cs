using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;

namespace SupportBundle;

/// <summary>
/// Masks the details the options name in a bundle text, plain or JSON: serial number values
/// become &lt;serial&gt;, the folders of drive paths &lt;path&gt; (the file name stays), IPv4 and
/// IPv6 addresses &lt;ip&gt;, and the user and computer names, as whole words in any case,
/// &lt;user&gt; and &lt;machine&gt;.
/// </summary>
internal sealed partial class SupportBundleRedactor(SupportBundlePrivacyOptions options, string userName, string machineName)
{
    [GeneratedRegex(@"(?i)(""[^""\r\n]*serial[^""\r\n]*""\s*:\s*"")[^""]*""")]
    private static partial Regex JsonSerial();

    [GeneratedRegex(@"(?i)(\bserial\s*(?:number)?\s*[:=]\s*)[^\s,;""]+")]
    private static partial Regex TextSerial();

    // A drive letter, then folders ending in a single or JSON-escaped backslash; no folder name
    // holds a colon, so a match ends inside one path.
    [GeneratedRegex(@"(?i)\b[a-z]:(?:\\{1,2}[^\\"":\r\n<>|*?]+)*(\\{1,2})")]
    private static partial Regex DrivePath();

    [GeneratedRegex(@"(?<![\d.])(?:(?:25[0-5]|2[0-4]\d|1\d\d|[1-9]?\d)\.){3}(?:25[0-5]|2[0-4]\d|1\d\d|[1-9]?\d)(?!\.?\d)")]
    private static partial Regex IPv4();

    // Candidates only; times such as 11:33:10 are not valid IPv6 and stay.
    [GeneratedRegex(@"(?i)(?<![\w:.])(?:[0-9a-f]{0,4}:){2,7}[0-9a-f]{0,4}(?:%\d+)?(?![\w:])")]
    private static partial Regex IPv6Candidate();

    public string Redact(string text)
    {
        if (options.RedactSerialNumbers)
            text = TextSerial().Replace(JsonSerial().Replace(text, "$1<serial>\""), "$1<serial>");
        if (options.RedactFilePaths)
            text = DrivePath().Replace(text, "<path>$1");
        if (options.RedactIpAddresses)
        {
            text = IPv4().Replace(text, "<ip>");
            text = IPv6Candidate().Replace(text, match =>
                IPAddress.TryParse(match.Value, out IPAddress? address) && address.AddressFamily == AddressFamily.InterNetworkV6 ? "<ip>" : match.Value);
        }

        if (options.RedactUserName)
            text = ReplaceWord(text, userName, "<user>");
        if (options.RedactMachineName)
            text = ReplaceWord(text, machineName, "<machine>");
        return text;
    }

    private static string ReplaceWord(string text, string word, string mask) => string.IsNullOrWhiteSpace(word)
        ? text
        : Regex.Replace(text, $@"(?<!\w){Regex.Escape(word)}(?!\w)", mask, RegexOptions.IgnoreCase);
}
