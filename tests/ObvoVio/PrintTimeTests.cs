/*
 * Drives ClientPipe from the server end of a real named pipe and round-trips settings through
 * SettingsMapCompressor. The helpers create a uniquely named server, connect a client to it, and
 * exchange UTF-8 text, with every wait capped so a silent pipe fails the test instead of hanging.
 * The protocol traced here is group start, data messages and group end, each acknowledged by the
 * client, then ReadMessages returning the collected data and an answer written back.
 */
using System;
using System.Collections.Generic;
using System.IO.Pipes;
using System.Text;
using ObvoVio.DataMaps;
using ObvoVio.Pipe;
using Xunit;

namespace Tests.ObvoVio
{
    /// <summary>
    /// The print-time start: the print system, played here by the server end of a named pipe,
    /// sends the settings as a message group; the window reads them and answers on OK.
    /// </summary>
    public class PrintTimeTests
    {

        /// <summary>
        /// Takes whatever one read returns, up to 4096 bytes, as a single reply; Wait fails the
        /// assert after 5 seconds if nothing arrives.
        /// </summary>
        private static string Receive(NamedPipeServerStream server)
        {
            var buffer = new byte[4096];
            var read = server.ReadAsync(buffer, 0, buffer.Length);
            Assert.True(read.Wait(5000));
            return Encoding.UTF8.GetString(buffer, 0, read.Result);
        }

        private static void Send(NamedPipeServerStream server, string message)
        {
            // Flush after Write pushes the message out at once, so the client sees it before the
            // test waits for its acknowledgement.
            var bytes = Encoding.UTF8.GetBytes(message);
            server.Write(bytes, 0, bytes.Length);
            server.Flush();
        }

        private static NamedPipeServerStream NewServer(out string name)
        {
            // A GUID in "N" format gives each test its own pipe name, so tests never connect to
            // another test's server.
            name = "ObvoVio-test-" + Guid.NewGuid().ToString("N");
            return new NamedPipeServerStream(name, PipeDirection.InOut, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
        }

        private static ClientPipe Connect(NamedPipeServerStream server, string name)
        {
            // The wait is started before the client connects; the client's Connect and the
            // server's accept then both have to finish within 5 seconds.
            var waiting = server.WaitForConnectionAsync();
            var client = new ClientPipe(name);
            Assert.True(client.Connect(5000));
            Assert.True(waiting.Wait(5000));
            return client;
        }

        [Fact]
        public void SettingsArriveAsMessageGroupAndTheAnswerGoesBack()
        {
            var settings = new SettingsMap();
            settings.Add(3, "Landscape");
            settings.Add(5, "a|b");
            string sent = "";
            // SaveToString fills the string through its ref parameter and reports success as its
            // return value.
            Assert.True(SettingsMapCompressor.SaveToString(settings, ref sent));

            using (var server = NewServer(out string name))
            {
                ClientPipe client = Connect(server, name);
                // The acks come back before ReadMessages is called, so the client answers each
                // message of the group on its own once connected.
                Send(server, "<MessageGroupStart>1");
                Assert.Equal("<Ack><MessageGroupStart>", Receive(server));
                Send(server, sent);
                Assert.Equal("<Ack>0", Receive(server));
                Send(server, "<MessageGroupEnd>");
                Assert.Equal("<Ack><MessageGroupEnd>", Receive(server));

                var messages = new List<string>();
                // ReadMessages then hands over the data messages collected between start and end,
                // without the control messages.
                Assert.True(client.ReadMessages(ref messages, 5000));
                Assert.Equal(new[] { sent }, messages);

                var received = new SettingsMap();
                Assert.True(SettingsMapCompressor.RetrieveFromString(messages[0], received));
                // A value holding the "|" delimiter survives compression and retrieval unchanged.
                Assert.Contains(new KeyValuePair<int, string>(3, "Landscape"), received);
                Assert.Contains(new KeyValuePair<int, string>(5, "a|b"), received);

                // The write is not awaited; Receive on the server end waits up to 5 seconds for
                // it.
                client.WriteStringAsync("<OK>");
                Assert.Equal("<OK>", Receive(server));
                client.Close();
            }
        }

        [Fact]
        public void ReadMessagesFailsWhenNoGroupEnds()
        {
            using (var server = NewServer(out string name))
            {
                ClientPipe client = Connect(server, name);
                Send(server, "<MessageGroupStart>1");
                Assert.Equal("<Ack><MessageGroupStart>", Receive(server));
                var messages = new List<string>();
                // With no group end, ReadMessages gives up after 300 ms, returns false and leaves
                // the list empty, even though the start was acknowledged.
                Assert.False(client.ReadMessages(ref messages, 300));
                Assert.Empty(messages);
                client.Close();
            }
        }

        [Fact]
        public void CompressionMapsKnownValuesBothWaysAndLeavesOthers()
        {
            // A known value gets a different, compressed form and maps back to the original;
            // values it does not know pass through unchanged in both directions.
            string compressed = SettingsMapCompressor.CompressedString("Landscape");
            Assert.NotEqual("Landscape", compressed);
            Assert.Equal("Landscape", SettingsMapCompressor.PlainString(compressed));
            Assert.Equal("Letter 11x17", SettingsMapCompressor.CompressedString("Letter 11x17"));
            Assert.Equal("zzz-unknown", SettingsMapCompressor.PlainString("zzz-unknown"));
        }

        [Fact]
        public void ARetrievedStringKeepsDelimitersInsideValues()
        {
            var settings = new SettingsMap();
            // A doubled delimiter inside a value must also come back intact.
            settings.Add(7, "x|y||z");
            string text = "";
            SettingsMapCompressor.SaveToString(settings, ref text);

            var back = new SettingsMap();
            Assert.True(SettingsMapCompressor.RetrieveFromString(text, back));
            Assert.Contains(new KeyValuePair<int, string>(7, "x|y||z"), back);
        }
    }
}
