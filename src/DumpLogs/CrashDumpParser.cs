using System.Buffers.Binary;
using System.Text;

namespace DumpLogs;

/// <summary>
/// Best-effort reader of crash dump headers: user-mode "MDMP" minidumps (SystemInfo, Exception and
/// ModuleList streams, header time stamp) and kernel "PAGEDU64"/"PAGEDUMP" dumps (bug check code and
/// parameters, machine type, processor count, build, dump type, system time). Parse never throws:
/// an unreadable, unknown or truncated file still gives a CrashDumpFile, and ParserStatus says why
/// fields are missing.
/// </summary>
public static class CrashDumpParser
{
    private const uint MinidumpSignature = 0x504D444D; // "MDMP"
    private const uint PageFiller = 0x45474150;        // "PAGE": unused kernel header fields hold it
    private const int ModuleListStream = 4;
    private const int ExceptionStream = 6;
    private const int SystemInfoStream = 7;
    /// <summary>
    /// Caps the module entries read, so a corrupt count reads at most 1024 × 108 = 110,592 bytes;
    /// ModuleCount still keeps the raw count.
    /// </summary>
    private const int MaximumModules = 1024;

    private sealed class Header
    {
        public string Format = "Unknown";
        public bool IsMinidump;
        public bool IsKernelDump;
        public DateTime? DumpTime;
        public string Architecture = "Unknown";
        public int ProcessorCount;
        public string OperatingSystem = "Unknown";
        public uint? ExceptionCode;
        public ulong? ExceptionAddress;
        public uint? ExceptionThreadId;
        public uint? BugCheckCode;
        public ulong?[] Parameters = new ulong?[4];
        public List<string> Modules = new();
        public int ModuleCount;
        public string Status = "";
    }

    /// <summary>
    /// Size and write time stay 0 and DateTime.MinValue when the file cannot be opened; any fields
    /// parsed before an exception are kept.
    /// </summary>
    public static CrashDumpFile Parse(string dumpFile)
    {
        Header header = new();
        long size = 0;
        DateTime written = DateTime.MinValue;
        try
        {
            FileInfo info = new(dumpFile);
            size = info.Length;
            written = info.LastWriteTime;
            using FileStream stream = new(dumpFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete);
            ParseStream(stream, header);
        }
        catch (Exception ex)
        {
            // Catches everything, including an EndOfStreamException when the file shrinks between
            // the length check and a read.
            header.Status = "Could not read the dump: " + ex.Message;
        }

        return new CrashDumpFile(
            dumpFile,
            Path.GetFileName(dumpFile),
            Path.GetDirectoryName(dumpFile) ?? "",
            size,
            written,
            header.Format,
            header.IsMinidump,
            header.IsKernelDump,
            header.DumpTime,
            header.Architecture,
            header.ProcessorCount,
            header.OperatingSystem,
            header.ExceptionCode,
            header.ExceptionAddress,
            header.ExceptionThreadId,
            header.BugCheckCode,
            header.Parameters[0],
            header.Parameters[1],
            header.Parameters[2],
            header.Parameters[3],
            header.ModuleCount,
            header.Modules,
            header.Status,
            "");
    }

    private static void ParseStream(Stream stream, Header header)
    {
        // Eight bytes cover the kernel signatures; a minidump needs only the first four.
        byte[] signature = ReadAt(stream, 0, 8);
        if (signature.Length < 4)
        {
            header.Status = "Truncated: the file is too short for a dump signature.";
            return;
        }

        if (U32(signature, 0) == MinidumpSignature)
            ParseMinidump(stream, header);
        else if (signature.Length == 8 && Encoding.ASCII.GetString(signature) is "PAGEDU64" or "PAGEDUMP")
            ParseKernelDump(stream, header, signature[6] == (byte)'6');
        else
            header.Status = "Unrecognized signature; not a Windows crash dump.";
    }

    /// <summary>
    /// Layouts of MINIDUMP_HEADER, MINIDUMP_DIRECTORY, MINIDUMP_SYSTEM_INFO,
    /// MINIDUMP_EXCEPTION_STREAM and MINIDUMP_MODULE (108 bytes each) from minidumpapiset.h.
    /// </summary>
    private static void ParseMinidump(Stream stream, Header header)
    {
        header.IsMinidump = true;
        header.Format = "User-mode minidump (MDMP)";
        byte[] head = ReadAt(stream, 0, 32);
        if (head.Length < 32)
        {
            header.Status = "Truncated: the minidump header is incomplete.";
            return;
        }

        // MINIDUMP_HEADER holds the stream count at 8, the directory RVA at 12, the time stamp at
        // 20 and 64-bit flags at 24.
        uint streamCount = U32(head, 8);
        uint directoryRva = U32(head, 12);
        uint timeStamp = U32(head, 20);
        // Flag 0x2 is MiniDumpWithFullMemory.
        if ((U64(head, 24) & 0x2) != 0)
            header.Format = "User-mode minidump with full memory (MDMP)";
        // The time stamp is in Unix seconds; 0 means none was written.
        if (timeStamp != 0)
            header.DumpTime = DateTimeOffset.FromUnixTimeSeconds(timeStamp).LocalDateTime;

        // At most 4096 entries of 12 bytes (type, size, RVA) are read, 49,152 bytes, whatever the
        // header claims.
        int directorySize = (int)Math.Min(streamCount, 4096) * 12;
        byte[] directory = ReadAt(stream, directoryRva, directorySize);
        List<string> missing = new();
        if (directory.Length < directorySize)
            missing.Add("stream directory");

        // A short directory is still walked entry by entry; a trailing partial entry is skipped.
        for (int offset = 0; offset + 12 <= directory.Length; offset += 12)
        {
            uint type = U32(directory, offset);
            uint dataSize = U32(directory, offset + 4);
            uint rva = U32(directory, offset + 8);
            // If a stream type repeats, the later system info or exception entry overwrites the
            // earlier one, and module lists are appended.
            if (type == SystemInfoStream)
            {
                // Architecture is a u16 at 0 and processor count a byte at 6. Major, minor and
                // build are u32s at 8, 12 and 16, e.g. "Windows 10.0 build 19045".
                byte[] data = ReadAt(stream, rva, 24);
                if (data.Length < 24) { missing.Add("system info"); continue; }
                header.Architecture = DescribeMinidumpArchitecture(U16(data, 0));
                header.ProcessorCount = data[6];
                header.OperatingSystem = $"Windows {U32(data, 8)}.{U32(data, 12)} build {U32(data, 16)}";
            }
            else if (type == ExceptionStream)
            {
                // The thread ID is at 0. The exception record starts at 8, with its code at 8 and
                // its 64-bit address at 24.
                byte[] data = ReadAt(stream, rva, 32);
                if (data.Length < 32) { missing.Add("exception"); continue; }
                header.ExceptionThreadId = U32(data, 0);
                header.ExceptionCode = U32(data, 8);
                header.ExceptionAddress = U64(data, 24);
            }
            else if (type == ModuleListStream)
            {
                ReadModules(stream, rva, dataSize, header, missing);
            }
        }

        // The count is the header's value, even when fewer entries were read.
        header.Status = missing.Count == 0
            ? $"Parsed minidump header and {streamCount} streams."
            : "Truncated: missing " + string.Join(", ", missing) + ".";
    }

    private static void ReadModules(Stream stream, uint rva, uint dataSize, Header header, List<string> missing)
    {
        byte[] countBytes = ReadAt(stream, rva, 4);
        if (countBytes.Length < 4) { missing.Add("module list"); return; }
        header.ModuleCount = (int)U32(countBytes, 0);
        int listed = Math.Min(header.ModuleCount, MaximumModules);
        byte[] modules = ReadAt(stream, rva + 4, listed * 108);
        for (int offset = 0; offset + 108 <= modules.Length; offset += 108)
        {
            // ModuleNameRva sits at offset 20 of each 108-byte entry.
            uint nameRva = U32(modules, offset + 20);
            // The name is a MINIDUMP_STRING: a byte length, then UTF-16 text. A name whose length
            // cannot be read is left out of Modules and is not noted as missing.
            byte[] length = ReadAt(stream, nameRva, 4);
            if (length.Length < 4) continue;
            // At most 1024 bytes, 512 characters, are decoded.
            byte[] name = ReadAt(stream, nameRva + 4, (int)Math.Min(U32(length, 0), 1024));
            header.Modules.Add(Encoding.Unicode.GetString(name));
        }

        // Only a short entry array is reported; cut-off names are not.
        if (modules.Length < listed * 108)
            missing.Add("module entries");
    }

    /// <summary>
    /// DUMP_HEADER64 is 0x2000 bytes and DUMP_HEADER32 0x1000 (wdbgexts.h / ntiodump.h); the offsets
    /// below are those of the two layouts.
    /// </summary>
    private static void ParseKernelDump(Stream stream, Header header, bool is64)
    {
        header.IsKernelDump = true;
        int headerSize = is64 ? 0x2000 : 0x1000;
        // A short file gives a shorter array, and fields past its end read as null.
        byte[] data = ReadAt(stream, 0, headerSize);

        header.OperatingSystem = Field32(data, 0x0C) is uint build ? $"Windows build {build}" : "Unknown";
        header.Architecture = Field32(data, is64 ? 0x30 : 0x20) is uint machine ? DescribeMachine(machine) : "Unknown";
        header.ProcessorCount = (int)(Field32(data, is64 ? 0x34 : 0x24) ?? 0);
        header.BugCheckCode = Field32(data, is64 ? 0x38 : 0x28);
        for (int index = 0; index < 4; index++)
            header.Parameters[index] = is64 ? Field64(data, 0x40 + index * 8) : Field32(data, 0x2C + index * 4);

        header.ExceptionCode = Field32(data, is64 ? 0xF00 : 0x7D0);
        header.ExceptionAddress = is64 ? Field64(data, 0xF10) : Field32(data, 0x7DC);
        uint? dumpType = Field32(data, is64 ? 0xF98 : 0xF88);
        // Dump type 4 is a small memory dump, so a kernel dump can also count as a minidump.
        header.IsMinidump = dumpType == 4;
        header.Format = $"{DescribeDumpType(dumpType)} ({(is64 ? "PAGEDU64" : "PAGEDUMP")})";
        // Both layouts store the system time as a 64-bit FILETIME.
        header.DumpTime = FileTime(is64 ? Field64(data, 0xFA8) : Field64(data, 0xFC0));

        header.Status = data.Length < headerSize
            ? $"Truncated: the kernel dump header has {data.Length} of {headerSize} bytes."
            : "Parsed kernel dump header; modules need debugger analysis.";
    }

    private static string DescribeMinidumpArchitecture(ushort architecture) => architecture switch
    {
        0 => "x86",
        5 => "ARM",
        6 => "IA64",
        9 => "x64",
        12 => "ARM64",
        _ => $"Architecture {architecture}"
    };

    private static string DescribeMachine(uint machine) => machine switch
    {
        0x14C => "x86",
        0x1C4 => "ARM",
        0x8664 => "x64",
        0xAA64 => "ARM64",
        _ => $"Machine 0x{machine:X}"
    };

    private static string DescribeDumpType(uint? dumpType) => dumpType switch
    {
        1 => "Complete memory dump",
        2 => "Kernel memory dump",
        3 => "Header-only dump",
        4 => "Small memory dump",
        5 => "Complete memory dump (bitmap)",
        6 => "Kernel memory dump (bitmap)",
        7 => "Automatic memory dump",
        _ => "Kernel dump"
    };

    private static DateTime? FileTime(ulong? value)
    {
        // 0 means no time was recorded.
        if (value is null or 0) return null;
        try
        {
            // A value above long.MaxValue turns negative on the cast, and FromFileTimeUtc then
            // throws; the catch turns that into null.
            DateTime time = DateTime.FromFileTimeUtc((long)value.Value).ToLocalTime();
            // Years outside 1990–2200 are taken as a garbage field.
            return time.Year is >= 1990 and <= 2200 ? time : null;
        }
        catch (ArgumentOutOfRangeException)
        {
            return null;
        }
    }

    /// <summary>
    /// Reads up to count bytes at offset; the array is shorter when the file ends first.
    /// </summary>
    private static byte[] ReadAt(Stream stream, long offset, int count)
    {
        // An offset at or past the end, or a zero or negative count, gives an empty array.
        if (offset >= stream.Length || count <= 0) return [];
        byte[] buffer = new byte[(int)Math.Min(count, stream.Length - offset)];
        // Each read seeks first, so the stream must be seekable, and calls may come in any order.
        stream.Position = offset;
        // Length was checked, so this throws only if the file shrinks in the meantime.
        stream.ReadExactly(buffer);
        return buffer;
    }

    private static ushort U16(byte[] data, int offset) => BinaryPrimitives.ReadUInt16LittleEndian(data.AsSpan(offset));
    private static uint U32(byte[] data, int offset) => BinaryPrimitives.ReadUInt32LittleEndian(data.AsSpan(offset));
    private static ulong U64(byte[] data, int offset) => BinaryPrimitives.ReadUInt64LittleEndian(data.AsSpan(offset));

    /// <summary>
    /// A kernel header field, or null when the header is too short or the field holds the "PAGE" filler.
    /// </summary>
    private static uint? Field32(byte[] data, int offset) =>
        offset + 4 <= data.Length && U32(data, offset) != PageFiller ? U32(data, offset) : null;

    /// <summary>
    /// Only the low four bytes are tested for the filler, so a 64-bit field whose low half is
    /// 0x45474150 reads as null.
    /// </summary>
    private static ulong? Field64(byte[] data, int offset) =>
        offset + 8 <= data.Length && U32(data, offset) != PageFiller ? U64(data, offset) : null;
}
