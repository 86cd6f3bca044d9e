/*
 * Thin wrappers over Win32 window calls that catch every exception, so callers get a fallback
 * value or nothing instead of an error.
 */
using System;
using System.Text;

namespace ObvoVio.PrinterExtension
{
    public static class NativeMethodsWrappers
    {
        // return the text of a window e.g. the title text
        public static string GetWindowText(IntPtr handle)
        {
            string strResult = "";
            try
            {
                StringBuilder sbTitle = new StringBuilder(256);
                // The 256-character buffer limits the title to 255 characters plus the terminator;
                // an empty string comes back when the call reports zero length or throws.
                if (NativeMethods.GetWindowText(handle, sbTitle, 256) > 0)
                    strResult = sbTitle.ToString();
            }
            catch (Exception) { }

            return strResult;
        }
        // change the papplications front most window
        public static void SetForegroundWindow(IntPtr hWnd)
        {
            bool ret = false;
            try
            {
                // A zero handle is skipped, and the call's result is not passed back to the
                // caller.
                if (hWnd != IntPtr.Zero)
                   ret = NativeMethods.SetForegroundWindow(hWnd);
            }
            catch (Exception) { }
        }
    }
}
