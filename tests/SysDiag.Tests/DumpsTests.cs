/*
 * Builds synthetic crash dump files byte by byte in a temp folder and checks what CrashDumpParser
 * reads from their headers. The cases are a user-mode minidump with a stream directory, 64-bit and
 * 32-bit kernel small dumps, and truncated, unrecognized and missing files. Parsing is the first
 * step in each chain. The parsed dumps then go through debugger-text analysis, CrashDumpAnalyzer
 * and CrashDumpReport. The helpers write little-endian integers at fixed header offsets.
 */
using System.Buffers.Binary;
using System.Text;
using DumpLogs;

namespace SysDiag.Tests;

public class DumpsTests : IDisposable
{
    /// <summary>
    /// Each test instance creates this folder, and Dispose deletes it recursively.
    /// </summary>
    private readonly string folder = Directory.CreateTempSubdirectory("sysdiag-dumps-").FullName;

    public void Dispose() => Directory.Delete(folder, true);

    private string Write(string name, byte[] data)
    {
        string path = Path.Combine(folder, name);
        File.WriteAllBytes(path, data);
        return path;
    }

    /// <summary>
    /// Both helpers write little-endian values at an absolute offset with BinaryPrimitives and
    /// overwrite the bytes already there. Each throws if the value would run past the end of the
    /// array.
    /// </summary>
    private static void Put32(byte[] data, int offset, uint value) => BinaryPrimitives.WriteUInt32LittleEndian(data.AsSpan(offset), value);
    private static void Put64(byte[] data, int offset, ulong value) => BinaryPrimitives.WriteUInt64LittleEndian(data.AsSpan(offset), value);

    /// <summary>
    /// Fills a 0x2000-byte buffer with the PAGEDU64 signature and header fields, then returns the
    /// first length bytes. The truncation test asks for 0x40 bytes. That keeps everything up to the
    /// bug check code at 0x38, but cuts off parameter 1 at 0x40, parameter 4 at 0x58 and the time
    /// at 0xFA8.
    /// </summary>
    private static byte[] KernelDump(int length)
    {
        byte[] data = new byte[0x2000];
        Encoding.ASCII.GetBytes("PAGEDU64").CopyTo(data, 0);
        Put32(data, 0x0C, 22631);
        Put32(data, 0x30, 0x8664);
        Put32(data, 0x34, 8);
        Put32(data, 0x38, 0x9F);
        Put64(data, 0x40, 3);
        Put64(data, 0x58, 0xFFFF0000);
        Put32(data, 0xF98, 4);
        // The tests expect this FILETIME back as DumpTime after conversion to local time.
        Put64(data, 0xFA8, (ulong)new DateTime(2024, 5, 1, 12, 0, 0, DateTimeKind.Utc).ToFileTimeUtc());
        return data[..length];
    }

    [Fact]
    public void User_mode_minidump_header_gives_system_info_and_exception()
    {
        byte[] data = new byte[200];
        Encoding.ASCII.GetBytes("MDMP").CopyTo(data, 0);
        // The directory at offset 32 holds two 12-byte entries, each made of type, size and RVA.
        // The SystemInfo entry points to 56 and the Exception entry points to 112.
        Put32(data, 8, 2);        // streams
        Put32(data, 12, 32);      // directory RVA
        // A Unix-seconds timestamp, which the test expects back as a local DateTime.
        Put32(data, 20, 1714564800);
        Put32(data, 32, 7); Put32(data, 36, 56); Put32(data, 40, 56);    // SystemInfo at 56
        Put32(data, 44, 6); Put32(data, 48, 40); Put32(data, 52, 112);   // Exception at 112
        // Inside the SystemInfo stream, the value 9 at its start is expected as "x64" and the byte
        // at +6 as a count of 4. The values at +8 and +16, with the minor version left zero, are
        // expected to give "Windows 10.0 build 19045".
        data[56] = 9; data[62] = 4; Put32(data, 64, 10); Put32(data, 72, 19045);
        // Inside the Exception stream, the thread id sits at the start, the code at +8 and the
        // address at +24. These feed ExceptionThreadId, CrashCodeText and CrashLocationText.
        Put32(data, 112, 77); Put32(data, 120, 0xC0000005); Put64(data, 136, 0x7FF612340000);

        CrashDumpFile dump = CrashDumpParser.Parse(Write("app.dmp", data));

        Assert.True(dump.IsMinidump);
        Assert.False(dump.IsKernelDump);
        Assert.Equal(("x64", 4, "Windows 10.0 build 19045"), (dump.ProcessorArchitecture, dump.ProcessorCount, dump.OperatingSystem));
        Assert.Equal("Exception 0xC0000005", dump.CrashCodeText);
        Assert.Equal("0x7FF612340000", dump.CrashLocationText);
        Assert.Equal(77u, dump.ExceptionThreadId);
        Assert.Equal(DateTimeOffset.FromUnixTimeSeconds(1714564800).LocalDateTime, dump.DumpTime);
        Assert.Equal("ACCESS_VIOLATION", dump.Analysis.BugCheckName);
        Assert.StartsWith("Parsed", dump.ParserStatus);
    }

    [Fact]
    public void Kernel_small_dump_header_gives_bug_check_and_parameters()
    {
        CrashDumpFile dump = CrashDumpParser.Parse(Write("Mini.dmp", KernelDump(0x2000)));

        Assert.True(dump.IsKernelDump);
        // A small kernel dump counts as both a kernel dump and a minidump.
        Assert.True(dump.IsMinidump);
        Assert.Equal("Small memory dump (PAGEDU64)", dump.DumpFormat);
        Assert.Equal("Bugcheck 0x9F", dump.CrashCodeText);
        // Parameters 1 and 4 are read as 64-bit values from 0x40 and 0x58. Parameters 2 and 3 stay
        // zero, which is why the report shows "0x3, 0x0, 0x0, 0xFFFF0000".
        Assert.Equal((3UL, 0xFFFF0000UL), (dump.BugCheckParameter1!.Value, dump.BugCheckParameter4!.Value));
        Assert.Equal(("x64", 8, "Windows build 22631"), (dump.ProcessorArchitecture, dump.ProcessorCount, dump.OperatingSystem));
        Assert.Equal(new DateTime(2024, 5, 1, 12, 0, 0, DateTimeKind.Utc).ToLocalTime(), dump.DumpTime);
        // With no debugger output the analysis rests on the header alone, so the confidence is
        // Medium and the source is the dump header.
        Assert.Equal(("DRIVER_POWER_STATE_FAILURE", "Medium", "Dump header"), (dump.Analysis.BugCheckName, dump.Analysis.Confidence, dump.Analysis.Source));
    }

    [Fact]
    public void Kernel_32_bit_dump_header_gives_its_fields_and_leaves_the_PAGE_filled_ones_empty()
    {
        // Every 4 bytes start as "PAGE", so each field the test does not set holds that pattern.
        // The parser must treat such fields as empty, for example ExceptionCode stays null.
        byte[] data = new byte[0x1000];
        for (int offset = 0; offset < data.Length; offset += 4)
            Encoding.ASCII.GetBytes("PAGE").CopyTo(data, offset); // Windows fills unused header fields with "PAGE"
        // "PAGE" at 0 followed by "DUMP" at 4 forms the PAGEDUMP signature that DumpFormat
        // reports.
        Encoding.ASCII.GetBytes("DUMP").CopyTo(data, 4);
        Put32(data, 0x0C, 2600);
        Put32(data, 0x20, 0x14C);
        Put32(data, 0x24, 2);
        Put32(data, 0x28, 0xD1);
        // In this 32-bit layout the four bug check parameters are 32-bit values at 0x2C through
        // 0x38. The 64-bit header uses 64-bit values at 0x40 through 0x58 instead.
        Put32(data, 0x2C, 0x1C); Put32(data, 0x30, 2); Put32(data, 0x34, 0); Put32(data, 0x38, 0x8A2B3C4D);
        Put32(data, 0xF88, 4);
        Put64(data, 0xFC0, (ulong)new DateTime(2024, 5, 1, 12, 0, 0, DateTimeKind.Utc).ToFileTimeUtc());

        CrashDumpFile dump = CrashDumpParser.Parse(Write("Mini32.dmp", data));

        Assert.Equal(("Small memory dump (PAGEDUMP)", true, true), (dump.DumpFormat, dump.IsKernelDump, dump.IsMinidump));
        Assert.Equal(("x86", 2, "Windows build 2600"), (dump.ProcessorArchitecture, dump.ProcessorCount, dump.OperatingSystem));
        Assert.Equal("Bugcheck 0xD1", dump.CrashCodeText);
        Assert.Equal((0x1CUL, 0x8A2B3C4DUL), (dump.BugCheckParameter1!.Value, dump.BugCheckParameter4!.Value));
        Assert.Null(dump.ExceptionCode);
        Assert.Equal(new DateTime(2024, 5, 1, 12, 0, 0, DateTimeKind.Utc).ToLocalTime(), dump.DumpTime);
        Assert.StartsWith("Parsed", dump.ParserStatus);
    }

    [Fact]
    public void Truncated_unknown_and_missing_files_are_reported_not_thrown()
    {
        // A 0x40-byte file keeps the signature and bug check code but loses the time field. The
        // status must say the file is truncated while the fields that were read stay available.
        CrashDumpFile truncated = CrashDumpParser.Parse(Write("cut.dmp", KernelDump(0x40)));
        Assert.StartsWith("Truncated", truncated.ParserStatus);
        Assert.Equal(0x9Fu, truncated.BugCheckCode);
        Assert.Null(truncated.DumpTime);

        // Neither the text file nor the missing file may throw. Each one reports its problem
        // through ParserStatus.
        Assert.StartsWith("Unrecognized", CrashDumpParser.Parse(Write("text.dmp", Encoding.ASCII.GetBytes("not a dump"))).ParserStatus);
        Assert.StartsWith("Could not read", CrashDumpParser.Parse(Path.Combine(folder, "gone.dmp")).ParserStatus);
    }

    [Fact]
    public void Debugger_analysis_fills_module_process_bucket_and_key_values()
    {
        CrashDumpFile dump = CrashDumpParser.Parse(Write("Mini2.dmp", KernelDump(0x2000)));
        // The closing quotes strip the indentation. The analysis takes each Key/Value pair after
        // KEY_VALUES_STRING, in order, plus the named lines such as IMAGE_NAME and
        // FAILURE_BUCKET_ID.
        string debugger = """
            DRIVER_POWER_STATE_FAILURE (9f)
            KEY_VALUES_STRING: 1

                Key  : Analysis.CPU.mSec
                Value: 1234

                Key  : Bugcheck.Code.DumpHeader
                Value: 0x9f

            BUGCHECK_CODE:  9f
            PROCESS_NAME:  System
            IMAGE_NAME:  nvlddmkm.sys
            MODULE_NAME: nvlddmkm
            FAILURE_BUCKET_ID:  0x9F_3_POWER_DOWN_nvlddmkm!unknown_function
            """;

        CrashDumpAnalysis analysis = dump.WithDebuggerAnalysis(debugger).Analysis;

        Assert.Equal(("nvlddmkm.sys", "System", "0x9F_3_POWER_DOWN_nvlddmkm!unknown_function"), (analysis.FaultingModule, analysis.FaultingProcess, analysis.FailureBucketId));
        // Debugger output raises the confidence to High and changes the source label.
        Assert.Equal(("High", "Debugger (!analyze -v)"), (analysis.Confidence, analysis.Source));
        // Pairs are joined as "key = value" and separated by "; ".
        Assert.Equal("Analysis.CPU.mSec = 1234; Bugcheck.Code.DumpHeader = 0x9f", analysis.DebuggerKeyValues);
        Assert.Equal("Bugcheck 0x9F DRIVER_POWER_STATE_FAILURE in nvlddmkm.sys (process System).", analysis.Summary);
    }

    [Fact]
    public void Analyzer_takes_the_code_from_the_debugger_and_maps_M_variants()
    {
        CrashDumpFile unreadable = CrashDumpParser.Parse(Path.Combine(folder, "gone.dmp"));
        Assert.Equal(("No crash code", "Low"), (unreadable.Analysis.BugCheckName, unreadable.Analysis.Confidence));

        // The unreadable dump has no code, so the code must come from the debugger text. The
        // flagged code 1000007e is expected to get the name SYSTEM_THREAD_EXCEPTION_NOT_HANDLED.
        // With no module line, FaultingModule stays a prompt to run deep analysis.
        CrashDumpAnalysis analysis = CrashDumpAnalyzer.Create(unreadable, "BUGCHECK_CODE:  1000007e\nPROCESS_NAME:  System");
        Assert.Equal("SYSTEM_THREAD_EXCEPTION_NOT_HANDLED", analysis.BugCheckName);
        Assert.Equal("Unknown (run deep analysis)", analysis.FaultingModule);
    }

    [Fact]
    public void Report_of_a_dump_and_of_none()
    {
        CrashDumpFile dump = CrashDumpParser.Parse(Write("Mini3.dmp", KernelDump(0x2000)));

        string report = CrashDumpReport.Build(dump);

        Assert.Contains("Crash code: Bugcheck 0x9F DRIVER_POWER_STATE_FAILURE", report);
        // All four parameters are printed in hex with no zero padding, and the report has no
        // debugger section because no debugger text was added.
        Assert.Contains("Parameters: 0x3, 0x0, 0x0, 0xFFFF0000", report);
        Assert.DoesNotContain("Debugger output", report);
        // BuildAll must include each dump's single report unchanged. An empty list gives a fixed
        // sentence.
        Assert.Contains(report, CrashDumpReport.BuildAll([dump]));
        Assert.Equal("SysDiag found no crash dumps.", CrashDumpReport.BuildAll([]));
    }
}
