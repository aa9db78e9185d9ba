/*
 * A plain stand-in for the device behind NetworkProtocol, which can't be had here; not a product.
 * It listens on 127.0.0.1 and speaks newline-ended ASCII lines: READY on connect; SET key value ->
 * RX, OK; GET key -> RX, OK, then the value (RX, ERR no such key for a key never set); any other
 * line -> ERR unknown command.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace Lorbetor.Stubs
{
    public sealed class DeviceStub : IDisposable
    {
        private readonly TcpListener _listener;
        private readonly ConcurrentDictionary<string, string> _values = new ConcurrentDictionary<string, string>();

        public DeviceStub(int port = 0)
        {
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
            _ = AcceptAsync();
        }

        public int Port { get; }

        public void Dispose() { _listener.Stop(); }

        // Ends when Dispose stops the listener and the pending accept throws.
        private async Task AcceptAsync()
        {
            for (; ; )
                _ = ServeAsync(await _listener.AcceptTcpClientAsync());
        }

        private async Task ServeAsync(TcpClient client)
        {
            using (client)
            using (var reader = new StreamReader(client.GetStream(), Encoding.ASCII))
            using (var writer = new StreamWriter(client.GetStream(), Encoding.ASCII) { NewLine = "\n", AutoFlush = true })
            {
                await writer.WriteLineAsync("READY");
                string line;
                while ((line = await reader.ReadLineAsync()) != null)
                    foreach (var reply in Answer(line.Split(' ', 3)))
                        await writer.WriteLineAsync(reply);
            }
        }

        private string[] Answer(string[] words)
        {
            if (words.Length == 3 && words[0] == "SET")
            {
                _values[words[1]] = words[2];
                return new[] { "RX", "OK" };
            }
            string value;
            if (words.Length == 2 && words[0] == "GET")
                return _values.TryGetValue(words[1], out value) ? new[] { "RX", "OK", value } : new[] { "RX", "ERR no such key" };
            return new[] { "ERR unknown command" };
        }
    }
}
