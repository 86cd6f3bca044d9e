namespace PrinterExtensionLib
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [Guid("68746729-F493-4830-A10F-69028774605D")]
    [TypeIdentifier]
    [ComImport]
    public interface IPrintSchemaPageMediaSizeOption : IPrintSchemaOption
    {
        [DispId(10002)]
        string Name { [MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)] get; }

        [DispId(10101)]
        string DisplayName { [MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)] get; }

        [DispId(10301)]
        uint WidthInMicrons { [MethodImpl(MethodImplOptions.InternalCall)] get; }

        [DispId(10302)]
        uint HeightInMicrons { [MethodImpl(MethodImplOptions.InternalCall)] get; }
    }
}
