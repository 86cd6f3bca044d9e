using System.Text;

namespace ObvoVio.PrintTicket
{
	/// <summary>
	/// Provides an xml string containing a default Print Ticket for use with
	/// devices that do not have one.
	/// </summary>
	class DefaultPrintTicket
	{
		/// <summary>
		/// Generates a default Print Ticket as a <c>string</c>.
		/// </summary>
		/// <returns>This <c>string</c> is an XML document containing the default Print Ticket.</returns>
		public static string Ticket()
		{
			// note -- it is essential that all attribute name be in double-quotes ("").
			// -- The print ticket also seems to be rather forgiving of multiple options being
			// selected in the same feature (rendering random consequences) and the print ticket
			// readers/writers seem to happily ignore all options but the first.
			// Why this is important is this is the primary hard-coded pt that is sent for devices
			// that have no print ticket. Just be very careful in the changes that you make here.
			StringBuilder ticket = new StringBuilder();
			ticket.Append("<psf:PrintTicket xmlns:psf=\"http://schemas.microsoft.com/windows/2003/08/printing/printschemaframework\" \n");
			ticket.Append(" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" \n");
			ticket.Append(" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" version=\"1\" \n");
			ticket.Append(" xmlns:ns0000=\"http://www.sollatra.com/Schema\" \n");
			ticket.Append(" xmlns:psk=\"http://schemas.microsoft.com/windows/2003/08/printing/printschemakeywords\" >\n");
			ticket.Append("<Comment>This file contains temporary storage of print settings for development tests, and can be safely deleted.\n</Comment>\n");
			ticket.Append("<psf:ParameterInit name=\"psk:JobCopiesAllDocuments\">\n");
			ticket.Append("   <psf:Value xsi:type=\"xsd:integer\">1</psf:Value>\n");
			ticket.Append("</psf:ParameterInit>\n");
			ticket.Append("<psf:Feature name=\"psk:PageOutputColor\">\n");
			ticket.Append("   <psf:Option name=\"psk:Color\"/>\n");
			ticket.Append("</psf:Feature>\n");
			ticket.Append("<psf:Feature name=\"psk:DocumentCollate\">\n");
			ticket.Append("   <psf:Option name=\"psk:Collated\"/>\n");
			ticket.Append("</psf:Feature>\n");
			ticket.Append("<psf:Feature name=\"psk:PageOrientation\">\n");
			ticket.Append("   <psf:Option name=\"psk:Portrait\"/>\n");
			ticket.Append("</psf:Feature>\n");
			ticket.Append("<psf:Feature name=\"psk:PageMediaSize\">\n");
			ticket.Append("   <psf:Option name=\"ns0000:ANSI_B_11x17\"/>\n");
			ticket.Append("</psf:Feature>\n");
			ticket.Append("<psf:ParameterInit name=\"psk:MediaSizeWidth\">\n");
			ticket.Append("   <psf:Value xsi:type=\"xsd:integer\">279400</psf:Value>\n");
			ticket.Append("</psf:ParameterInit>\n");
			ticket.Append("<psf:ParameterInit name=\"psk:MediaSizeHeight\">\n");
			ticket.Append("   <psf:Value xsi:type=\"xsd:integer\">431800</psf:Value>\n");
			ticket.Append("</psf:ParameterInit>\n");
			ticket.Append("</psf:PrintTicket>\n  ");

			return ticket.ToString();
		}
	}
}
