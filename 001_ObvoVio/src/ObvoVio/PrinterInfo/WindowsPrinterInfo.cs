/*
 * Collects details of one printer queue from the spooler into three holders: the PRINTER_INFO_2
 * record from GetPrinter, the DEVMODE that record points to, and the port configuration read
 * through the port's Xcv interface. GetInfo clears all three first and then fills them in order,
 * because the port query needs the printer's server and port names. Failures are swallowed, so a
 * holder simply stays empty, and the properties then fall back to an empty string, false or 0.
 * ToString joins the three holders' texts, and each holder reports itself as not available when
 * empty.
 */
using ObvoVio.PrinterExtension;
using ObvoVio.PrinterExtension.Helpers;
using System;
using System.Runtime.InteropServices;

namespace ObvoVio.PrinterInfo
{
	public class WindowsPrinterInfo
	{
		/// <summary>
		/// These readonly holders live as long as the object; each GetInfo call overwrites their
		/// Info fields.
		/// </summary>
		private readonly PrinterObject Printer = new PrinterObject();
		private readonly PortObject Port = new PortObject();
		private readonly DevModeObject DevMode = new DevModeObject();

		public override string ToString()
		{
			return Printer.ToString() + Port.ToString() + DevMode.ToString();
		}

		public bool PortInfoIsAvailable
		{
			get { return Port.InfoIsAvailable; }
		}

		public string PortName
		{
			get
			{
				if (!Printer.InfoIsAvailable || String.IsNullOrWhiteSpace(Printer.Info.PortName))
				{
					return "";
				}
				return Printer.Info.PortName;
			}
		}

		public string HostAddress
		{
			get
			{
				if (!Port.InfoIsAvailable || String.IsNullOrWhiteSpace(Port.Info.HostAddress))
				{
					return "";
				}
				return Port.Info.HostAddress;
			}
		}

		public string SnmpCommunity
		{
			get
			{
				if (!Port.InfoIsAvailable || String.IsNullOrWhiteSpace(Port.Info.SnmpCommunity))
				{
					return "";
				}
				return Port.Info.SnmpCommunity;
			}
		}

		public bool SnmpIsEnabled
		{
			get { return (Port.InfoIsAvailable && Port.Info.SnmpEnabled!=0); }
		}

		public string ServerName
		{
			get
			{
				if (!Printer.InfoIsAvailable || String.IsNullOrWhiteSpace(Printer.Info.ServerName))
				{
					return "";
				}
				return Printer.Info.ServerName;
			}
		}

		public bool ClientSideRenderingIsAllowed
		{
			// True when no printer data was read; otherwise the result of the EMFDespoolingSetting
			// check.
			get { return (!Printer.InfoIsAvailable || Printer.ClientSideRenderingIsAllowed); }
		}

		public int DevmodeOrientation
		{
			get
			{
				int rv = 0;
				// Returns 0 when no DEVMODE was read.
				if (DevMode.Info != null)
				{
					rv = DevMode.Info.dmOrientation;
				}
				return rv;
			}
		}

		/// <summary>
		/// Opens the queue by name, reads it through the handle overload and closes the handle. A
		/// blank name leaves all three holders cleared.
		/// </summary>
		public void GetInfo(string printerQueueName)
		{
			Printer.Info = null;
			Printer.ClientSideRenderingIsAllowed = true;
			Port.Info = null;
			DevMode.Info = null;

			if (String.IsNullOrWhiteSpace(printerQueueName))
			{
				return;
			}

			IntPtr ptrPrinterHandle = IntPtr.Zero;
			try
			{
				NativeMethods.PRINTER_DEFAULTS printerDefaultsAdmin = new NativeMethods.PRINTER_DEFAULTS();
				var hPrinter = NativeMethods.OpenPrinter(printerQueueName, out ptrPrinterHandle, printerDefaultsAdmin);
				// The OpenPrinter result is not checked; a zero handle makes the other overload
				// return right after clearing.
				GetInfo(ptrPrinterHandle);
			}
			catch (Exception)
			{
			}

			if (ptrPrinterHandle != IntPtr.Zero)
			{
				NativeMethods.ClosePrinter(ptrPrinterHandle);
			}
		}

		/// <summary>
		/// Reads PRINTER_INFO_2 with a size probe first, then the DEVMODE, the rendering flag and
		/// the port data, all of which depend on that record.
		/// </summary>
		public void GetInfo(IntPtr printerHandle)
		{
			Printer.Info = null;
			Printer.ClientSideRenderingIsAllowed = true;
			Port.Info = null;
			DevMode.Info = null;
			var pBuffer = IntPtr.Zero;
			if (printerHandle == IntPtr.Zero)
			{
				return;
			}
			try
			{
				// Probe with a null buffer and zero size; only the byte count returned in
				// pcbNeeded is used from this call.
				var callResult = NativeMethods.GetPrinter(printerHandle, 2, IntPtr.Zero, 0, out int pcbNeeded);

				if (pcbNeeded > 0)
				{
					pBuffer = Marshal.AllocHGlobal(pcbNeeded);
					callResult = NativeMethods.GetPrinter(printerHandle, 2, pBuffer, pcbNeeded, out pcbNeeded);

					if (callResult)
					{
						Printer.Info = (NativeMethods.PRINTER_INFO_2)Marshal.PtrToStructure(pBuffer, typeof(NativeMethods.PRINTER_INFO_2));
						

						if (Printer.Info != null)
						{
							if (Printer.Info.pDevMode != IntPtr.Zero)
							{
								// The DEVMODE is copied before pBuffer is freed at the end of the
								// method.
								DevMode.Info = (Devmode.DEVMODE)Marshal.PtrToStructure(Printer.Info.pDevMode, typeof(Devmode.DEVMODE));
							}

							// The rendering check runs only for queues with a server name; local
							// queues keep the default of true.
							if (!String.IsNullOrWhiteSpace(Printer.Info.ServerName))
							{
								Printer.ClientSideRenderingIsAllowed = GetClientSideRenderingIsAllowed(printerHandle);
							}

							// Must come after Printer.Info is assigned, because GetPortInfo reads
							// the server and port names from it.
							GetPortInfo();
						}
					}
				}
			}
			catch (Exception)
			{
			}

			if (pBuffer != IntPtr.Zero)
			{
				Marshal.FreeHGlobal(pBuffer);
			}
		}

		/// <summary>
		/// A stored EMFDespoolingSetting of 1 gives false; 0, a negative value or a failed read
		/// gives true.
		/// </summary>
		public static bool GetClientSideRenderingIsAllowed(IntPtr hPrinter)
		{
			var rv = true;
			int nDriverG_EMFDespoolingSetting;
			if (PrinterDriverData.Get(hPrinter, out nDriverG_EMFDespoolingSetting, "EMFDespoolingSetting", null) && nDriverG_EMFDespoolingSetting > 0)
			{
				rv = false;
			}
			return rv;
		}

		/// <summary>
		/// Sends "GetConfigInfo" to the port monitor, with a version 1 CONFIG_INFO_DATA_1 as input
		/// and an output buffer the size of PORT_DATA_1. Port.Info is set only when the call
		/// succeeds and its last out value is zero. The early returns happen before anything is
		/// allocated, and the code after the catch releases the handle and both buffers.
		/// </summary>
		private void GetPortInfo()
		{
			IntPtr hPort = IntPtr.Zero;
			IntPtr pConfigInfo = IntPtr.Zero;
			IntPtr pPortInfo1Buffer = IntPtr.Zero;
			Port.Info = null;

			if (!Printer.InfoIsAvailable)
			{
				return;
			}
			try
			{
				if (String.IsNullOrWhiteSpace(Printer.Info.PortName))
				{
					return;
				}

				hPort = GetPortHandle(Printer.Info.ServerName, Printer.Info.PortName);

				if (hPort == IntPtr.Zero)
				{
					return;
				}

				NativeMethods.CONFIG_INFO_DATA_1 configInfo = new NativeMethods.CONFIG_INFO_DATA_1();
				configInfo.dwVersion = 1;

				int configInfoSize = Marshal.SizeOf(configInfo);
				pConfigInfo = Marshal.AllocHGlobal(configInfoSize);

				Marshal.StructureToPtr(configInfo, pConfigInfo, false);

				NativeMethods.PORT_DATA_1 port1 = new NativeMethods.PORT_DATA_1();

				var port1Size = Marshal.SizeOf(port1);
				pPortInfo1Buffer = Marshal.AllocHGlobal(port1Size);

				uint pcbReturned, pcbNeeded;
				var callResult = NativeMethods.XcvDataW(hPort, "GetConfigInfo", pConfigInfo, (uint)configInfoSize, pPortInfo1Buffer, (uint)port1Size, out pcbNeeded, out pcbReturned);
				if (callResult && pcbReturned == 0)
				{
					Port.Info = (NativeMethods.PORT_DATA_1)Marshal.PtrToStructure(pPortInfo1Buffer, typeof(NativeMethods.PORT_DATA_1));
				}
			}
			catch (Exception)
			{
			}
			if (hPort != IntPtr.Zero)
			{
				NativeMethods.ClosePrinter(hPort);
			}

			if (pConfigInfo != IntPtr.Zero)
			{
				Marshal.FreeHGlobal(pConfigInfo);
			}

			if (pPortInfo1Buffer != IntPtr.Zero)
			{
				Marshal.FreeHGlobal(pPortInfo1Buffer);
			}
		}

		/// <summary>
		/// Builds the Xcv name for the port: server \\host with port P1 gives "\\host\, XcvPort
		/// P1", and no server gives ", XcvPort P1". Returns zero when OpenPrinter fails.
		/// </summary>
		private static IntPtr GetPortHandle(string serverName, string portName)
		{
			IntPtr hPort = IntPtr.Zero;
			try
			{
				string xcvName;
				if (String.IsNullOrWhiteSpace(serverName))
				{
					xcvName = @", XcvPort " + portName;
				}
				else
				{
					xcvName = serverName + @"\" + @", XcvPort " + portName;
				}
				NativeMethods.PRINTER_DEFAULTS printerDefaultsAdmin = new NativeMethods.PRINTER_DEFAULTS();
				var hPrinter = NativeMethods.OpenPrinter(xcvName, out hPort, printerDefaultsAdmin);

				if (!hPrinter)
				{
					hPort = IntPtr.Zero;
				}
			}
			catch (Exception)
			{
			}
			return hPort;
		}

		/// <summary>
		/// ClientSideRenderingIsAllowed is reset to true by each GetInfo call before any read.
		/// </summary>
		private class PrinterObject
		{
			public NativeMethods.PRINTER_INFO_2 Info;
			public bool InfoIsAvailable
			{
				get { return (Info != null); }
			}
			public override string ToString()
			{
				if (InfoIsAvailable)
				{
					return Info.ToString() + "\n\n\t\tAdditional data: \n\t\t\tClientSideRenderingIsAllowed: " + ClientSideRenderingIsAllowed;
				}
				return "\n\tPrinterInfo: Not Available";
			}

			public bool ClientSideRenderingIsAllowed = true;
		}

		private class PortObject
		{
			public NativeMethods.PORT_DATA_1 Info;
			public bool InfoIsAvailable
			{
				get { return (Info != null); }
			}
			public override string ToString()
			{
				if (InfoIsAvailable)
				{
					return Info.ToString();
				}
				return "\n\tPortInfo: Not Available";
			}
		}
		private class DevModeObject
		{
			public Devmode.DEVMODE Info;
			public bool InfoIsAvailable
			{
				get { return (Info != null); }
			}
			public override string ToString()
			{
				if (InfoIsAvailable)
				{
					return Info.ToString();
				}
				return "\n\tDEVMODE: Not Available";
			}
		}
	}
}
