/*
 * Orders values by a first comparer and uses the second only to break ties, so later comparers
 * matter only when every earlier one returns 0. The params constructor needs at least three
 * comparers and nests them into pairs, from the right.
 */
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System;

namespace Lorbetor
{
  /// <summary>Represents a compound comparer, where all Comparers must agree.</summary>
  [ComVisible(false)]
  public sealed class CompoundComparer<T> : Comparer<T>
  {
    [SuppressMessage("Microsoft.Security", "CA2104:DoNotDeclareReadOnlyMutableReferenceTypes")]
    [SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields")]
    public readonly IComparer<T> First;
    [SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields")]
    [SuppressMessage("Microsoft.Security", "CA2104:DoNotDeclareReadOnlyMutableReferenceTypes")]
    public readonly IComparer<T> Second;

    /// <summary>
    /// A nonzero result from First is returned as is; Second is consulted only when First returns
    /// 0.
    /// </summary>
    public override int Compare(T x, T y)
    {
      var compare = First.Compare(x, y);
      return compare != 0 ? compare : Second.Compare(x, y);
    }

    public CompoundComparer(IComparer<T> first, IComparer<T> second)
    {
      First = first;
      Second = second;
    }

    /// <summary>
    /// Example: (a, b, c, d) gives First = a and Second = Compound(b, Compound(c, d)). Two
    /// comparers resolve to the two-argument constructor instead.
    /// </summary>
    public CompoundComparer(params IComparer<T>[] comparers)
    {
      if (comparers == null)
        throw new ArgumentNullException("comparers");

      // Fewer than three would leave rest with one element or none, which neither branch below can
      // pair.
      if (comparers.Length < 3)
        throw new ArgumentException("Invalid comparer count", "comparers");

      First = comparers.First();
      var rest = comparers.Skip(1).ToArray();
      // A rest of three or more recurses through this constructor, shrinking by one comparer each
      // time until only two remain.
      Second = rest.Length == 2 ? new CompoundComparer<T>(rest[0], rest[1]) : new CompoundComparer<T>(rest);
    }
  }
}
