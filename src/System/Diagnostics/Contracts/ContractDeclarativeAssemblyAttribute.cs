/*
 * Declares an empty marker attribute that can be applied only to assemblies.
 */
using System;

namespace System.Diagnostics.Contracts
{
  [AttributeUsage(AttributeTargets.Assembly)]
  internal sealed class ContractDeclarativeAssemblyAttribute : Attribute
  {
    public ContractDeclarativeAssemblyAttribute()
      : base()
    {
    }
  }
}
