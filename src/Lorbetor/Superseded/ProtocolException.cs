/*
 * Defines the exception raised for protocol errors, with the usual constructors, including one for
 * serialization.
 */
using System;
using System.Runtime.Serialization;

namespace Lorbetor
{
  [Serializable]
  public class ProtocolException : Exception
  {
    public ProtocolException()
    {
    }

    public ProtocolException(string message) : base(message)
    {
    }

    public ProtocolException(string message, Exception inner) : base(message, inner)
    {
    }

    /// <summary>
    /// The formatter calls this when deserializing; it works together with [Serializable].
    /// </summary>
    protected ProtocolException(
      SerializationInfo info,
      StreamingContext context)
      : base(info, context)
    {
    }
  }
}
