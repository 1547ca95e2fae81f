using System.Runtime.InteropServices;

namespace SysDiagWinUI3Preview;

/// <summary>
/// The Win32 save and open dialogs of comdlg32. WinUI's pickers need a packaged identity or
/// window initialisation; these take the owner window handle directly. A filter is the Win32
/// form: pairs of description and pattern, each ended by a NUL, the list ended by a second NUL.
/// </summary>
internal static class NativeFileDialogs
{
    private const int OFN_OVERWRITEPROMPT = 0x00000002;
    private const int OFN_NOCHANGEDIR = 0x00000008;
    private const int OFN_PATHMUSTEXIST = 0x00000800;
    private const int OFN_FILEMUSTEXIST = 0x00001000;
    private const int MaxPath = 32768;

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    private struct OPENFILENAME
    {
        public int lStructSize;
        public IntPtr hwndOwner;
        public IntPtr hInstance;
        public string? lpstrFilter;
        public IntPtr lpstrCustomFilter;
        public int nMaxCustFilter;
        public int nFilterIndex;
        public IntPtr lpstrFile;
        public int nMaxFile;
        public IntPtr lpstrFileTitle;
        public int nMaxFileTitle;
        public string? lpstrInitialDir;
        public string? lpstrTitle;
        public int Flags;
        public short nFileOffset;
        public short nFileExtension;
        public string? lpstrDefExt;
        public IntPtr lCustData;
        public IntPtr lpfnHook;
        public IntPtr lpTemplateName;
        public IntPtr pvReserved;
        public int dwReserved;
        public int FlagsEx;
    }

    [DllImport("comdlg32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
    private static extern bool GetSaveFileNameW(ref OPENFILENAME ofn);

    [DllImport("comdlg32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
    private static extern bool GetOpenFileNameW(ref OPENFILENAME ofn);

    /// <summary>
    /// Returns the chosen path, or null when the dialog is cancelled. The file name buffer starts
    /// with the suggested name.
    /// </summary>
    internal static string? Show(IntPtr owner, string title, string fileName, string filter, string? defaultExtension, bool save)
    {
        IntPtr buffer = Marshal.AllocHGlobal(MaxPath * 2);
        try
        {
            char[] initial = new char[MaxPath];
            fileName.AsSpan(0, Math.Min(fileName.Length, MaxPath - 1)).CopyTo(initial);
            Marshal.Copy(initial, 0, buffer, MaxPath);
            var ofn = new OPENFILENAME
            {
                lStructSize = Marshal.SizeOf<OPENFILENAME>(),
                hwndOwner = owner,
                lpstrFilter = filter,
                nFilterIndex = 1,
                lpstrFile = buffer,
                nMaxFile = MaxPath,
                lpstrTitle = title,
                lpstrDefExt = defaultExtension,
                Flags = OFN_NOCHANGEDIR | OFN_PATHMUSTEXIST | (save ? OFN_OVERWRITEPROMPT : OFN_FILEMUSTEXIST)
            };
            bool chosen = save ? GetSaveFileNameW(ref ofn) : GetOpenFileNameW(ref ofn);
            return chosen ? Marshal.PtrToStringUni(buffer) : null;
        }
        finally
        {
            Marshal.FreeHGlobal(buffer);
        }
    }
}

public static class NativeSaveFileDialog
{
    /// <summary>
    /// Without a filter, the suggested name's extension gives the filter and the default
    /// extension.
    /// </summary>
    public static string? Show(IntPtr owner, string title, string defaultFileName, string? filter = null, string? defaultExtension = null)
    {
        string extension = Path.GetExtension(defaultFileName).TrimStart('.');
        filter ??= extension.Length == 0
            ? "All files (*.*)\0*.*\0\0"
            : $"{extension.ToUpperInvariant()} file (*.{extension})\0*.{extension}\0All files (*.*)\0*.*\0\0";
        defaultExtension ??= extension.Length == 0 ? null : extension;
        return NativeFileDialogs.Show(owner, title, defaultFileName, filter, defaultExtension, save: true);
    }
}

public static class NativeOpenFileDialog
{
    public static string? ShowInfPicker(IntPtr owner, string title)
        => NativeFileDialogs.Show(owner, title, "", "Driver setup information (*.inf)\0*.inf\0\0", "inf", save: false);
}
