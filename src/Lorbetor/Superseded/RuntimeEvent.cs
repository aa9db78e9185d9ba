using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;

namespace Lorbetor
{
  /// <summary>Represents a runtime event that does not require to know the specific
  ///   methods or delegates defined in a class (optimization risky).
  /// </summary>
  public abstract class RuntimeEvent
  {
    /// <summary>Gets the name of the runtime event.</summary>
    public string Name { get; protected set; }
  }

  /// <summary>Represents a runtime event, allowing you to bind a method to an 
  ///   event without explicitly referencing the event (reflection safe).   
  /// </summary>
  /// <remarks>Based on http://stackoverflow.com/a/14858072</remarks>
  public sealed class RuntimeEvent<[ExtraConstraints.DelegateConstraint]TDelegate> : RuntimeEvent
  {
    private Action<TDelegate> _add;
    private Action<TDelegate> _remove;

    public RuntimeEvent(Action<TDelegate> add, Action<TDelegate> remove, string name = "")
    {
      _remove = remove;
      _add = add;
      Name = name;
    }
  }
}
