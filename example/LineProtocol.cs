/*
 * A caller's NetworkProtocol for a device that speaks newline-ended ASCII lines, such as the
 * stand-in in stubs/DeviceStub.cs: every command is answered by RX, then OK or ERR, and a GET
 * by its value on a line of its own after the OK.
 */
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace Lorbetor.Example
{
    public sealed class LineProtocol : NetworkProtocol
    {
        protected override string Escape(string original) { return original + "\n"; }

        protected override string Unescape(string fromStream) { return fromStream.TrimEnd('\n'); }

        protected override Ack VerifyResponse(string message)
        {
            return message.StartsWith("RX") ? Ack.RX : message.StartsWith("OK") ? Ack.OK : Ack.ERR;
        }

        /// <summary>Reads byte by byte up to and including "\n", so nothing of the next line is taken.</summary>
        protected override async Task<byte[]> ReadSingleMessageAsync(Stream s)
        {
            var message = new MemoryStream();
            var one = new byte[1];
            while (await s.ReadAsync(one, 0, 1) == 1)
            {
                message.WriteByte(one[0]);
                if (one[0] == '\n')
                    break;
            }
            return message.ToArray();
        }

        protected override bool AckRxRequired { get { return true; } }

        protected override bool AckIsSeperateMessage(string command) { return command.StartsWith("GET"); }

        public override string[] Commands { get { return new[] { "SET", "GET" }; } }

        protected override Encoding Encoding { get { return Encoding.ASCII; } }

        public Task<string> SetAsync(string key, string value) { return SendCommandAsync("SET " + key + " " + value); }

        public Task<string> GetAsync(string key) { return SendCommandAsync("GET " + key); }

        /// <summary>Reads a message that answers no command, such as the device's greeting.</summary>
        public Task<string> ReadMessageAsync() { return ReadAsync(); }
    }
}
