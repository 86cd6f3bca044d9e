/*
 * winspool.drv declarations for the installer steps in Tools and the driver directory lookup in
 * Constants, in the forms those callers use.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace TalleVio
{
    /// <summary>
    /// Every import that passes strings uses CharSet.Unicode. All imports except the two driver
    /// package calls set SetLastError, so Marshal.GetLastWin32Error reports their failures. Those
    /// two return an HRESULT directly.
    /// </summary>
    internal static class NativeMethods
    {
        /// <summary>
        /// Access rights for OpenPrinter; this is a flags enum, so values combine with the |
        /// operator.
        /// </summary>
        [Flags]
        public enum PrinterAccess : uint
        {
            ServerAdmin = 0x00000001,
            ServerEnum = 0x00000002,
            PrinterAdmin = 0x00000004,
            PrinterUse = 0x00000008,
            StandardRightsRequired = 0x000F0000,
            /// <summary>
            /// Combines to 0x000F0000 | 0x4 | 0x8 = 0x000F000C, which means printer administration
            /// plus use plus the standard rights.
            /// </summary>
            PrinterAllAccess = StandardRightsRequired | PrinterAdmin | PrinterUse,
        }

        /// <summary>
        /// Attribute bits of PRINTER_INFO_2. For example, QUEUED | LOCAL is 0x41.
        /// </summary>
        [Flags]
        public enum PRINTER_ATTRIBUTES : uint
        {
            PRINTER_ATTRIBUTE_QUEUED = 0x00000001,
            PRINTER_ATTRIBUTE_DIRECT = 0x00000002,
            PRINTER_ATTRIBUTE_DEFAULT = 0x00000004,
            PRINTER_ATTRIBUTE_SHARED = 0x00000008,
            PRINTER_ATTRIBUTE_NETWORK = 0x00000010,
            PRINTER_ATTRIBUTE_HIDDEN = 0x00000020,
            PRINTER_ATTRIBUTE_LOCAL = 0x00000040,
            PRINTER_ATTRIBUTE_PUBLISHED = 0x00002000,
        }

        /// <summary>
        /// Passed by ref to OpenPrinter. A null pDatatype and an IntPtr.Zero pDevMode keep the
        /// printer's defaults, so only DesiredAccess is usually filled in.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct PrinterDefaults
        {
            public string pDatatype;
            public IntPtr pDevMode;
            public PrinterAccess DesiredAccess;
        }

        /// <summary>
        /// PORT_INFO_1.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct PortInfo
        {
            /// <summary>
            /// With Level 1, the EnumPorts buffer starts with an array of these structures, each
            /// pointing at its name string further on in the same buffer.
            /// </summary>
            public string pPortName;
        }

        /// <summary>
        /// DELETE_PORT_DATA_1, the input of the port monitor's "DeletePort" command.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct DeletePortData
        {
            /// <summary>
            /// ByValTStr with CharSet.Unicode stores 64 UTF-16 characters inline. Longer names are
            /// cut, leaving room for the terminating null.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string psztPortName;
            /// <summary>
            /// 98 reserved bytes are stored inline, which keeps the following fields at their
            /// native offsets.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 98)]
            public byte[] Reserved;
            public uint dwVersion;
            public uint dwReserved;
        }

        /// <summary>
        /// PORT_DATA_1, the input of the port monitor's "AddPort" command.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct PortData
        {
            /// <summary>
            /// This is the inline port name, 64 characters including the terminator, like the one
            /// in DeletePortData.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string sztPortName;
            public uint dwVersion;
            public uint dwProtocol;
            /// <summary>
            /// cbSize should hold the size of this structure, which
            /// Marshal.SizeOf(typeof(PortData)) gives.
            /// </summary>
            public uint cbSize;
            public uint dwReserved;
            /// <summary>
            /// Inline buffer of 49 characters; host names are cut to fit it.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 49)]
            public string sztHostAddress;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 33)]
            public string sztSNMPCommunity;
            public uint dwDoubleSpool;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 33)]
            public string sztQueue;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
            public string sztIPAddress;
            /// <summary>
            /// 540 inline reserved bytes keep the three numeric fields after them at their native
            /// offsets.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 540)]
            public byte[] Reserved;
            public uint dwPortNumber;
            public uint dwSNMPEnabled;
            public uint dwSNMPDevIndex;
        }

        /// <summary>
        /// Level-2 printer description. It is passed to AddPrinter, and it is what GetPrinter
        /// writes at level 2. Strings are marshalled as Unicode pointers.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct PRINTER_INFO_2
        {
            public string pServerName;
            public string pPrinterName;
            public string pShareName;
            public string pPortName;
            public string pDriverName;
            public string pComment;
            public string pLocation;
            /// <summary>
            /// pDevMode and pSecurityDescriptor stay raw pointers. IntPtr.Zero leaves the printer's
            /// defaults in place.
            /// </summary>
            public IntPtr pDevMode;
            public string pSepFile;
            public string pPrintProcessor;
            public string pDatatype;
            public string pParameters;
            public IntPtr pSecurityDescriptor;
            public PRINTER_ATTRIBUTES Attributes;
            public uint Priority;
            public uint DefaultPriority;
            public uint StartTime;
            public uint UntilTime;
            public uint Status;
            public uint cJobs;
            public uint AveragePPM;
        }

        /// <summary>
        /// Used in two calls. The first, with IntPtr.Zero and cbBuf 0, fails but fills pcbNeeded.
        /// The second, with a buffer of that many bytes, fills it and sets pcReturned to the number
        /// of entries.
        /// </summary>
        [DllImport("winspool.drv", EntryPoint = "EnumPortsW", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern bool EnumPorts(string pName, uint Level, IntPtr pPorts, uint cbBuf, ref uint pcbNeeded, ref uint pcReturned);

        /// <summary>
        /// Returns nonzero on success. The handle must later be released with ClosePrinter.
        /// </summary>
        [DllImport("winspool.drv", EntryPoint = "OpenPrinterW", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern int OpenPrinter(string pPrinterName, out IntPtr phPrinter, ref PrinterDefaults pDefault);

        [DllImport("winspool.drv", SetLastError = true)]
        public static extern int ClosePrinter(IntPtr hPrinter);

        /// <summary>
        /// The int return tells only whether the call itself succeeded; pdwStatus holds the port
        /// monitor's own result, so both must be checked.
        /// </summary>
        [DllImport("winspool.drv", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern int XcvDataW(IntPtr hXcv, string pszDataName, IntPtr pInputData, uint cbInputData, out IntPtr pOutputData, uint cbOutputData, out uint pcbOutputNeeded, out uint pdwStatus);

        /// <summary>
        /// Returns the new printer's handle, or IntPtr.Zero on failure. A nonzero handle must be
        /// closed with ClosePrinter.
        /// </summary>
        [DllImport("winspool.drv", EntryPoint = "AddPrinterW", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern IntPtr AddPrinter(string pName, uint Level, ref PRINTER_INFO_2 pPrinter);

        /// <summary>
        /// Returns the Win32 error code directly, 0 on success. nSize is in bytes while the
        /// StringBuilder capacity is in characters: capacity 260 means nSize 520.
        /// </summary>
        [DllImport("winspool.drv", EntryPoint = "GetPrinterDataExW", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern uint GetPrinterDataEx(IntPtr hPrinter, string pKeyName, string pValueName, out uint pType, StringBuilder pData, uint nSize, out uint pcbNeeded);

        /// <summary>
        /// Follows the same two-call size pattern as EnumPorts. The filled buffer is then read with
        /// Marshal.PtrToStructure.
        /// </summary>
        [DllImport("winspool.drv", EntryPoint = "GetPrinterW", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern bool GetPrinter(IntPtr hPrinter, int dwLevel, IntPtr pPrinter, int cbBuf, out int pcbNeeded);

        [DllImport("winspool.drv", EntryPoint = "DeleteFormW", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern int DeleteForm(IntPtr hPrinter, string pFormName);

        /// <summary>
        /// cbBuf and pcbNeeded count bytes, not characters. A null pEnvironment means the current
        /// platform, and Level must be 1.
        /// </summary>
        [DllImport("winspool.drv", EntryPoint = "GetPrinterDriverDirectoryW", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern bool GetPrinterDriverDirectory(string pName, string pEnvironment, uint Level, StringBuilder pDriverDirectory, uint cbBuf, ref uint pcbNeeded);

        /// <summary>
        /// Returns an HRESULT, 0 on success. pcchDestInfPath goes in as the StringBuilder's
        /// capacity in characters and comes back as the length written.
        /// </summary>
        [DllImport("winspool.drv", EntryPoint = "UploadPrinterDriverPackageW", CharSet = CharSet.Unicode)]
        public static extern int UploadPrinterDriverPackage(string pszServer, string pszInfPath, string pszEnvironment, uint dwFlags, IntPtr hwnd, StringBuilder pszDestInfPath, ref ulong pcchDestInfPath);

        /// <summary>
        /// pszInfPath can be the destination path that UploadPrinterDriverPackage wrote. The result
        /// is an HRESULT, 0 on success.
        /// </summary>
        [DllImport("winspool.drv", EntryPoint = "InstallPrinterDriverFromPackageW", CharSet = CharSet.Unicode)]
        public static extern int InstallPrinterDriverFromPackage(string pszServer, string pszInfPath, string pszDriverName, string pszEnvironment, uint dwFlags);
    }
}
