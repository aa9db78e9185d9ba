using System;
using System.IO;
using System.Diagnostics.Contracts;
using System.Text;
using System.Threading.Tasks;

namespace Lorbetor
{
  public abstract class NetworkProtocol
  {
    private Stream _stream;
    public enum Ack { OK, RX, ERR };

    /// <summary>Returns whether or not an </summary>
    protected abstract Ack VerifyResponse(string message);

    protected virtual string Escape(string original)
    {
      return original;
    }

    protected virtual string Unescape(string fromStream)
    {
      return fromStream;
    }

    /// <summary>Reads a single message from the stream. </summary>
    protected abstract Task<byte[]> ReadSingleMessageAsync(Stream s);

    /// <summary>Returns true if RX acknowledgement is required by the device.</summary>
    protected abstract bool AckRxRequired { get; }

    protected abstract bool AckIsSeperateMessage(string command);

    public abstract string[] Commands { get; }

    protected abstract Encoding Encoding { get; }

    protected async Task<string> SendCommandAsync(string command)
    {
      // Send the command
      var bytes = Encoding.GetBytes(Escape(command));
      await _stream.WriteAsync(bytes, 0, bytes.Length);

      if (AckRxRequired)
      {
        // Accept only RX
        var firstAckBytes = await ReadSingleMessageAsync(_stream);
        var firstAck = Encoding.GetString(firstAckBytes);
        var firstVerification = VerifyResponse(firstAck);
        if (firstVerification == Ack.ERR) throw new ProtocolException("Protocol error: " + Unescape(firstAck));
        if (firstVerification != Ack.RX) throw new ProtocolException("RX ack required prior to response: " + Unescape(firstAck));
      }

      // Read and return the result
      var ackBytes = await ReadSingleMessageAsync(_stream);
      var ack = Encoding.GetString(ackBytes);

      var verification = VerifyResponse(ack);
      if (verification != Ack.OK) throw new ProtocolException("Protocol error: " + Unescape(ack));

      // Finally, did we get an actual result?
      if (AckIsSeperateMessage(command))
      {
        var resultBytes = await ReadSingleMessageAsync(_stream);
        return Unescape(Encoding.GetString(resultBytes));
      }
      else
      {
        // The last result was actually the result, not the ack!
        return Unescape(ack);
      }
    }

    protected async Task<string> ReadAsync()
    {
      var rx = await ReadSingleMessageAsync(_stream);
      return Unescape(Encoding.GetString(rx));
    }
  }
}
