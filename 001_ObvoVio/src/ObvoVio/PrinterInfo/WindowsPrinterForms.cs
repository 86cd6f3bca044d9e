/*
 * Reads a printer's paper forms from the Windows spooler in two ways. EnumForms fills the
 * FORM_INFO classes at level 1 or 2, and DeviceCapabilities queries fill DeviceCapabilities_Paper
 * entries. Each native query is made twice: first to learn the byte size or element count, then
 * into an unmanaged buffer of that size, which is freed once its contents are copied into managed
 * objects. The form methods close their printer handle on both the normal and the exception path
 * and pass errors to the caller. The ToString overrides turn each record into one line of text
 * with metric and inch sizes.
 */
using ObvoVio.PrinterExtension;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace ObvoVio.PrinterInfo
{
	public class WindowsPrinterForms
	{
		/// <summary>
		/// ToString prints these four edges as raw numbers, with no unit conversion.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
		public class RECTL
		{
			public int left;
			public int top;
			public int right;
			public int bottom;
		}

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
		public class SIZEL
		{
			public int cx;
			public int cy;
		}

		/// <summary>
		/// Used to print a form's Flags by name: because of [Flags], 0 prints as FORM_USER and 3
		/// prints as "FORM_BUILTIN, FORM_PRINTER".
		/// </summary>
		[Flags]
		public enum FormSource : uint
		{
			FORM_USER     = 0x0,   // This is a user defined form. 
			FORM_BUILTIN  = 0x1,   // This is a built-in form. Built-in forms cannot be deleted nor renamed.
			FORM_PRINTER  = 0x2,   // This form is associated with a specific printer. Printer forms can be enumerated with AddForm, DeleteForm, EnumForms, and GetForm, but they cannot be set with SetForm.
		}

		/// <summary>
		/// Fields are laid out in the order of the level 1 records that EnumForms writes, so
		/// PtrToStructure can copy one record at each step through the buffer.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
		public class FORM_INFO_1
		{
			public uint Flags = 0x0;

			[MarshalAs(UnmanagedType.LPWStr)]
			public string Name = "";

			public SIZEL Size = null;

			public RECTL ImageableArea = null;

			/// <summary>
			/// Size is taken as thousandths of a millimetre: a cx of 210000 gives 210 mm, and
			/// 210000 / 25400 gives 8.27 in. The "#.##" format prints a zero size as an empty
			/// string.
			/// </summary>
			public override string ToString()
			{
				return $"{((FormSource)Flags).ToString().PadRight(15)}" +
					   $"     \"{Name}\"     " +
					   $"     cx,cy: {(Size.cx / 1000.0).ToString("#.##")} x {(Size.cy / 1000.0).ToString("#.##")} mm, {(Size.cx / 25400.0).ToString("#.##")} x {(Size.cy / 25400.0).ToString("#.##")}in, " +
					   $"\t Image Area(LTRB): {ImageableArea.left},{ImageableArea.top},{ImageableArea.right},{ImageableArea.bottom}";
			}
		}
		/// <summary>
		/// Used only to print FORM_INFO_2.Stringtype by name; the bits can combine, so 6 prints as
		/// "STRING_MUIDLL, STRING_LANGPAIR".
		/// </summary>
		[Flags]
		public enum DisplayStringType : uint
		{
			STRING_NONE     = 0x0000_0001,
			STRING_MUIDLL   = 0x0000_0002,
			STRING_LANGPAIR = 0x0000_0004,
		}

		/// <summary>
		/// Level 2 record: the level 1 fields, then the keyword, string type, resource DLL,
		/// resource id, display name and language id, in the order EnumForms writes them.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
		public class FORM_INFO_2
		{
			public uint Flags = 0x0;

			[MarshalAs(UnmanagedType.LPWStr)]
			public string Name = "";

			public SIZEL Size = null;

			public RECTL ImageableArea = null;

			/// <summary>
			/// Read as a single-byte string, unlike the other names here, which are read as wide
			/// strings.
			/// </summary>
			[MarshalAs(UnmanagedType.LPStr)]
			public string Keyword = "";

			public uint Stringtype = 0;

			[MarshalAs(UnmanagedType.LPWStr)]
			public string MuiDll = "";

			public uint ResourceId;

			[MarshalAs(UnmanagedType.LPWStr)]
			public string DisplayName = "";

			public ushort LangId;
			/// <summary>
			/// Uses the same size conversions as FORM_INFO_1; Stringtype is shown through
			/// DisplayStringType, and the resource fields are printed unchanged.
			/// </summary>
			public override string ToString()
			{
				return $"{((FormSource)Flags).ToString().PadRight(15)}" +
					   $"     \"{Name}\"     " +
					   $"cx,cy: {(Size.cx / 1000.0).ToString("#.##")} x {(Size.cy / 1000.0).ToString("#.##")} mm, {(Size.cx / 25400.0).ToString("#.##")} x {(Size.cy / 25400.0).ToString("#.##")}in, " +
					   $"     Image Area(LTRB): {ImageableArea.left}, {ImageableArea.top},{ImageableArea.right}, {ImageableArea.bottom}" +
					   $"\t {((DisplayStringType)Stringtype).ToString()}" +
					   $"\t MUI Dll: \"{MuiDll}\"" +
					   $"\t ResouceID: {ResourceId}" +
					   $"\t DisplayName: \"{DisplayName}\"";
			}
		}

		/// <summary>
		/// One paper as built by GetDeviceCapabilitiesPapers. The defaults of -1 and 0 stay in
		/// place when the id or size query gives nothing for this index.
		/// </summary>
		public class DeviceCapabilities_Paper
		{
			public short dmPaperSize = -1;
			public string formName = "";
			public int width = 0;
			public int height = 0;
			/// <summary>
			/// Width and height are tenths of a millimetre: 2970 gives 297 mm, and 2970 / 254 gives
			/// 11.69 in.
			/// </summary>
			public override string ToString()
			{
				return $"dmPaperSize {dmPaperSize}" +
					$"     \"{formName}\"     " +
					$"{(width / 10.0).ToString("#.##")} x {(height / 10.0).ToString("#.##")} mm,  " + 
					$"{(width / 254.0).ToString("#.##")} x {(height / 254.0).ToString("#.##")} in";
			}
		}

		/// <summary>
		/// Returns the level 1 forms that EnumForms reports for the named printer, or for the print
		/// server when Name is blank.
		/// </summary>
		public static List<FORM_INFO_1> GetForms(string Name)
		{

			ObvoVio.PrinterExtension.NativeMethods.PRINTER_DEFAULTS props = new NativeMethods.PRINTER_DEFAULTS();


			int dwNeeded = 0;


			uint nFormCount = 0;


			IntPtr hFormPtr = IntPtr.Zero;


			List<FORM_INFO_1> formInfos = new List<FORM_INFO_1>();


			try


			{


				// A blank name becomes null, so OpenPrinter opens the local print server instead
				// of a queue.
				if (string.IsNullOrWhiteSpace(Name))


				{


					Name = null;


				}




				uint cbBuf = 0;


				uint pcbNeeded = 0;


				bool isSuccessful = false;


				isSuccessful = NativeMethods.OpenPrinter(Name, out hFormPtr, props);




				// Size probe: with no buffer, EnumForms fails and sets pcbNeeded to the byte count
				// of the full result.
				isSuccessful = NativeMethods.EnumForms(hFormPtr, 1, IntPtr.Zero, cbBuf, ref pcbNeeded, ref nFormCount);


				dwNeeded = Marshal.GetLastWin32Error();


				// Success with a zero-byte buffer is not expected here, so it is raised as an
				// error.
				if (isSuccessful)


				{


					throw new Exception("EnumForms should fail!");


				}




				// Any error other than ERROR_INSUFFICIENT_BUFFER means the probe itself failed,
				// and it is raised with its Win32 code.
				if (dwNeeded != (int)ObvoVio.PrinterExtension.NativeMethods.Win32Error.ERROR_INSUFFICIENT_BUFFER) // 122 (0x7A)


				{


					throw new Win32Exception(dwNeeded);


				}




				IntPtr pAddr = Marshal.AllocHGlobal((int)pcbNeeded);




				// If this second call fails, no exception is thrown and the returned list stays
				// empty.
				if (NativeMethods.EnumForms(hFormPtr, 1, pAddr, pcbNeeded, ref pcbNeeded, ref nFormCount))
				{
					// Move memory block to a struct array
					var offsetPtr = pAddr;
					// Records lie back to back, so record i starts at pAddr + i *
					// SizeOf(FORM_INFO_1); each step copies one record and moves the pointer
					// forward by that size.
					for (var i = 0; i < nFormCount; i++)
					{
						var formInfo = new FORM_INFO_1();
						formInfo = (FORM_INFO_1)Marshal.PtrToStructure(offsetPtr, typeof(FORM_INFO_1));
						formInfos.Add(formInfo);
						offsetPtr = offsetPtr + Marshal.SizeOf(typeof(FORM_INFO_1));
					}
				}
				// Freed only after every record has been copied, because the copied names are read
				// from this block.
				Marshal.FreeHGlobal(pAddr);
			}
			catch (Exception)
			{
				// The error goes to the caller, so a failure is not taken for a printer without forms.
				if (hFormPtr != IntPtr.Zero)
				{
					NativeMethods.ClosePrinter(hFormPtr);
				}
				throw;
			}
			// Closes the handle on the normal path; the catch block closes it itself before
			// rethrowing, so each path closes it once.
			if (hFormPtr != IntPtr.Zero)


			{


				NativeMethods.ClosePrinter(hFormPtr);


			}
			return formInfos;
		}


		/// <summary>
		/// Same two-call sequence as GetForms but at level 2, returning FORM_INFO_2 records that
		/// carry the display-name fields.
		/// </summary>
		public static List<FORM_INFO_2> GetForms2(string Name)


		{


			ObvoVio.PrinterExtension.NativeMethods.PRINTER_DEFAULTS props = new NativeMethods.PRINTER_DEFAULTS();




			int dwNeeded = 0;


			uint nFormCount = 0;


			IntPtr hFormPtr = IntPtr.Zero;


			List<FORM_INFO_2> formInfos = new List<FORM_INFO_2>();




			try


			{


				if (string.IsNullOrWhiteSpace(Name))


				{


					Name = null;


				}




				uint cbBuf = 0;


				uint pcbNeeded = 0;


				bool isSuccessful = false;


				isSuccessful = NativeMethods.OpenPrinter(Name, out hFormPtr, props);




				isSuccessful = NativeMethods.EnumForms(hFormPtr, 2, IntPtr.Zero, cbBuf, ref pcbNeeded, ref nFormCount);


				dwNeeded = Marshal.GetLastWin32Error();


				if (isSuccessful)


				{


					throw new Exception("EnumForms should fail!");


				}




				if (dwNeeded != (int)ObvoVio.PrinterExtension.NativeMethods.Win32Error.ERROR_INSUFFICIENT_BUFFER) // 122 (0x7A)


				{


					throw new Win32Exception(dwNeeded);


				}




				IntPtr pAddr = Marshal.AllocHGlobal((int)pcbNeeded);




				if (NativeMethods.EnumForms(hFormPtr, 2, pAddr, pcbNeeded, ref pcbNeeded, ref nFormCount))
				{
					// Move memory block to a struct array
					var offsetPtr = pAddr;
					// The step is the marshaled size of FORM_INFO_2, which is larger than the
					// level 1 record.
					for (var i = 0; i < nFormCount; i++)
					{
						var formInfo = new FORM_INFO_2();
						formInfo = (FORM_INFO_2)Marshal.PtrToStructure(offsetPtr, typeof(FORM_INFO_2));
						formInfos.Add(formInfo);
						offsetPtr = offsetPtr + Marshal.SizeOf(typeof(FORM_INFO_2));
					}
				}
				Marshal.FreeHGlobal(pAddr);
			}
			catch (Exception)
			{
				// The error goes to the caller, so a failure is not taken for a printer without forms.
				if (hFormPtr != IntPtr.Zero)
				{
					NativeMethods.ClosePrinter(hFormPtr);
				}
				throw;
			}
			if (hFormPtr != IntPtr.Zero)
			{
				NativeMethods.ClosePrinter(hFormPtr);
			}
			return formInfos;
		}

		/// <summary>
		/// Runs the DeviceCapabilities queries for the printer; any exception they raise reaches
		/// the caller.
		/// </summary>
		public static void LogPrinterForms(string printerName)
		{
			GetDeviceCapabilitiesPapers(printerName);
		}

		/// <summary>
		/// Builds one entry per paper name, then fills in ids and sizes from two more queries, so
		/// the three arrays are matched only by position. Each query is made first with a null
		/// output pointer to get the count, then with a buffer for that many elements. A failed
		/// fill call returns the list as filled so far. A names count of zero or less returns an
		/// empty list.
		/// </summary>
		public static unsafe List<DeviceCapabilities_Paper> GetDeviceCapabilitiesPapers(string printerName)
		{
			var listPapersines = new List<DeviceCapabilities_Paper>();
			try
			{

				var error = "";
				// Each name takes a fixed slot of 64 wide characters in the output buffer.
				const int CCHPAPERNAME = 64;
				var formNameBuffer = "";
				int nForms;


				IntPtr pFN = IntPtr.Zero;
				int count = 0;


				// First call to fetch PAPERNAMES
				nForms = NativeMethods.DeviceCapabilities(printerName, formNameBuffer,
					NativeMethods.DeviceCapabilitiesFlags.DC_PAPERNAMES, (IntPtr)0, (IntPtr)0);
				if (nForms > 0)
				{
					// allocate buffer to receive the data
					pFN = Marshal.AllocHGlobal(nForms * CCHPAPERNAME * sizeof(char));

					// second call to actually read the names
					nForms = NativeMethods.DeviceCapabilities(printerName, formNameBuffer,
						NativeMethods.DeviceCapabilitiesFlags.DC_PAPERNAMES, pFN, (IntPtr)0);

					// A negative count from the fill call means an error; the buffer is freed and
					// the list, still empty, is returned.
					if (nForms < 0)
					{
						error = new Win32Exception(Marshal.GetLastWin32Error()).Message + "[" + printerName + ": " + formNameBuffer + "]";
						Marshal.FreeHGlobal(pFN);
						return listPapersines;
					}

					count = 0;
					for (; count < nForms; count++)
					{
						var p = new DeviceCapabilities_Paper();
						// Slot count starts at byte count * 64 * 2, so the third name (count 2)
						// starts at byte 256. Reading stops at the first null character.
						p.formName = Marshal.PtrToStringUni(IntPtr.Add(pFN, CCHPAPERNAME * count * sizeof(char)));
						listPapersines.Add(p);
					}

					Marshal.FreeHGlobal(pFN);

					// Get PaperSize via DC_PAPERS
					nForms = NativeMethods.DeviceCapabilities(printerName, formNameBuffer,
						NativeMethods.DeviceCapabilitiesFlags.DC_PAPERS, (IntPtr)0, (IntPtr)0);
					if (nForms > 0)
					{
						// allocate receive buffer
						pFN = Marshal.AllocHGlobal(nForms * sizeof(short));

						// read the data
						nForms = NativeMethods.DeviceCapabilities(printerName, formNameBuffer,
							NativeMethods.DeviceCapabilitiesFlags.DC_PAPERS, pFN, (IntPtr)0);

						if (nForms < 0)
						{
							error = new Win32Exception(Marshal.GetLastWin32Error()).Message + "[" + printerName + ": " + formNameBuffer + "]";
							Marshal.FreeHGlobal(pFN);
							return listPapersines;
						}

						// Bounded by both counts: extra ids are dropped, and papers without an id
						// keep -1.
						for (count = 0; count < nForms && count < listPapersines.Count; count++)
						{
							// Ids are 16-bit values, two bytes apart.
							listPapersines[count].dmPaperSize = Marshal.ReadInt16(IntPtr.Add(pFN, count * sizeof(short)));
						}
						Marshal.FreeHGlobal(pFN);
					}


					// Get paper dimensions via DC_PAPERSIZE
					nForms = NativeMethods.DeviceCapabilities(printerName, formNameBuffer,
						NativeMethods.DeviceCapabilitiesFlags.DC_PAPERSIZE, (IntPtr)0, (IntPtr)0);
					// Each size is a pair of 32-bit values, width then height. The buffer holds
					// nForms * 8 bytes plus 32 more.
					if (nForms > 0)
					{
						// Allocate receive buffer
						pFN = Marshal.AllocHGlobal(nForms * 2 * sizeof(int) + 32);
						// DC_PAPERSIZE works with pairs of dwords 

						nForms = NativeMethods.DeviceCapabilities(printerName, formNameBuffer,
							NativeMethods.DeviceCapabilitiesFlags.DC_PAPERSIZE, pFN, (IntPtr)0);

						if (nForms < 0)
						{
							error = new Win32Exception(Marshal.GetLastWin32Error()).Message + "[" + printerName + ": " + formNameBuffer + "]";
							Marshal.FreeHGlobal(pFN);
							return listPapersines;
						}

						for (count = 0; count < nForms && count < listPapersines.Count; count++)
						{

							// extract size
							var width = Marshal.ReadInt32(IntPtr.Add(pFN, count * 2 * sizeof(int)));
							// Height is the second value of pair count, 4 bytes after its width:
							// pair 1 has its width at byte 8 and its height at byte 12.
							var height = Marshal.ReadInt32(IntPtr.Add(pFN, count * 2 * sizeof(int) + sizeof(int)));
							listPapersines[count].width = width;
							listPapersines[count].height = height;
						}

						Marshal.FreeHGlobal(pFN);
					}

				}
			}
			catch (Exception)
			{
				// The error goes to the caller, so a partly read list is not taken for the whole.
				throw;
			}

			return listPapersines;

		}
	}
}
