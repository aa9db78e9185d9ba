namespace System.Diagnostics.Contracts
{
  internal sealed class Contract
  {
    public static void Requires(bool condition, string userSuppliedString, string sourceText) { }
  }
}
