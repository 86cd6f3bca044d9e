/*
 * Turns the streams of the Printer Extension API into .NET streams. A print ticket or capabilities
 * document is an XML DOM reached through IDispatch: its "xml" text is read, and a write stream
 * loads what was written back into it when the stream is closed. A property bag hands out COM
 * IStreams, which are copied the same way.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using ComIStream = System.Runtime.InteropServices.ComTypes.IStream;

namespace ObvoVio.PrinterExtension.Lib.Adapters
{
    internal static class ComStreams
    {
        /// <summary>
        /// A memory stream that hands its contents to an action once, when it is closed.
        /// </summary>
        private class ClosingMemoryStream : MemoryStream
        {
            private Action<byte[]> _onClose;

            public ClosingMemoryStream(Action<byte[]> onClose)
            {
                _onClose = onClose;
            }

            protected override void Dispose(bool disposing)
            {
                if (disposing && _onClose != null)
                {
                    Action<byte[]> onClose = _onClose;
                    _onClose = null;
                    onClose(ToArray());
                }
                base.Dispose(disposing);
            }
        }

        public static Stream ReadXml(object xmlDocument)
        {
            string xml = (string)xmlDocument.GetType().InvokeMember("xml", BindingFlags.GetProperty, null, xmlDocument, null);
            return new MemoryStream(System.Text.Encoding.UTF8.GetBytes(xml));
        }

        public static Stream WriteXml(object xmlDocument)
        {
            return new ClosingMemoryStream(bytes =>
            {
                string xml;
                using (var reader = new StreamReader(new MemoryStream(bytes), true))
                    xml = reader.ReadToEnd();
                xmlDocument.GetType().InvokeMember("loadXML", BindingFlags.InvokeMethod, null, xmlDocument, new object[] { xml });
            });
        }

        public static Stream Read(object comStream)
        {
            var stream = (ComIStream)comStream;
            var result = new MemoryStream();
            var buffer = new byte[4096];
            IntPtr bytesRead = Marshal.AllocCoTaskMem(sizeof(int));
            try
            {
                while (true)
                {
                    stream.Read(buffer, buffer.Length, bytesRead);
                    int count = Marshal.ReadInt32(bytesRead);
                    if (count <= 0)
                        break;
                    result.Write(buffer, 0, count);
                }
            }
            finally
            {
                Marshal.FreeCoTaskMem(bytesRead);
            }
            result.Position = 0;
            return result;
        }

        public static Stream Write(object comStream)
        {
            var stream = (ComIStream)comStream;
            return new ClosingMemoryStream(bytes =>
            {
                stream.SetSize(0);
                stream.Write(bytes, bytes.Length, IntPtr.Zero);
                stream.Commit(0);
            });
        }
    }
}
