using System;
using System.Xml.Linq;

namespace ObvoVio.PrintTicket
{
	/// <summary>
	/// Utility class to locate and modify page ticket schema items in a page ticket XElement object.
	/// </summary>
	/// <remarks>
	/// Use GetOptionName to get the current option selection from the print ticket. Otherwise the
	/// class methods are general purpose helper methods for modifying schema within a larger ticket.
	/// </remarks>
	public static class PrintTicketSchemaElementHandler
	{
		/// <summary>
		/// Search root XElement for element with the parent's attribute specified by parent and
		/// elementType strings, Case-Sensitive!
		/// </summary>
		/// <param name="parent">The root element to find the element</param>
		/// <param name="nameAttributeName">The element name to search for in the root XElement.</param>
		/// <param name="elementType">An optional element type to search for (need not exactly match)
		/// in the element's "name" attribute (for example, search for "JobCopiesAllDocuments"
		/// as a "ParameterInit" type).</param>
		/// <param name="ReportError">Not used by the search.</param>
		/// <returns>The XElement specified or null if it is not found.</returns>
		/// <remarks> This has been modified to add some flexibility, but in fact I don't think
		/// that the order of the search is correct. Probably need to do a X-Path like query
		/// to tighten this up. see:
		/// msdn.microsoft.com/en-us/library/bb675155(VS.100).aspx
		/// </remarks>
		public static XElement GetElement (XElement parent, string nameAttributeName, string elementType = null,
			bool ReportError = true)
		{
			if (parent == null)
				return null;

			foreach (XElement childElement in parent.Elements())
			{
				bool match = true;

				if (nameAttributeName != null) // Test child element for a match against search string
				{
					// This is probably inefficient.
					// Might be quicker to serialize the object and then do a query against that
					//http://msdn.microsoft.com/en-us/library/bb292037.aspx
					XAttribute att = childElement.Attribute("name");
					if (att == null)
					{
						match = false;
					}
					else if (!att.Value.EndsWith(nameAttributeName))
					{
						match = false;
					}
				}

				if (match && elementType != null)
				{
					if (!childElement.Name.ToString().EndsWith(elementType))
						match = false;
				}

				if (match)
				{
					return childElement;
				}
				else //Search children for element
				{
					XElement p = GetElement(childElement, nameAttributeName, elementType, false);
					if (p != null)
						return p;
				}
			}

			return null;
		}

		/// <summary>
		/// Looks in root XElement for the first ParameterInit, or failing that ScoredProperty, element
		/// named by the parameterName argument, and returns its value as a string.
		/// </summary>
		/// <param name="rootElement">The XElement root node to find the XElement with parameterName
		/// parameter type and return its value.</param>
		/// <param name="parameterName">The XElement type parameter to find.</param>
		/// <returns>The string representation of the XElement parameterName's value, or "" when
		/// it is not found.</returns>
		public static string GetParametertValue(XElement rootElement, string parameterName)
		{
			string result = GetParametertValue(rootElement, parameterName, "ParameterInit");
			if (result == null)
				result = GetParametertValue(rootElement, parameterName, "ScoredProperty");

			if (result == null)
				return "";

			return result;
		}

		/// <summary>
		/// A private helper function for GetParameterValue.
		/// </summary>
		/// <param name="rootElement">The element to search for parameterName children.</param>
		/// <param name="parameterName">The parameter name to find.</param>
		/// <param name="elementType">The element type of the parameterName to search for.</param>
		/// <returns>The value of the parameter specified or null when the parameter is not found.</returns>
		private static string GetParametertValue(XElement rootElement, string parameterName, string elementType)
		{
			if (rootElement == null)
				return null;

			XElement parameterElement = GetElement(rootElement, parameterName, elementType);

			if (parameterElement == null)
				return null;

			XElement v = GetElement(parameterElement, null, "Value");
			if (v == null)
				return null;

			return v.Value;
		}

		/// <summary>
		/// Changes the value of existing XElement named by parameterName or creates a new
		/// psf:ParameterInit XElement with parameterName and value value.
		/// </summary>
		/// <param name="rootElement">The element containing the element psf:ParameterInit and
		/// <Value/> element.</param>
		/// <param name="parameterName">The name of the psf:ParameterInit element parameter to set</param>
		/// <param name="value">The value of the <Value/> element in the psf:ParameterInit to set.
		/// This has to be a value that can be converted to string.</param>
		/// <returns>true if it was able to structure our request correctly. (Even if the printer
		/// driver itself can't carry out the request, we can still return true.)</returns>
		/// <remarks>
		/// A sample xml doc:
		/// <psf:ParameterInit name="ns0000:paperQuality">
		///     <psf:Value xsi:type="xsd:string">STDPXL-Normal-Color</psf:Value>
		/// </psf:ParameterInit>
		/// </remarks>
		public static bool SetParameterInitValue(XElement rootElement, string parameterName, object value)
		{
			if (rootElement == null)
				return false;

			// Check for existing Element
			XElement parameter = GetElement(rootElement, parameterName, "ParameterInit");
			if (parameter == null)
				parameter = GetElement(rootElement, parameterName, "ScoredProperty");

			if (parameter != null)
			{
				XElement valueElement = GetElement(parameter, null, "Value");

				if (valueElement != null)
				{
					// Element exists, modify it
					valueElement.Value = value.ToString();
					return true;
				}
			}

			// No modify, must create element from scratch
			CreateParameterInit(rootElement, parameterName, value);

			return true;
		}

		/// <summary>
		/// Create an element XElement containing psf element
		/// type psf:ParameterInit element with parameterName child element and a value named "Value" with
		/// value value.
		/// </summary>
		/// <param name="rootElement">The XElement element that is the root element.</param>
		/// <param name="parameterName">The parameter name to create as a string.</param>
		/// <param name="value">The value of the parameter name, must implement ToString()</param>
		private static void CreateParameterInit(XElement rootElement, string parameterName, object value)
		{
			XElement tempRoot = null;

			// Parent element
			XElement psfParameterInit = null;
			// Child element
			XElement psfParameterInitValue = null;

			try
			{
				// Some standard XML doc components
				XNamespace psf = "http://schemas.microsoft.com/windows/2003/08/printing/printschemaframework";
				XNamespace xsi = "http://www.w3.org/2001/XMLSchema-instance";
				XNamespace xsd = @"http://www.w3.org/2001/XMLSchema";
				XNamespace ns0000 = "http://www.sollatra.com/Schema";
				XNamespace psk = "http://schemas.microsoft.com/windows/2003/08/printing/printschemakeywords";

				// Build up list of XML namespaces to be included in the tempRoot object.
				// The purpose of the temproot is to be able to instantiate the temporary objects
				// psfParameterInit and psfParameterInitValue. When they are merged into rootElement
				// it will be with references to their original namespaces, defined here.
				tempRoot = new XElement("tempRoot",
					new XAttribute(XNamespace.Xmlns + "psf", psf),
					new XAttribute(XNamespace.Xmlns + "xsi", xsi),
					new XAttribute(XNamespace.Xmlns + "xsd", xsd),
					new XAttribute(XNamespace.Xmlns + "ns0000", ns0000),
					new XAttribute(XNamespace.Xmlns + "psk", psk)
					);


				// Append psf:ParameterInit child element
				psfParameterInit = new XElement(psf + "ParameterInit");
				tempRoot.Add(psfParameterInit);

				// Append value child element
				psfParameterInitValue = new XElement(psf + "Value");
				psfParameterInit.Add(psfParameterInitValue);

				string pname = "ns0000:" + parameterName;
				// Add name XML attribute to parent element psf:ParameterInit
				XAttribute parameterNameAttribute = new XAttribute("name", pname);
				psfParameterInit.Add(parameterNameAttribute);

				// Add xsi:type XML attribute child element
				XAttribute psfParameterInitValueType = new XAttribute(xsi + "type", "xsd:string");
				psfParameterInitValue.Add(psfParameterInitValueType);

				// Set value of psf:Value child element
				psfParameterInitValue.SetValue(value);
			}
			catch (Exception)
			{
				return;
			}
			finally
			{
				rootElement.Add(psfParameterInit);
			}
		}

		/// <summary>
		/// For a given SchemaOption XE
		/// </summary>
		/// <param name="rootElement"></param>
		/// <param name="featureName"></param>
		/// <returns></returns>
		public static string GetOptionName (XElement rootElement, string featureName)
		{
			string result = "";
			XAttribute name = GetOptionNameAttribute(rootElement, featureName);

			if (name != null)
			{
				result = name.Value;
				int colonPosition = result.IndexOf(":");
				if (colonPosition >= 0)
				{
					result = result.Substring(colonPosition + 1);
				}
			}

			return result;
		}

		/// <summary>
		/// A method to read the namespace of the specified feature, i.e. the ns0000: part
		/// of PageMediaSize Option ns0000:ANSI_B_11X17
		/// 
		/// This method should rarely be needed as method SetOptionName uses prefix psk: 
		/// by default.
		/// </summary>
		/// <param name="rootElement"></param>
		/// <param name="featureName"></param>
		/// <returns></returns>
		public static string GetOptionNamespace (XElement rootElement, string featureName)
		{
			string result = "";
			XAttribute name = GetOptionNameAttribute(rootElement, featureName);

			if (name != null)
			{
				string optionValue = name.Value;
				int colonPosition = optionValue.IndexOf(":");
				if (colonPosition >= 0)
				{
					result = optionValue.Substring(0, colonPosition);
				}
			}

			return result;
		}

		/// <summary>
		/// Method to set a SchemaOption option name from the XE rootElement.
		/// </summary>
		/// <param name="rootElement">The XElement root node to replace the underlying SchemaOption XE child element option
		/// name.</param>
		/// <param name="featureName">The name of the SchemaOption node XE to set underlying option name.</param>
		/// <param name="newOptionName">The new option name to set the XElement to.</param>
		/// <returns>True if successful in setting new SchemaOption name.</returns>
		public static bool SetOptionName (XElement rootElement, string featureName, string newOptionName, string prefix = "psk")
		{
			XAttribute name = GetOptionNameAttribute(rootElement, featureName);

			if (name == null)
			{
				return false;
			}
			else
			{
				if (string.IsNullOrEmpty(prefix))
				{
					prefix = "psk";
				}
										
				name.Value = prefix + ":" + newOptionName;
			}

			return true;
		}

		/// <summary>
		/// Gets the XAttribute option name from the SchemaOption element contained in the XE
		/// rootElement.
		/// </summary>
		/// <param name="rootElement"></param>
		/// <param name="featureName"></param>
		/// <returns></returns>
		private static XAttribute GetOptionNameAttribute (XElement rootElement, string featureName)
		{
			if (rootElement == null)
				return null;

			XElement feature = GetElement(rootElement, featureName, "Feature");
			if (feature == null)
				return null;

			XElement option = GetElement(feature, null, "Option");
			if (option == null)
				return null;

			return option.Attribute("name");
		}
	}
}
