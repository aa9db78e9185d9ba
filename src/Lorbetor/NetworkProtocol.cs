/*
 * Sends text commands over a stream taken from a connected TCP client and checks each reply
 * against the acknowledgement kinds a subclass recognises. Subclasses supply message framing,
 * escaping, encoding and reply classification. The send method chains these steps: escape, encode
 * and write, then read and verify one to three framed messages. Open must be called before any
 * send or read.
 */
using System;
using System.Diagnostics.Contracts;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace Lorbetor
{
    public abstract class NetworkProtocol
    {
        /// <summary>
        /// Set only by Open, and every read and write goes through it, so calls made before Open
        /// fail.
        /// </summary>
        private Stream _stream;

        #region methods to override...
        
        protected virtual string Escape(string original) { return original; }

        protected virtual string Unescape(string fromStream) { return fromStream; }

        /// <summary>
        /// Receives decoded text that has not been unescaped, because SendCommandAsync passes the
        /// raw reply rather than the Unescape result.
        /// </summary>
        protected abstract Ack VerifyResponse(string message);

        /// <summary>
        /// Defines the framing: each call must consume exactly one message, because
        /// SendCommandAsync counts replies by the number of calls.
        /// </summary>
        protected abstract Task<byte[]> ReadSingleMessageAsync(Stream s);

        protected abstract bool AckRxRequired { get; }

        protected abstract bool AckIsSeperateMessage(string command);

        public abstract string[] Commands { get; }

        protected abstract Encoding Encoding { get; }

        #endregion

        // NOTE: sender must guess that this command should have two responses.
        protected async Task<string> SendCommandAsync(string command)
        {
            var bytes = Encoding.GetBytes(Escape(command));
            await _stream.WriteAsync(bytes, 0, bytes.Length);
            // With this step on, one command takes up to three reads: an RX reply, an OK reply,
            // then a separate payload. Without it, a command takes at most two reads.
            if (AckRxRequired)
            {
                var reply = Encoding.GetString(await ReadSingleMessageAsync(_stream));
                Ack result = VerifyResponse(reply);
                // An OK arriving at this point also fails, through the second check, because RX
                // must come first.
                if (result == Ack.ERR)
                    throw new ProtocolException("Protocol error: " + Unescape(reply));
                if (result != Ack.RX)
                    throw new ProtocolException("RX ack required prior to response: " + Unescape(reply));
            }
            {
                var response = Encoding.GetString(await ReadSingleMessageAsync(_stream));
                Ack result = VerifyResponse(response);
                // Both RX and ERR are rejected here, so only a verified OK reaches the payload
                // handling below.
                if (result != Ack.OK)
                    throw new ProtocolException("Protocol error: " + Unescape(response));

                //NOTE responses come in two forms, (1) seperate ACK or, (2) command specific ACK inside the response itself
                if (AckIsSeperateMessage(command))
                {
                    return Unescape(Encoding.GetString(await ReadSingleMessageAsync(_stream)));
                }
                else 
                {
                    return Unescape(response);
                }
            }           
        }

        /// <summary>
        /// Reads one message with no acknowledgement check, for traffic that does not answer a
        /// command.
        /// </summary>
        protected async Task<string> ReadAsync()
        {
            var bytes = await ReadSingleMessageAsync(_stream);
            var fromStream = Encoding.GetString(bytes);
            return Unescape(fromStream);
        }

        public enum Ack
        {
            OK,
            RX,
            ERR,
        }

        /// <summary>
        /// Keeps only the client's stream, not the client itself.
        /// </summary>
        public void Open(TcpClient client)
        {
            Contract.Requires<ArgumentNullException>(client != null);
            _stream = client.GetStream();
        }
    }

    [Serializable]
    public class ProtocolException : Exception
    {
        public ProtocolException() { }
        public ProtocolException(string message) : base(message) { }
        public ProtocolException(string message, Exception inner) : base(message, inner) { }
        protected ProtocolException(
          System.Runtime.Serialization.SerializationInfo info,
          System.Runtime.Serialization.StreamingContext context)
            : base(info, context) { }
    }

    /// <summary>
    /// A non-generic base, so events with any handler type can be held and named together.
    /// </summary>
    public abstract class RuntimeEvent
    {
        public string Name { get; protected set; }
    }

    /// <summary>
    /// Add and Remove only forward to the stored accessor delegates, so handlers are type-checked
    /// against TDelegate at compile time.
    /// </summary>
    public sealed class RuntimeEvent<TDelegate> : RuntimeEvent where TDelegate : Delegate
    {
        public void Add(TDelegate handler)
        {
            Contract.Requires<ArgumentNullException>(handler != null);
            _add(handler);
        }

        public void Remove(TDelegate handler)
        {
            Contract.Requires<ArgumentNullException>(handler != null);
            _remove(handler);
        }

        public RuntimeEvent(Action<TDelegate> add, Action<TDelegate> remove, string name = "") 
        {
            _remove = remove;
            _add = add;
            Name = name;
        }

        private readonly Action<TDelegate> _add;
        private readonly Action<TDelegate> _remove;
    }
}
