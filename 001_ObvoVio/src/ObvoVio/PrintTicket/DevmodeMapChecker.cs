using System.Reflection;
using System.Xml.Linq;

/// \brief Provides for checking maximum lengths for strings for avoiding 
/// memory buffer overflow exceptions when calling Print versions of the Win32 API.
namespace ObvoVio.PrintTicket
{
	/// <summary>
	/// Class provide utility for determining allowable buffer sizes for string parameters of the
	/// DEVMODE and DOCINFO structures.
	/// </summary>
	internal static class DevModeMapChecker
	{
		/// <summary>
		/// Gets the a reference to the XElement with contents of the xml file.
		/// </summary>
		/// <value>A reference to the XElement</value>
		private static XElement _RootElement;
		private static XElement RootElement
		{
			get
			{
				if (_RootElement == null)
				{

					try
					{
						string ResourceName = "ObvoVio.PrinterExtension.Resources.ObvoVio-devmode_map.xml";
						System.IO.Stream stream =
							System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(ResourceName);
						_RootElement = XElement.Load(stream);
						stream.Close();
					}
					catch (System.Exception)
					{
						//Would be Ideal to throw however cannot read as an invalid device may have taken down file when installing
					}
				}
				return _RootElement;
			}
		}

		/// <summary>
		/// Returns the allowable length for a given parameter name. This is basically for figuring
		/// buffer sizes for things like win32 DEVMODE parameters. (Like -- hmm, the name of the
		/// printer driver is too long and will blow up your code if you try to send it a api call.)
		/// </summary>
		/// <param name="parameterName"></param>
		/// <returns></returns>
		public static int GetAllowableStringLength(string parameterName)
		{
			int StringLength = -1;

			if (RootElement != null)
			{
				XElement matchingRow = null;

				foreach (XElement el in RootElement.Elements())
				{
					XAttribute att = el.Attribute("Name");

					if (att != null)
						if (att.Value.EndsWith(parameterName))
						{
							matchingRow = el;
							break;
						}
				}

				if (matchingRow != null)
				{
					string temp = "";
					foreach (XElement el in matchingRow.Elements())
					{
						XAttribute att = el.Attribute("Length");

						if (att != null)
						{
							temp = att.Value;
							break;
						}
					}

					try
					{
						StringLength = System.Convert.ToInt32(temp);
					}
					catch { StringLength = -1; }
				}

			}

			return StringLength;
		}
	}
}
