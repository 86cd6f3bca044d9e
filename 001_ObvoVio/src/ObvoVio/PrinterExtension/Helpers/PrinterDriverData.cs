/*
 * Wraps one spooler printer handle and the access level it was opened with, and reads and writes
 * DWORD and string values under the printer's PrinterDriverData key or a subkey of it. Open tries
 * write access, then read access, then read with the no-cache flag, and keeps the first handle
 * that succeeds. Close and Dispose release that handle. The instance Set calls pass the stored
 * handle only when write access was granted, while the instance Get calls pass it regardless, so
 * reads also work on read-only handles. The static overloads do the actual marshalling and accept
 * any handle obtained elsewhere.
 */
#pragma warning disable 1591

using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Diagnostics.Contracts;

using static Milatec.Log.MilatecExceptionHandler;

namespace ObvoVio.PrinterExtension.Helpers
{
  // see: http://msdn.microsoft.com/en-us/library/dd145152.aspx#printer_and_driver_data
  public class PrinterDriverData : IDisposable
  {
    /// <summary>
    /// Registry value types passed to SetPrinterDataExW and compared with the type GetPrinterDataEx
    /// reports, so a value stored as a string is never read back as a number, or the reverse.
    /// </summary>
    private static readonly uint REG_SZ = 1;
    private static readonly uint REG_DWORD = 4;
    /// <summary>
    /// Root key for every value. A non-empty subKeyName is appended after a backslash, so "Opts"
    /// gives "PrinterDriverData\Opts"; a null or empty subKeyName uses the root itself.
    /// </summary>
    private static readonly string KeyNamePrinterDriverData = "PrinterDriverData";
    /// <summary>
    /// Zero whenever no printer is open, and every static Get and Set overload returns false for a
    /// zero handle.
    /// </summary>
    public IntPtr PrinterHandle { get; private set; } = IntPtr.Zero;
    public string PrinterName { get; private set; } = "";
    /// <summary>
    /// Set only by Open and Close: Write, Read or ReadFromCache after a successful Open, None after
    /// a failed one, and Unknown after Close.
    /// </summary>
    private AccessType Access;

    public enum AccessType : int
    {
      Unknown = 0,       // used during destruction - when we do not know
      None,              // open failed, we dont have access.
      Read,              // can only read
      ReadFromCache,     // covers win7/2008r2+ driver isolation - cant write directly
      Write,             // read + write access
    }

    public override string ToString()
    {
      StringBuilder s = new StringBuilder();
      s.Append("PrinterDriverData:");
      s.Append("\n\t PrinterName: " + this.PrinterName);
      s.Append("\n\t Access: " + this.Access.ToString());
      s.AppendFormat("\n\t PrinterHandle: {0}", this.PrinterHandle.ToString("x"));
      return s.ToString();
    }

    /// <summary>
    /// Only the first Open attempt yields Write, so read-only handles and the no-cache fallback
    /// both report false here, and the instance Set overloads then refuse to write.
    /// </summary>
    public bool HasWriteAccess
    {
      get
      {
        return this.Access == AccessType.Write;
      }
    }


    /// <summary>
    /// Any handle already held is closed first, so a failed Open leaves the object with no handle
    /// rather than the previous one. Asking for anything but Write skips the write attempt and
    /// starts at the read attempt. The no-cache fallback always runs when the read attempt fails.
    /// Returns true as soon as one attempt succeeds.
    /// </summary>
    public bool Open(string printerName, AccessType RequestedAccess)
    {

      if (this.PrinterHandle != IntPtr.Zero)
      {
        NativeMethods.ClosePrinter(this.PrinterHandle);
      }

      this.PrinterHandle = IntPtr.Zero;
      this.Access = AccessType.Unknown;
      this.PrinterName = "";

      try
      {
        int lasterror = 0;
        bool bSuccess = false;

        // Only an explicit Write request tries the administer right. When this open fails the
        // method falls through to the read attempts instead of returning false.
        if (RequestedAccess == AccessType.Write)
        {
          NativeMethods.PRINTER_DEFAULTS defaults = new NativeMethods.PRINTER_DEFAULTS();
          NativeMethods.PRINTER_OPTIONS options = new NativeMethods.PRINTER_OPTIONS();
          {
            options.dwFlags = 1;
          }

          defaults.DesiredAccess = 0x000F0000 | 0x00000004 | 0x00000008; //  STANDARD_RIGHTS_REQUIRED | PRINTER_ACCESS_ADMINISTER | PRINTER_ACCESS_USE;

          IntPtr pHandlePrinter = IntPtr.Zero;
          bSuccess = NativeMethods.OpenPrinter2(printerName, out pHandlePrinter, defaults, options);
          lasterror = Marshal.GetLastWin32Error();
          if (bSuccess == true)
          {
            this.PrinterHandle = pHandlePrinter;
            this.Access = AccessType.Write;
            this.PrinterName = printerName;
            return true;
          }
        }

        // try READ access
        // see: 
        // http://msdn.microsoft.com/en-us/library/windows/desktop/dd183766.aspx
        // http://msdn.microsoft.com/en-us/library/windows/desktop/dd183898.aspx
        {
          NativeMethods.PRINTER_DEFAULTS defaults = new NativeMethods.PRINTER_DEFAULTS();
          NativeMethods.PRINTER_OPTIONS options = new NativeMethods.PRINTER_OPTIONS();
          {
            options.dwFlags = 1;
          }

          defaults.DesiredAccess = 0x00020000 | 0x00000008; //  STANDARD_RIGHTS_READ | PRINTER_ACCESS_USE;

          IntPtr pHandlePrinter = IntPtr.Zero;
          bSuccess = NativeMethods.OpenPrinter2(printerName, out pHandlePrinter, defaults, options);
          lasterror = Marshal.GetLastWin32Error();
          if (bSuccess == true)
          {
            this.PrinterHandle = pHandlePrinter;
            this.Access = AccessType.Read;
            this.PrinterName = printerName;
            return true;
          }
        }

        // last ditch attempt
        {
          // We know that we have enum access, but these printer data calls are failing.
          // so lets try one last time, with a modified flag, which should cause the driver isolation layer to redirect us to
          // a non-isolated version (on supported platforms, win8+2012+)

          NativeMethods.PRINTER_DEFAULTS defaults = new NativeMethods.PRINTER_DEFAULTS();
          NativeMethods.PRINTER_OPTIONS options = new NativeMethods.PRINTER_OPTIONS();
          {
            options.dwFlags = 1;
            // see:
            // http://msdn.microsoft.com/en-us/library/windows/desktop/dd183898.aspx
            // PRINTER_OPTION_NO_CACHE,
            //  The driver isolation process is not to be used for this printer operation. Specify this value to force the user interface and spooler components to run in the same process as the printer driver.
          }

          defaults.DesiredAccess = 0x00020000 | 0x00000008; //  STANDARD_RIGHTS_READ | PRINTER_ACCESS_USE;
          IntPtr pHandlePrinter = IntPtr.Zero;
          bSuccess = NativeMethods.OpenPrinter2(printerName, out pHandlePrinter, defaults, options);
          lasterror = Marshal.GetLastWin32Error();
          if (bSuccess == true)
          {
            this.PrinterHandle = pHandlePrinter;
            // A handle from this attempt is recorded as ReadFromCache, which keeps HasWriteAccess
            // false.
            this.Access = AccessType.ReadFromCache;
            this.PrinterName = printerName;
            return true;
          }
        }
      }
      catch (Exception e)
      {
        // Exceptions are not rethrown; control falls through to the cleanup below and Open returns
        // false.
        Show(e);
      }
      // fallthrough

      this.Close();
      this.Access = AccessType.None;

      return false;
    }

    /// <summary>
    /// Can be called repeatedly: the handle is released only when it is non-zero and is then
    /// zeroed, so a second call makes no spooler call.
    /// </summary>
    public void Close()
    {
      if (this.PrinterHandle != IntPtr.Zero)
      {
        NativeMethods.ClosePrinter(this.PrinterHandle);
      }

      this.PrinterHandle = IntPtr.Zero;
      this.Access = AccessType.Unknown;
      this.PrinterName = "";
    }

    #region "IDisposable"
    private bool disposedValue = false;
    /// <summary>
    /// Only the first call does any work, and it closes the handle only when disposing is true. The
    /// class declares no finalizer, so the handle is released only through Dispose or Close.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
      if (!this.disposedValue)
      {
        if (disposing)
        {
          this.Close();
        }
        this.disposedValue = true;
      }
    }

    public void Dispose()
    {
      this.Dispose(true);
      GC.SuppressFinalize(this);
    }
    #endregion

    /// <summary>
    /// Returns false without calling the spooler when Open did not grant Write access.
    /// </summary>
    public bool Set(int iValue, string valueName, string subKeyName = null)
    {
      if (false == this.HasWriteAccess)
      {
        return false;
      }
      return PrinterDriverData.Set(this.PrinterHandle, iValue, valueName, subKeyName);
    }

    /// <summary>
    /// Writes the int as a 4-byte REG_DWORD from unmanaged memory, and succeeds only when
    /// SetPrinterDataExW returns 0. The buffer is freed after the try block whether or not the call
    /// threw.
    /// </summary>
    public static bool Set(IntPtr hPrinter, int iValue, string valueName, string subKeyName = null)
    {
      if (hPrinter == IntPtr.Zero)
      {
        return false;
      }

      string pKeyName = KeyNamePrinterDriverData;
      if ((subKeyName != null) && (subKeyName.Length > 0))
      {
        pKeyName += @"\" + subKeyName;
      }

      IntPtr ptrValue = IntPtr.Zero;
      bool bResult = false;
      try
      {
        // If allocation throws, ptrValue stays zero and the free below is skipped.
        ptrValue = Marshal.AllocHGlobal(sizeof(int));
        Marshal.WriteInt32(ptrValue, iValue);

        uint cbData = sizeof(int);
        uint retValue = NativeMethods.SetPrinterDataExW(hPrinter, pKeyName, valueName, PrinterDriverData.REG_DWORD, ptrValue, cbData);

        if (retValue == 0)
        {
          bResult = true;
        }
      }
      catch (Exception)
      {
        bResult = false;
      }

      if (ptrValue != IntPtr.Zero)
      {
        Marshal.FreeHGlobal(ptrValue);
      }


      return bResult;
    }


    /// <summary>
    /// Same write-access gate as the int overload.
    /// </summary>
    public bool Set(string value, string valueName, string subKeyName = null)
    {
      if (false == this.HasWriteAccess)
      {
        return false;
      }
      return PrinterDriverData.Set(this.PrinterHandle, value, valueName, subKeyName);
    }

    public static bool Set(IntPtr hPrinter, string value, string valueName, string subKeyName = null)
    {
      if (hPrinter == IntPtr.Zero)
      {
        return false;
      }

      string pKeyName = KeyNamePrinterDriverData;
      if ((subKeyName != null) && (subKeyName.Length > 0))
      {
        pKeyName += @"\" + subKeyName;
      }

      IntPtr ptrValue = IntPtr.Zero;
      bool bResult = false;
      try
      {
        ptrValue = Marshal.StringToHGlobalUni(value);
        // Size is in bytes and includes the terminating null that StringToHGlobalUni writes, e.g.
        // "abc" gives (3 + 1) * 2 = 8.
        uint cchValue = (uint)((value.Length + 1) * 2);
        uint retValue = NativeMethods.SetPrinterDataExW(hPrinter, pKeyName, valueName, PrinterDriverData.REG_SZ, ptrValue, cchValue);
        if (retValue == 0)
        {
          bResult = true;
        }
      }
      catch (Exception)
      {
        bResult = false;
      }

      if (ptrValue != IntPtr.Zero)
      {
        Marshal.FreeHGlobal(ptrValue);
      }
      return bResult;
    }

    /// <summary>
    /// Unlike Set, this does not check the access level, so reads work on Read and ReadFromCache
    /// handles. A closed object still returns false through the zero-handle check.
    /// </summary>
    public bool Get(out int iValue, string valueName, string subKeyName = null)
    {
      return PrinterDriverData.Get(this.PrinterHandle, out iValue, valueName, subKeyName);
    }

    /// <summary>
    /// iValue is 0 whenever false is returned.
    /// </summary>
    public static bool Get(IntPtr hPrinter, out int iValue, string valueName, string subKeyName = null)
    {
      iValue = 0;

      if (hPrinter == IntPtr.Zero)
      {
        return false;
      }

      string pKeyName = KeyNamePrinterDriverData;
      if ((subKeyName != null) && (subKeyName.Length > 0))
      {
        pKeyName += @"\" + subKeyName;
      }

      IntPtr ptrData = IntPtr.Zero;
      bool bResult = false;
      try
      {
        uint pType = 0;
        uint nDataSize = 0;
        uint pcchNeeded = 0;

        // The first call passes no buffer; it is made only to learn the required size in
        // pcchNeeded, and its return code is not checked.
        uint retValue = NativeMethods.GetPrinterDataEx(hPrinter, pKeyName, valueName, ref pType, IntPtr.Zero, nDataSize, ref pcchNeeded);

        nDataSize = pcchNeeded;
        ptrData = Marshal.AllocHGlobal((int)pcchNeeded);

        retValue = NativeMethods.GetPrinterDataEx(hPrinter, pKeyName, valueName, ref pType, ptrData, nDataSize, ref pcchNeeded);
        // A value that exists but was stored with a different type, such as a string, yields false
        // and leaves iValue at 0.
        if ((retValue == 0) && (pType == PrinterDriverData.REG_DWORD))
        {

          iValue = Marshal.ReadInt32(ptrData);
          bResult = true;
        }
      }
      catch (Exception)
      {
        bResult = false;
      }

      if (ptrData != IntPtr.Zero)
      {
        Marshal.FreeHGlobal(ptrData);
      }

      return bResult;
    }

    public bool Get(out string value, string valueName, string subKeyName = null)
    {
      return PrinterDriverData.Get(this.PrinterHandle, out value, valueName, subKeyName);
    }


    public static bool Get(IntPtr hPrinter, out string value, string valueName, string subKeyName = null)
    {
      // value is the empty string whenever false is returned.
      value = "";

      if (hPrinter == IntPtr.Zero)
      {
        return false;
      }

      string pKeyName = KeyNamePrinterDriverData;
      if ((subKeyName != null) && (subKeyName.Length > 0))
      {
        pKeyName += @"\" + subKeyName;
      }

      IntPtr ptrData = IntPtr.Zero;
      bool bResult = false;
      try
      {
        uint pType = 0;// most retrievals take zero and expect the size to be created. 
        uint nDataSize = 0;
        uint pcchNeeded = 0;

        // Same two-call pattern as the int overload: this probe fills pcchNeeded, and the buffer
        // is then allocated at that size.
        uint retValue = NativeMethods.GetPrinterDataEx(hPrinter, pKeyName, valueName, ref pType, IntPtr.Zero, nDataSize, ref pcchNeeded);

        nDataSize = pcchNeeded;
        ptrData = Marshal.AllocHGlobal((int)pcchNeeded);

        retValue = NativeMethods.GetPrinterDataEx(hPrinter, pKeyName, valueName, ref pType, ptrData, nDataSize, ref pcchNeeded);
        if ((retValue == 0) && (pType == PrinterDriverData.REG_SZ))
        {

          // Reads up to the first null, so the terminator counted in the stored size is dropped
          // from the result.
          value = Marshal.PtrToStringUni(ptrData);
          bResult = true;
        }

      }
      catch (Exception)
      {
        bResult = false;
      }

      if (ptrData != IntPtr.Zero)
      {
        Marshal.FreeHGlobal(ptrData);
      }
      return bResult;
    }
  } // end class
} // end namespace

#pragma warning restore 1591
