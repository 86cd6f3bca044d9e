/*
 * Managed layout of the COM STATSTG structure, the description a storage or stream gives of
 * itself.
 */
namespace PrinterExtensionLib
{
    using System;
    using System.Runtime.InteropServices;

    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    [TypeIdentifier("91ce54ee-c67c-4b46-a4ff-99416f27a8bf", "PrinterExtensionLib.tagSTATSTG")]
    public struct tagSTATSTG
    {
        /// <summary>
        /// pwcsName arrives as a pointer to a Unicode string and is marshalled into a managed
        /// string.
        /// </summary>
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pwcsName;
        public uint type;
        /// <summary>
        /// cbSize is the stream size in bytes as a 64-bit unsigned value.
        /// </summary>
        public _ULARGE_INTEGER cbSize;
        public _FILETIME mtime;
        public _FILETIME ctime;
        public _FILETIME atime;
        public uint grfMode;
        public uint grfLocksSupported;
        public Guid clsid;
        public uint grfStateBits;
        public uint reserved;
    }
}
