using System.IO;
using ObvoVio.PrinterExtension.Lib.Types;

namespace ObvoVio.PrintTicket
{
	/// <summary>
	/// An adapter class that allows us to use an IPrintSchemaTicket as a stream provider.
	/// </summary>
	internal class PrintTicketStreamProviderFromIPrintSchemaTicket : IPrintTicketStreamProvider
	{
		/// <summary> The modEnv ticket </summary>
		private readonly IPrintSchemaTicket _IPrintSchemaTicket;

		Stream IPrintTicketStreamProvider.GetReadStream()
		{
			return _IPrintSchemaTicket.GetReadStream();
		}

		Stream IPrintTicketStreamProvider.GetWriteStream()
		{
			return _IPrintSchemaTicket.GetWriteStream();
		}

		void IPrintTicketStreamProvider.NotifyXmlChanged()
		{
			_IPrintSchemaTicket.NotifyXmlChanged();
		}

		/// <summary> Constructor</summary>
		/// <param name="iPrintSchemaTicket">The modEnv ticket</param>
		public PrintTicketStreamProviderFromIPrintSchemaTicket (IPrintSchemaTicket iPrintSchemaTicket)
		{
			_IPrintSchemaTicket = iPrintSchemaTicket;
		}
	}
}
