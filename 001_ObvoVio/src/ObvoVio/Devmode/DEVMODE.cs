/*
 * Mirrors the native DEVMODE printer and display settings structure field for field, so that it
 * can be marshaled, and renders it as text for diagnostics. ToString dumps every field and then
 * appends the page-size summary from PageSizeToString. That summary converts the paper dimensions
 * through SizeString.
 */
using System;
using System.Runtime.InteropServices;

namespace ObvoVio.Devmode
{
  /// <summary>
  /// Sequential layout keeps the fields in native order, and CharSet.Auto decides whether the
  /// ByValTStr strings marshal as wide or narrow characters.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
  public class DEVMODE
  {
    /// <summary>
    /// These are the only two orientation values PageSizeToString names; any other value prints as
    /// "Unknown: " followed by the number.
    /// </summary>
    public const int DMORIENT_PORTRAIT = 1;
    public const int DMORIENT_LANDSCAPE = 2;

    /// <summary>
    /// Fixed 32-character inline buffer; the order and sizes of all fields below must stay as they
    /// are, or the managed layout no longer matches the native one.
    /// </summary>
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
    public string dmDeviceName;
    public short dmSpecVersion;
    public short dmDriverVersion;
    public short dmSize;
    public short dmDriverExtra;
    public DevModeFlags dmFields;
    public short dmOrientation;
    public short dmPaperSize;
    /// <summary>
    /// Paper length and width are treated below as tenths of a millimetre: dividing by 254 gives
    /// inches, and multiplying by 100 gives microns.
    /// </summary>
    public short dmPaperLength;
    public short dmPaperWidth;

    public short dmScale;
    public short dmCopies;
    public short dmDefaultSource;
    public short dmPrintQuality;
    public short dmColor;

    public short dmDuplex;
    public short dmYResolution;
    public short dmTTOption;
    public short dmCollate;
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
    public string dmFormName;

    public short dmLogPixels;
    public Int32 dmBitsPerPel;
    public Int32 dmPelsWidth;
    public Int32 dmPelsHeight;

    public Int32 dmNup;
    public Int32 dmDisplayFrequency;
    public Int32 dmICMMethod;
    public Int32 dmICMIntent;
    public Int32 dmMediaType;

    public Int32 dmDitherType;
    public Int32 dmICCManufacturer;
    public Int32 dmICCModel;
    public Int32 dmPanningWidth;
    public Int32 dmPanningHeight;

    /// <summary>
    /// Each field goes on its own tab-indented line, and the paper length and width are repeated in
    /// inches. For example, dmPaperLength 2794 gives 2794 / 254.0 = 11 in.
    /// </summary>
    public override string ToString()
    {
      return

          "\n\tDEVMODE:" +
          "\n\t\tdmDeviceName: " + dmDeviceName +
          "\n\t\tdmSpecVersion: " + dmSpecVersion +
          "\n\t\tdmDriverVersion: " + dmDriverVersion +
          "\n\t\tdmSize: " + dmSize +
          "\n\t\tdmDriverExtra: " + dmDriverExtra +
          "\n\t\tdmFields: " + dmFields +
          "\n\t\tdmOrientation: " + dmOrientation +
          "\n\t\tdmPaperSize: " + dmPaperSize +
          "\n\t\tdmPaperLength: " + dmPaperLength + $"  {dmPaperLength / 254.0d} in." +
          "\n\t\tdmPaperWidth: " + dmPaperWidth + $"  {dmPaperWidth / 254.0d} in." +
          "\n\t\tdmScale: " + dmScale +
          "\n\t\tdmCopies: " + dmCopies +
          "\n\t\tdmDefaultSource: " + dmDefaultSource +
          "\n\t\tdmPrintQuality: " + dmPrintQuality +
          "\n\t\tdmColor: " + dmColor +
          "\n\t\tdmDuplex: " + dmDuplex +
          "\n\t\tdmYResolution: " + dmYResolution +
          "\n\t\tdmTTOption: " + dmTTOption +
          "\n\t\tdmCollate: " + dmCollate +
          "\n\t\tdmFormName: " + dmFormName +
          "\n\t\tdmLogPixels: " + dmLogPixels +
          "\n\t\tdmBitsPerPel: " + dmBitsPerPel +
          "\n\t\tdmPelsWidth: " + dmPelsWidth +
          "\n\t\tdmPelsHeight: " + dmPelsHeight +
          "\n\t\tdmNup: " + dmNup +
          "\n\t\tdmDisplayFrequency: " + dmDisplayFrequency +
          "\n\t\tdmICMMethod: " + dmICMMethod +
          "\n\t\tdmICMIntent: " + dmICMIntent +
          "\n\t\tdmMediaType: " + dmMediaType +
          "\n\t\tdmDitherType: " + dmDitherType +
          "\n\t\tdmICCManufacturer: " + dmICCManufacturer +
          "\n\t\tdmICCModel: " + dmICCModel +
          "\n\t\tdmPanningWidth: " + dmPanningWidth +
          "\n\t\tdmPanningHeight: " + dmPanningHeight +

          PageSizeToString();
    }

    /// <summary>
    /// Converts microns to millimetres, then millimetres to inches (25.4 per inch), then inches to
    /// PostScript points (72 per inch), each rounded to two places. For example, 215900 gives 215.9
    /// mm, 8.5 in, 612 PS pts. The catch falls back to the raw micron count.
    /// </summary>
    public static string SizeString(int microns)
    {
      try
      {
        double mm = (microns / 1000.0d);

        double inches = mm / 25.4;

        double points = inches * 72.0d;

        return $"{Math.Round(mm, 2)} mm, {Math.Round(inches, 2)} in, {Math.Round(points, 2)} PS pts.";
      }
      catch {}

      return microns.ToString() + " microns";
    }

    /// <summary>
    /// The form name follows the paper size code on the same line, separated by tabs, not a
    /// newline. Width and length are multiplied by 100 to turn tenths of a millimetre into the
    /// microns that SizeString expects.
    /// </summary>
    public string PageSizeToString()
    {
      string s = 
       "\nDevMode Page Size Summary:" +

       "\n\t\tdmOrientation: " + (dmOrientation == DEVMODE.DMORIENT_PORTRAIT ? "Portrait" : (dmOrientation == DEVMODE.DMORIENT_LANDSCAPE ? "Landscape" : "Unknown: " + dmOrientation.ToString())) +
       "\n\t\tdmPaperSize: " + dmPaperSize +
       "\t\tdmFormName: " + dmFormName +

       "\n\t\tdmPaperWidth: " + SizeString(dmPaperWidth*100) +
       "\n\t\tdmPaperLength: " + SizeString(dmPaperLength*100);

      return s;
    }

  }
}
