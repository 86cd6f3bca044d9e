/*
 * winspool.drv and user32.dll declarations, in the forms the printer info, forms, printer data,
 * template and window code call them. The structures the spooler returns are classes, so a missing
 * result reads as null.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace ObvoVio.PrinterExtension
{
    /// <summary>
    /// P/Invoke declarations; the field order in every marshalled type must match the native
    /// layout.
    /// </summary>
    public static class NativeMethods
    {
        public enum Win32Error
        {
            /// <summary>
            /// This is the Win32 code for a buffer that is too small, which the spooler's
            /// size-query calls report.
            /// </summary>
            ERROR_INSUFFICIENT_BUFFER = 122
        }

        /// <summary>
        /// These are DeviceCapabilities queries: paper ids as WORDs, paper sizes as POINTs in
        /// tenths of a millimetre, and paper names of 64 characters each.
        /// </summary>
        public enum DeviceCapabilitiesFlags : short
        {
            DC_PAPERS = 2,
            DC_PAPERSIZE = 3,
            DC_PAPERNAMES = 16
        }

        [Flags]
        public enum SetWindowPosFlags : uint
        {
            /// <summary>
            /// SWP_NOSIZE and SWP_NOMOVE: they make SetWindowPos ignore cx/cy or X/Y respectively.
            /// </summary>
            IgnoreResize = 0x0001,
            IgnoreMove = 0x0002
        }

        /// <summary>
        /// Declared as a class so that null can be passed for pDefault. DesiredAccess is the
        /// spooler access mask.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public class PRINTER_DEFAULTS
        {
            public IntPtr pDatatype;
            public IntPtr pDevMode;
            public int DesiredAccess;
        }

        [StructLayout(LayoutKind.Sequential)]
        public class PRINTER_OPTIONS
        {
            /// <summary>
            /// OpenPrinter2 needs cbSize to hold the structure's marshalled size, so it is filled
            /// in at construction.
            /// </summary>
            public uint cbSize = (uint)Marshal.SizeOf(typeof(PRINTER_OPTIONS));
            public uint dwFlags;
        }

        /// <summary>
        /// Level 2 printer information. Its string fields are native LPWSTR pointers, marshalled as
        /// Unicode strings.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public class PRINTER_INFO_2
        {
            public string ServerName;
            public string PrinterName;
            public string ShareName;
            public string PortName;
            public string DriverName;
            public string Comment;
            public string Location;
            public IntPtr pDevMode;
            public string SepFile;
            public string PrintProcessor;
            public string Datatype;
            public string Parameters;
            public IntPtr pSecurityDescriptor;
            public uint Attributes;
            public uint Priority;
            public uint DefaultPriority;
            public uint StartTime;
            public uint UntilTime;
            public uint Status;
            public uint cJobs;
            public uint AveragePPM;

            /// <summary>
            /// Used for logging, so only a subset of fields is printed.
            /// </summary>
            public override string ToString()
            {
                return "\n\tPrinterInfo:\n\t\tServerName: " + ServerName + "\n\t\tPrinterName: " + PrinterName + "\n\t\tShareName: " + ShareName +
                       "\n\t\tPortName: " + PortName + "\n\t\tDriverName: " + DriverName + "\n\t\tLocation: " + Location + "\n\t\tStatus: " + Status;
            }
        }

        /// <summary>
        /// The input of the port monitor's "GetConfigInfo" command.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class CONFIG_INFO_DATA_1
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
            public byte[] Reserved = new byte[128];
            public uint dwVersion;
        }

        /// <summary>
        /// A Standard TCP/IP port's configuration, as "GetConfigInfo" answers it.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public class PORT_DATA_1
        {
            /// <summary>
            /// The ByValTStr fields are inline character arrays whose SizeConst includes the
            /// terminator, so PortName holds at most 63 characters.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string PortName;
            public uint Version;
            public uint Protocol;
            public uint Size;
            public uint Reserved;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 49)]
            public string HostAddress;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 33)]
            public string SnmpCommunity;
            public uint DoubleSpool;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 33)]
            public string Queue;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
            public string IpAddress;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 540)]
            public byte[] Reserved2 = new byte[540];
            public uint PortNumber;
            public uint SnmpEnabled;
            public uint SnmpDevIndex;

            public override string ToString()
            {
                return "\n\tPortInfo:\n\t\tPortName: " + PortName + "\n\t\tHostAddress: " + HostAddress + "\n\t\tPortNumber: " + PortNumber +
                       "\n\t\tSnmpEnabled: " + SnmpEnabled + "\n\t\tSnmpCommunity: " + SnmpCommunity;
            }
        }

        /// <summary>
        /// This is a struct, not a class, because EnumPrinterDataExW writes an array of these into
        /// one buffer. The name and data pointers point into that same buffer.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct PRINTER_ENUM_VALUES
        {
            public IntPtr pValueName;
            public uint cbValueName;
            public uint dwType;
            public IntPtr pData;
            public uint cbData;
        }

        /// <summary>
        /// The handle returned must later be released with ClosePrinter.
        /// </summary>
        [DllImport("winspool.drv", EntryPoint = "OpenPrinterW", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern bool OpenPrinter(string pPrinterName, out IntPtr phPrinter, PRINTER_DEFAULTS pDefault);

        [DllImport("winspool.drv", EntryPoint = "OpenPrinter2W", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern bool OpenPrinter2(string pPrinterName, out IntPtr phPrinter, PRINTER_DEFAULTS pDefault, PRINTER_OPTIONS pOptions);

        [DllImport("winspool.drv", SetLastError = true)]
        public static extern bool ClosePrinter(IntPtr hPrinter);

        /// <summary>
        /// With cbBuf too small this fails, and pcbNeeded gives the number of bytes required.
        /// </summary>
        [DllImport("winspool.drv", EntryPoint = "GetPrinterW", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern bool GetPrinter(IntPtr hPrinter, int dwLevel, IntPtr pPrinter, int cbBuf, out int pcbNeeded);

        /// <summary>
        /// Runs a named port monitor command. The bool reports the call itself, while pdwStatus
        /// carries the monitor's own status, so both need checking.
        /// </summary>
        [DllImport("winspool.drv", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern bool XcvDataW(IntPtr hXcv, string pszDataName, IntPtr pInputData, uint cbInputData, IntPtr pOutputData, uint cbOutputData, out uint pcbOutputNeeded, out uint pdwStatus);

        /// <summary>
        /// Unlike the bool-returning calls, this returns the Win32 status directly, with 0 meaning
        /// success.
        /// </summary>
        [DllImport("winspool.drv", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern uint SetPrinterDataExW(IntPtr hPrinter, string pKeyName, string pValueName, uint Type, IntPtr pData, uint cbData);

        /// <summary>
        /// Returns a Win32 status. pcbNeeded reports the size the value needs.
        /// </summary>
        [DllImport("winspool.drv", EntryPoint = "GetPrinterDataExW", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern uint GetPrinterDataEx(IntPtr hPrinter, string pKeyName, string pValueName, ref uint pType, IntPtr pData, uint nSize, ref uint pcbNeeded);

        /// <summary>
        /// Fills the buffer with a PRINTER_ENUM_VALUES array, with pnEnumValues giving the count,
        /// followed by the names and data it points to.
        /// </summary>
        [DllImport("winspool.drv", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern uint EnumPrinterDataExW(IntPtr hPrinter, string pKeyName, IntPtr pEnumValues, uint cbEnumValues, ref uint pcbEnumValues, ref uint pnEnumValues);

        [DllImport("winspool.drv", EntryPoint = "EnumFormsW", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern bool EnumForms(IntPtr hPrinter, int Level, IntPtr pForm, uint cbBuf, ref uint pcbNeeded, ref uint pcReturned);

        /// <summary>
        /// Returns the number of items, or -1 on error. With a zero pOutput it only reports the
        /// count, so a buffer can be sized first.
        /// </summary>
        [DllImport("winspool.drv", EntryPoint = "DeviceCapabilitiesW", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern int DeviceCapabilities(string pDevice, string pPort, DeviceCapabilitiesFlags fwCapability, IntPtr pOutput, IntPtr pDevMode);

        /// <summary>
        /// Bound to the 32-bit GetWindowLongW entry point despite its name, so values pass as int.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "GetWindowLongW")]
        public static extern int GetWindowLongPtr(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll", EntryPoint = "SetWindowLongW")]
        public static extern int SetWindowLongPtr(IntPtr hWnd, int nIndex, int dwNewLong);

        /// <summary>
        /// Synthesizes a key event for virtual-key bVk.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern void keybd_event(byte bVk, byte bScan, uint dwFlags, UIntPtr dwExtraInfo);

        [DllImport("user32.dll")]
        public static extern IntPtr GetForegroundWindow();

        [DllImport("user32.dll", EntryPoint = "GetWindowTextW", CharSet = CharSet.Unicode)]
        public static extern int GetWindowText(IntPtr hWnd, StringBuilder lpString, int nMaxCount);

        [DllImport("user32.dll")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// With bInvert true, the window's caption flips between active and inactive appearance
        /// once per call.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool FlashWindow(IntPtr hWnd, bool bInvert = true);

        /// <summary>
        /// hWndInsertAfter sets the Z order, and the flags can make the call keep the current size
        /// or position.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, SetWindowPosFlags uFlags);
    }
}
