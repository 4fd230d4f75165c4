/*
 * xUnit tests that start the in-memory test server from IpsServer, send calls through IPS and
 * check the returned texts and the change feed. The change feed should return only changes newer
 * than the last one seen.
 */
using System;
using System.Net;
using IPS_JSONRPC_C;
using Xunit;

namespace Tests
{
    //Eine Klasse: der Port 3777 ist fest, es läuft nie mehr als ein Stand-in
    public class IPSTests
    {
        /// <summary>
        /// xUnit creates a new class instance for each test, so every test starts with a fresh IPS
        /// and its own timestamp.
        /// </summary>
        private IPS ips = new IPS();

        private string Send(string method, string parameters, string password = "secret")
        {
            return ips.IPS_Request("127.0.0.1", "user", password, method, parameters);
        }

        [Fact]
        public void RequestReturnsResultOrError()
        {
            using (HttpListener server = IpsServer.Program.Start("user", "secret"))
            {
                // The JSON result true comes back as the text "True".
                Assert.Equal("True", Send("SetValue", "12345, 21.5"));
                Assert.Equal("True", Send("SetValue", "23456, \"an\""));
                Assert.Equal("21.5", Send("GetValue", "12345"));
                Assert.Equal("an", Send("GetValue", "23456"));
                // With a wrong password the server answers 401, which IPS reports as error text
                // rather than an exception.
                Assert.StartsWith("Fehler:", Send("GetValue", "12345", "wrong"));
                // An unknown method yields null instead of an error text.
                Assert.Null(Send("IPS_Unknown", ""));
                Assert.StartsWith("Fehler:", ips.IPS_Request("", "user", "secret", "GetValue", "12345"));
            }
        }

        [Fact]
        public void MessageSinkReturnsOnlyNewChanges()
        {
            using (HttpListener server = IpsServer.Program.Start("user", "secret"))
            {
                Send("SetValue", "12345, 21.5");
                Send("SetValue", "12345, 22");
                IPS_Result[] changes = ips.IPS_MessageSink("127.0.0.1", "user", "secret");
                Assert.True(ips.MsValidData);
                // The first poll returns both SetValue changes, stamped 1 and 2 in order.
                Assert.Equal(new[] { 1, 2 }, Array.ConvertAll(changes, change => change.TimeStamp));
                // The data holds the new value 22, the changed flag true and the old value, which
                // the JSON parsing returns as decimal 21.5.
                Assert.Equal(new object[] { 22, true, 21.5m }, changes[1].Data);
                // The latest stamp is kept, so the next poll asks only for changes after 2.
                Assert.Equal(2, ips.TimeStamp);

                // With nothing newer, the poll returns null and MsValidData turns false.
                Assert.Null(ips.IPS_MessageSink("127.0.0.1", "user", "secret"));
                Assert.False(ips.MsValidData);

                Send("SetValue", "23456, 1");
                // Only the third change, for variable 23456, is returned.
                Assert.Equal(23456, Assert.Single(ips.IPS_MessageSink("127.0.0.1", "user", "secret")).SenderID);
            }
        }

        [Fact]
        public void MessageSinkWithoutServerReturnsNull()
        {
            // With no server running, both a refused connection and an empty address give null
            // rather than throwing.
            Assert.Null(ips.IPS_MessageSink("127.0.0.1", "user", "secret"));
            Assert.Null(ips.IPS_MessageSink("", "user", "secret"));
            Assert.False(ips.MsValidData);
        }
    }
}
