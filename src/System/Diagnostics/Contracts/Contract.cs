/*
 * The three-argument Requires ignores its arguments. The generic Requires throws a new TException
 * when the condition is false.
 */
namespace System.Diagnostics.Contracts
{
  internal sealed class Contract
  {
    public static void Requires(bool condition, string userSuppliedString, string sourceText) { }

    public static void Requires<TException>(bool condition) where TException : Exception, new()
    {
      if (!condition)
        throw new TException();
    }
  }
}
