/*
 * Runs LineProtocol against a DeviceStub over a real loopback TCP connection. xUnit creates a new
 * instance for each fact, so each fact gets its own device, client and protocol, and Dispose
 * closes the client before the device. A fact that talks to the device must call OpenAsync first,
 * because it connects, opens the protocol and consumes the READY greeting.
 */
using System;
using System.Net.Sockets;
using System.Threading.Tasks;
using Lorbetor.Example;
using Lorbetor.Stubs;
using Xunit;

namespace Lorbetor.Tests
{
    public sealed class NetworkProtocolTests : IDisposable
    {
        private readonly DeviceStub _device = new DeviceStub();
        private readonly TcpClient _client = new TcpClient();
        private readonly LineProtocol _protocol = new LineProtocol();

        private async Task OpenAsync()
        {
            await _client.ConnectAsync("127.0.0.1", _device.Port);
            _protocol.Open(_client);
            Assert.Equal("READY", await _protocol.ReadMessageAsync());
        }

        public void Dispose()
        {
            _client.Dispose();
            _device.Dispose();
        }

        [Fact]
        public async Task SetThenGetBringsTheValuesBack()
        {
            await OpenAsync();

            Assert.Equal("OK", await _protocol.SetAsync("alpha", "1"));
            // The value keeps its space because the device splits each line into at most three
            // parts.
            Assert.Equal("OK", await _protocol.SetAsync("beta", "two words"));
            Assert.Equal("1", await _protocol.GetAsync("alpha"));
            Assert.Equal("two words", await _protocol.GetAsync("beta"));
        }

        [Fact]
        public async Task ErrAfterRxAndErrInPlaceOfRxThrowProtocolException()
        {
            await OpenAsync();

            var missing = await Assert.ThrowsAsync<ProtocolException>(() => _protocol.GetAsync("missing"));
            // "GET two words" splits into three parts, so the device treats it as an unknown
            // command and sends ERR with no RX first.
            var unknown = await Assert.ThrowsAsync<ProtocolException>(() => _protocol.GetAsync("two words"));

            Assert.Equal("Protocol error: ERR no such key", missing.Message);
            Assert.Equal("Protocol error: ERR unknown command", unknown.Message);
        }

        [Fact]
        public async Task SendBeforeOpenFailsAndOpenRefusesNull()
        {
            // Sending before Open fails with NullReferenceException, which is what this fact
            // asserts.
            await Assert.ThrowsAsync<NullReferenceException>(() => _protocol.SetAsync("alpha", "1"));
            Assert.Throws<ArgumentNullException>(() => _protocol.Open(null));
        }
    }
}
