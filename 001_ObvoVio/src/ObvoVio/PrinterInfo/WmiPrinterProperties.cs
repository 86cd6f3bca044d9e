/*
 * Reads printer and TCP/IP port data through WMI queries on the local default namespace. Each
 * public method creates and connects a new scope in the shared static field, builds a WQL query
 * with the name passed through EscapeWql, and reads properties from the matching objects.
 * GetPrinterPort and GetPortInfo take single values from the first match, while PrinterInfo builds
 * a text report with EnumerateProperties.
 */
using System;
using System.Management;

namespace ObvoVio.PrinterInfo
{
	class WmiPrinterProperties
	{
		static ManagementScope oManagementScope;

		/// <summary>
		/// Backslashes are doubled before quotes are escaped, so the backslash added for a quote is
		/// not doubled again: a'b\c becomes a\'b\\c. Null stays null and adds nothing to the query
		/// text.
		/// </summary>
		private static string EscapeWql(string value)
		{
			return value?.Replace("\\", "\\\\").Replace("'", "\\'");
		}

		public static string GetPrinterPort(string sPrinterName)
		{
			oManagementScope = new ManagementScope(ManagementPath.DefaultPath);
			oManagementScope.Connect();

			// Query to get Network Information from given Printer
			SelectQuery oSelectQuery = new SelectQuery();
			oSelectQuery.QueryString = "SELECT * FROM Win32_Printer " + "WHERE Name = '" + EscapeWql(sPrinterName) + "'";

			// Run the query
			using ManagementObjectSearcher oObjectSearch = new ManagementObjectSearcher(oManagementScope, oSelectQuery);
			using ManagementObjectCollection oObjectCollection = oObjectSearch.Get();

			// Only the first match is read; a null PortName or no match at all gives an empty
			// string.
			foreach (ManagementObject oItem in oObjectCollection)
			{
				var temp = oItem.Properties["PortName"].Value;
				if (temp == null)
				{
					break;
				}
				return temp.ToString();
			}

			return "";
		}

		/// <summary>
		/// IpAddress and SnmpCommunity stay unchanged when no port matches; otherwise null property
		/// values become empty strings.
		/// </summary>
		public static void GetPortInfo(string PortName, ref string IpAddress, ref string SnmpCommunity)
		{
			oManagementScope = new ManagementScope(ManagementPath.DefaultPath);
			oManagementScope.Connect();

			SelectQuery oSelectQuery = new SelectQuery();
			oSelectQuery.QueryString = "SELECT * FROM Win32_TCPIPPrinterPort " + "where Name LIKE '" + EscapeWql(PortName) + "'";

			// Run the query
			using ManagementObjectSearcher oObjectSearch = new ManagementObjectSearcher(oManagementScope, oSelectQuery);
			using ManagementObjectCollection oObjectCollection = oObjectSearch.Get();


			foreach (ManagementObject oItem in oObjectCollection)
			{

				var temp = oItem.Properties["SnmpCommunity"].Value;
				SnmpCommunity = temp == null ? "" : temp.ToString();

				temp = oItem.Properties["HostAddress"].Value;
				IpAddress = temp == null ? "" : temp.ToString();

				break;
			}
		}

		public static string PrinterInfo(string sPrinterName)
		{

			string rv = "";


			try
			{
				oManagementScope = new ManagementScope(ManagementPath.DefaultPath);
				oManagementScope.Connect();

				SelectQuery oSelectQuery = new SelectQuery();
				oSelectQuery.QueryString = "SELECT * FROM Win32_Printer " + "WHERE Name = '" + EscapeWql(sPrinterName) + "'";

				// Run the query
				using ManagementObjectSearcher oObjectSearch = new ManagementObjectSearcher(oManagementScope, oSelectQuery);
				using ManagementObjectCollection oObjectCollection = oObjectSearch.Get();


				foreach (ManagementObject oItem in oObjectCollection)
				{
					rv = rv + "\nPrinter: " + sPrinterName;
					rv += EnumerateProperties(oItem);


					// ------
					var temp = oItem.Properties["PortName"].Value;

					// Reuses the same query object for the port lookup; a null PortName leaves the
					// quoted name empty.
					oSelectQuery.QueryString = "SELECT * FROM Win32_TCPIPPrinterPort " + "where Name LIKE '" + EscapeWql(temp == null ? null : temp.ToString()) + "'";
					using ManagementObjectSearcher oObjectSearch1 = new ManagementObjectSearcher(oManagementScope, oSelectQuery);
					using ManagementObjectCollection oObjectCollection1 = oObjectSearch1.Get();

					rv += $"\nPort: {temp}";
					foreach (ManagementObject oItem1 in oObjectCollection1)
					{
						rv += EnumerateProperties(oItem1);
					}
				}
				// Added even when no printer matched, so a successful run never returns empty
				// text.
				rv += "\nPROPERTIES NOT LISTED ARE null.";

			}
			catch (Exception)
			{

				// Errors are added to the returned text instead of thrown, after whatever was
				// gathered so far.
				rv += "\nError trying to retrieve properties.";
			}


			return rv;
		}



		/// <summary>
		/// Writes each property as a tab-indented line. Null values appear as (null) only when
		/// IncludeNulls is set, and an error returns the lines gathered so far.
		/// </summary>
		public static string EnumerateProperties(ManagementObject managementObject, bool IncludeNulls = false)
		{
			string rv = "";
			try
			{
				PropertyDataCollection moPropertyCollection = managementObject.Properties;
				foreach (PropertyData oProperty in moPropertyCollection)
				{
					if (oProperty.Value != null)
					{
						rv += $"\n\t{oProperty.Name}: {oProperty.Value.ToString()}";
					}
					else if (IncludeNulls)
					{
						rv += $"\n\t{oProperty.Name}: {"(null)"}";
					}
				}
				return rv;
			}
			catch (Exception)
			{
			}

			return rv;
		}

	}
}
