using System;
using System.Linq;
using ObvoVio.DataMaps;
using ObvoVio.Devmode;
using ObvoVio.PrinterExtension;
using ObvoVio.PrintTicket;
using ObvoVio.PrinterExtension.Lib;

namespace ObvoVio.Print_Ticket
{
	/// <summary>
	/// Static class to centralize most processing of print ticket schema items, and convert them to
	/// and from obvovio settings values.
	/// The methods in here know schema vs. obvovio naming conventions, so there are opportunities
	/// to centralize conversions of both schema options and obvovio SettingsMap values. This is
	/// one spot where it could be done, but not the only one.
	/// </summary>
	public static class PrintTicketSchemaItems
	{
		/// <summary>
		/// Retrieves the selected option from the print ticket
		/// </summary>
		/// <param name="PrintTicketSchemaName">Schema name of the item to recover.</param>
		/// <returns>A <string> containing the name of the selected option of the item specified.
		/// </string>returns an empty string "" when the item name is not found, or no value is
		/// established.
		/// </returns>
		public static string RetrievePrintTicketSchemaItem(string PrintTicketSchemaName)
		{
			string schemaOption;

			// Try schemaless print ticket approach, if possible.
			if (PrintTicketFeatureHandler.HasPrintTicket)
			{
				schemaOption = PrintTicketFeatureHandler.GetSelectedOptionName(PrintTicketSchemaName);
			}
			else // general stream provider
			{
				schemaOption = PrintTicketStreamHandler.GetSelectedOptionName(PrintTicketSchemaName);
			}
			string schemaOptionNamespace = PrintTicketStreamHandler.GetSelectedOptionNamespace(PrintTicketSchemaName);
			return schemaOption;
		}

		/// <summary>
		/// Saves a print ticket schema item option selection to the underling PrintTicketStreamHandler object.
		/// If the item is currently in the ticket, a feature / option set statement is modified. If not,
		/// a feature / option element set is created (there are limits to what the stream handler can
		/// create).
		/// </summary>
		/// <param name="PrintTicketSchemaName">The feature name to save to </param>
		/// <param name="option">The selection option name.</param>
		public static void SavePrintTicketSchemaItem(string PrintTicketSchemaName, string option)
		{
			if (PrintTicketFeatureHandler.HasPrintTicket)
			{
				PrintTicketFeatureHandler.SetSelectedOptionName(PrintTicketSchemaName, option);
			}
			else
				PrintTicketStreamHandler.SetSelectedOptionName(PrintTicketSchemaName, option, "psk");
		}

		/// <summary>
		/// Sets a SettingsMap copies item from the PrintTicket JobCopiesAllDocuments parameter.
		/// </summary>
		/// <param name="settingsMap"></param>
		private static void CopiesFromPrintTicket(SettingsMap settingsMap)
		{
			// Get the current printticket value
			string s = PrintTicketStreamHandler.GetParametertValue("JobCopiesAllDocuments");
			int i = 1; // notice that the default value given to the settingsmap will be 1.

			if (s != null)
			{
				try
				{
					i = Convert.ToInt32(s);
				}
				catch // probably means the string was not a number.
				{
					i = 1;
				}
			}

			settingsMap.SetInt("Copies", 0, i);
		}

		/// <summary>
		/// Sets the print ticket JobCopiesAllDocuments from the SettingsMap
		/// </summary>
		/// <param name="settingsMap"></param>
		private static void CopiesToPrintTicket(SettingsMap settingsMap)
		{
			if (settingsMap.IsPresent("Copies"))
			{
				int i = settingsMap.GetInt("Copies", 0);
				if (i < 1)
					i = 1; // can't send values less than 1.

				PrintTicketStreamHandler.SetParameterValue("JobCopiesAllDocuments", i);
			}
		}

		/// <summary>
		/// Sets SettingsMap item "Collation" from the PrintTicket option DocumentCollate
		/// </summary>
		/// <param name="settingsMap"></param>
		private static void CollateFromPrintTicket(SettingsMap settingsMap)
		{
			// Get the print ticket value
			string s = RetrievePrintTicketSchemaItem("DocumentCollate");
			if (!string.IsNullOrWhiteSpace(s))
			{
				// Fix obvovio value if needed
				if (s.Contains("Uncollated"))
				{
					settingsMap.SetString("Collation", "Off");
				}
				else //collated
				{
					// Expect the obvovio value will be Off or On, but if we don't recognize it...
					string m = settingsMap.GetString("Collation");
					if (m.Contains("Off") || string.IsNullOrWhiteSpace(m))
					{
						// ...then initialize it to On.
						settingsMap.SetString("Collation", "On");
					}
				}
			}
		}

		/// <summary>
		/// Sets the PrintTicket option for DocumentCollate from the SettingsMap Collation
		/// </summary>
		/// <param name="settingsMap"></param>
		private static void CollateToPrintTicket(SettingsMap settingsMap)
		{
			// Get the current value in the settings map.
			string m = settingsMap.GetString("Collation");
			if (!string.IsNullOrWhiteSpace(m))
			{
				// Set the print ticket DocumentCollate from it.
				if (m.Contains("Off"))
				{
					SavePrintTicketSchemaItem("DocumentCollate", "Uncollated");
				}
				else //either obvovio "On" or invalid value.
				{
					SavePrintTicketSchemaItem("DocumentCollate", "Collated");
				}
			}
		}

		/// <summary>
		/// Reads the PrintTicket option PageOutputColor; the SettingsMap item "ColorMode" is left unchanged.
		/// </summary>
		/// <param name="settingsMap"></param>
		private static void ColorModeFromPrintTicket(SettingsMap settingsMap)
		{
			RetrievePrintTicketSchemaItem("PageOutputColor");
		}

		/// <summary>
		/// Sets the PrintTicket option for PageOutputColor to color.
		/// </summary>
		/// <param name="settingsMap"></param>
		private static void ColorModeToPrintTicket(SettingsMap settingsMap)
		{
			SavePrintTicketSchemaItem("PageOutputColor", "Color");
		}

		/// <summary>
		/// Sets the SettingsMap item "Orientation" from the PrintTicket option PageOrientation
		/// </summary>
		/// <param name="settingsMap"></param>
		private static void OrientationFromPrintTicket(SettingsMap settingsMap)
		{
			// Get the print ticket value
			string s = RetrievePrintTicketSchemaItem("PageOrientation");
			if (!string.IsNullOrWhiteSpace(s))
			{
				// Fix obvovio value if needed
				string settingsMapOrientation = settingsMap.GetString("Orientation");
				if (s.Contains("Portrait"))
				{
					if (!settingsMapOrientation.Contains("Portrait"))
					{
						settingsMap.SetString("Orientation", "Portrait");
					}
				}
				else if (!settingsMapOrientation.Contains("Landscape"))
				{
					settingsMap.SetString("Orientation", "Landscape");
				}
			}
		}

		/// <summary>
		/// Sets the PrintTicket option for PageOrientation from the SettingsMap Orientation
		/// </summary>
		/// <param name="settingsMap"></param>
		private static void OrientationToPrintTicket(SettingsMap settingsMap)
		{
			// Get the current value in the settings map.
			string settingsMapOrientation = settingsMap.GetString("Orientation");
			if (!string.IsNullOrWhiteSpace(settingsMapOrientation))
			{
				// Sets the print ticket PageOrientation from it.
				if (settingsMapOrientation.Contains("Landscape"))
				{
					SavePrintTicketSchemaItem("PageOrientation", "Landscape");
				}
				else // Portrait or invalid value.
				{
					SavePrintTicketSchemaItem("PageOrientation", "Portrait");
				}
			}
		}

		/// <summary>
		/// Sets the SettingsMap item "CurrentPageSize" from the media size values in the print ticket.
		/// </summary>
		/// <param name="settingsMap"></param>
		/// <remarks>
		/// This is the trickiest to get right.
		/// </remarks>
		private static void MediaSizeFromPrintTicket(SettingsMap settingsMap)
		{
			// Get the current PrintTicket feature option.
			string feature = RetrievePrintTicketSchemaItem("PageMediaSize");
			String width = "";
			String height = "";

			// Sets value for width and height for the feature specified.
			if (feature.Contains("PSCustomMediaSize"))
			{
				// expecting scaled width & height item values
				width = PrintTicketStreamHandler.GetParametertValue("PageMediaSizePSWidth");
				height = PrintTicketStreamHandler.GetParametertValue("PageMediaSizePSHeight");
			}
			else if (feature.Contains("CustomMediaSize"))
			{
				if (PrintTicketStreamHandler.DevMode != null)
				{
					// We just get the width and height from the devmode structure.
					width = ((uint)(PrintTicketStreamHandler.DevMode.dmPaperWidth * 100)).ToString();
					height = ((uint)(PrintTicketStreamHandler.DevMode.dmPaperLength * 100)).ToString();
				}
			}
			else
			{
				width = PrintTicketStreamHandler.GetParametertValue("MediaSizeWidth");
				height = PrintTicketStreamHandler.GetParametertValue("MediaSizeHeight");
			}

			// Use the values plucked from the printticket, if it seems that we have been successful.
			// Still uncertain that we can trust enough, continue to double check.
			PageSize currentPageSize = new PageSize("", 0, 0, PageSources.Unknown, "") 
				{ShortExtentMicrons=0,LongExtentMicrons=0, Source = PageSources.PrintTicket }; // capability unknown here.
			if (!string.IsNullOrWhiteSpace(width))
			{
				try
				{
					currentPageSize.ShortExtentMicrons = Convert.ToUInt32(width);
				}
				catch
				{
					currentPageSize.ShortExtentMicrons = 0;
				}
			}
			if (!string.IsNullOrWhiteSpace(height))
			{
				try
				{
					currentPageSize.LongExtentMicrons = Convert.ToUInt32(height);
				}
				catch
				{
					currentPageSize.LongExtentMicrons = 0;
				}
			}

			// secondary "full custom option" taken from devmode structure.
			if ((currentPageSize.ShortExtentMicrons == 0) || (currentPageSize.LongExtentMicrons == 0))
			{
				if (PrintTicketStreamHandler.DevMode != null)
				{
					// We just get the width and height from the devmode structure.
					currentPageSize.ShortExtentMicrons = (uint)(PrintTicketStreamHandler.DevMode.dmPaperWidth * 100);
					currentPageSize.LongExtentMicrons = (uint)(PrintTicketStreamHandler.DevMode.dmPaperLength * 100);
				}
			}

			// last case deals with error source--if we didn't find anything done so far, just set
			// a 24x36 inch value.
			if ((currentPageSize.ShortExtentMicrons == 0) || (currentPageSize.LongExtentMicrons == 0))
			{
				currentPageSize.ShortExtentMicrons = 609600;
				currentPageSize.LongExtentMicrons = 914400;
				currentPageSize.Source = PageSources.None;
			}

			currentPageSize.EnforceOrder();
			currentPageSize.EnforceLimits();
			// Set value
			settingsMap.SetString("CurrentPageSize", string.Format("{0};{1}", currentPageSize.ShortExtentMicrons, currentPageSize.LongExtentMicrons));
		}

		/// <summary>
		/// Sets the PrintTicket option for PageMediaSize from the SettingsMap "CurrentPageSize"
		/// </summary>
		/// <param name="settingsMap"></param>
		private static void MediaSizeToPrintTicket(SettingsMap settingsMap)
		{
			// Get the current value in the settings map.
			if (settingsMap.IsPresent("CurrentPageSize"))
			{
				PageSize currentPageSize = new PageSize("", 0, 0, PageSources.Unknown, "")
					{ ShortExtentMicrons = (uint)settingsMap.GetInt("CurrentPageSize", 0), LongExtentMicrons = (uint)settingsMap.GetInt("CurrentPageSize", 1) };

				// ensure that the page size obeys the scaling to microns and is ordered.
				currentPageSize.EnforceLimits();
				currentPageSize.EnforceOrder();
				// See if we can exchange for a "default" media size
				PageSize predefinedPageSize =
					PageSizeListFetcher.CapabilitiesPageSizeList().PageSizeFromSize(currentPageSize, 200);

				if (predefinedPageSize != null)
				{
					// Sets print ticket media size from it.
					SavePrintTicketSchemaItem("PageMediaSize", predefinedPageSize.Name);
				}
				else
				{
					// If the size is not convertible into a standard size, send it to the printer as
					// custom page size. This set of options is part of the standard schema.
					SavePrintTicketSchemaItem("PageMediaSize", "PSCustomMediaSize");

					// set the psf:ParameterInit modifiers to reflect this setting.
					uint widthMicrons = currentPageSize.ShortExtentMicrons;
					uint heightMicrons = currentPageSize.LongExtentMicrons;

					// round down to a multiple of 100 microns.
					widthMicrons = (uint)Math.Truncate(widthMicrons / 100d);
					heightMicrons = (uint)Math.Truncate(heightMicrons / 100d);

					widthMicrons *= 100;
					heightMicrons *= 100;

					PrintTicketStreamHandler.SetParameterValue("PageMediaSizePSWidth", widthMicrons.ToString());
					PrintTicketStreamHandler.SetParameterValue("PageMediaSizePSHeight", heightMicrons.ToString());
					PrintTicketStreamHandler.SetParameterValue("PageMediaSizePSOrientation", "1");
				}
			}
		}
		/// <summary>
		/// Fills out the fields of the SettingsMap object given as parameter with settings obtained from
		/// reading the print schema object.
		/// </summary>
		/// <param name="settingsMap">A pre-cleared SettingsMap object.</param>
		public static void PrintTicketToSettingsMap (SettingsMap settingsMap)
		{
			CopiesFromPrintTicket(settingsMap);
			CollateFromPrintTicket(settingsMap);
			ColorModeFromPrintTicket(settingsMap);
			OrientationFromPrintTicket(settingsMap);
			MediaSizeFromPrintTicket(settingsMap);
		}

		/// <summary>
		/// Change the print ticket settings based on the values in the SettingsMap.
		/// </summary>
		/// <param name="settingsMap">A SettingsMap that has user selections.</param>
		public static void SettingsMapToPrintTicket(SettingsMap settingsMap)
		{
			CopiesToPrintTicket(settingsMap);
			CollateToPrintTicket(settingsMap);
			ColorModeToPrintTicket(settingsMap);
			OrientationToPrintTicket(settingsMap);
			MediaSizeToPrintTicket(settingsMap);
		}

		public static new string ToString()
		{
			return PrintTicketStreamHandler.SchemaItemsToString();
		}
	}
}
