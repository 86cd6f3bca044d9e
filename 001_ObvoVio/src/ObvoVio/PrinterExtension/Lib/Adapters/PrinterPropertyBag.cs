/*
 * Wraps a COM printer property bag (queue, driver or user properties) behind the app's interface.
 * Booleans travel as COM BOOLs, and byte arrays are copied out of the COM-allocated buffer, which
 * is then freed.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using ObvoVio.PrinterExtension.Lib.Types;
using ComPropertyBag = PrinterExtensionLib.IPrinterPropertyBag;

namespace ObvoVio.PrinterExtension.Lib.Adapters
{
    /// <summary>
    /// The bag type is only a tag set by the creator, for example QueueProperties from
    /// PrinterQueue.GetProperties; no call here changes behaviour on it.
    /// </summary>
    internal class PrinterPropertyBag : IPrinterPropertyBag
    {
        private readonly ComPropertyBag _bag;

        public PrintPropertyBagType BagType { get; private set; }

        public PrinterPropertyBag(ComPropertyBag bag, PrintPropertyBagType bagType)
        {
            _bag = bag;
            BagType = bagType;
        }

        /// <summary>
        /// Any nonzero COM BOOL reads as true, and writes always send 1 or 0.
        /// </summary>
        public bool GetBool(string propertyName)
        {
            return _bag.GetBool(propertyName) != 0;
        }

        public void SetBool(string propertyName, bool value)
        {
            _bag.SetBool(propertyName, value ? 1 : 0);
        }

        public int GetInt(string propertyName)
        {
            return _bag.GetInt32(propertyName);
        }

        public void SetInt(string propertyName, int value)
        {
            _bag.SetInt32(propertyName, value);
        }

        public string GetString(string propertyName)
        {
            return _bag.GetString(propertyName);
        }

        public void SetString(string propertyName, string value)
        {
            _bag.SetString(propertyName, value);
        }

        /// <summary>
        /// COM allocates the buffer and hands back its length. The bytes are copied only when the
        /// count is positive, so a count of 0 gives an empty array, and a count of 3 gives a 3-byte
        /// copy.
        /// </summary>
        public byte[] GetBytes(string propertyName)
        {
            _bag.GetBytes(propertyName, out uint count, out IntPtr buffer);
            try
            {
                byte[] value = new byte[count];
                if (count > 0)
                    Marshal.Copy(buffer, value, 0, (int)count);
                return value;
            }
            finally
            {
                // The finally block frees the COM buffer even when the copy throws, so the buffer
                // is never left allocated.
                Marshal.FreeCoTaskMem(buffer);
            }
        }

        public void SetBytes(string propertyName, byte[] value)
        {
            // The array's own length is sent as the count, so the whole array is always written.
            _bag.SetBytes(propertyName, (uint)value.Length, value);
        }

        public Stream GetReadStream(string propertyName)
        {
            // The COM stream is copied completely into memory before this returns, so the caller
            // reads a snapshot.
            return ComStreams.Read(_bag.GetReadStream(propertyName));
        }

        public Stream GetWriteStream(string propertyName)
        {
            // The returned stream empties the property, writes all the bytes and commits, but only
            // when it is disposed.
            return ComStreams.Write(_bag.GetWriteStream(propertyName));
        }

        /// <summary>
        /// Each access builds a new PrinterProperty. The name is not checked until one of its
        /// values is read or written.
        /// </summary>
        public PrinterProperty this[string name]
        {
            get { return new PrinterProperty(this, name); }
        }
    }
}
