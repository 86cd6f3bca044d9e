using System.IO;

namespace ObvoVio.PrintTicket
{
	/// <summary>
	/// A MemoryStream subclass that does not lose its contents when closed.
	/// </summary>
	/// <inheritdoc cref="MemoryStream"/>
	internal class PerpetualMemoryStream : MemoryStream
	{
		public PerpetualMemoryStream(int size) : base(size)
		{
		}
		/// <summary>
		/// Overriden method to keep the contents of the memory stream available. The normal MemoryStream
		/// class discards all stream contents during closing. This method sets the length to the
		/// last explicit position pointer so that stream position information is not lost in
		/// other ways.
		/// </summary>
		public override void Close()
		{
			SetLength(Position);
		}
	}
}
