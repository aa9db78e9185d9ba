/*
 * Provides LINQ-style helpers: adapting delegates into an enumerable, joining items with a
 * delimiter, reading a stream byte by byte, splitting a sequence on a delimiter element, and
 * writing bytes to a stream. Most work lazily as iterators.
 */
using System.Linq;
using System.IO;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.Contracts;

namespace Lorbetor
{
  public static partial class Extensions
  {
    /// <summary>
    /// Because this is an iterator, nothing runs until enumeration starts. The finally block calls
    /// dispose when the loop ends or the enumerator is disposed early.
    /// </summary>
    public static IEnumerable<T> Wrap<T>(Func<bool> moveNext, Func<T> getCurrent, Action dispose = null)
    {
      Contract.Requires(moveNext != null, null, "moveNext != null");
      Contract.Requires(getCurrent != null, null, "getCurrent != null");
      try
      {
        for (; ; )
        {
          if (!moveNext()) break;
          yield return getCurrent();
        }
      }
      finally
      {
        if (dispose != null)
          dispose();
      }
    }

    public static string Delimit<TSource>(this IEnumerable<TSource> source, Func<TSource, string> selector, string delimiter)
    {
      if (source == null)
        throw new ArgumentNullException("source");

      if (selector == null)
        throw new ArgumentNullException("selector");

      // Rejects a delimiter that is empty or only whitespace, not just null.
      if (delimiter == null || string.IsNullOrEmpty(delimiter.Trim()))
        throw new ArgumentNullException("delimiter");

      return source.Select(selector).Delimit(delimiter);
    }

    public static string Delimit(this IEnumerable<string> source, string delimiter)
    {
      if (source == null)
        throw new ArgumentNullException("source");

      // Unlike the overload above, the delimiter is not checked; string.Join treats a null
      // separator as empty.
      return string.Join(delimiter, source);
    }

    /// <summary>
    /// The check sits outside the iterator so a null stream throws at call time rather than on
    /// first MoveNext.
    /// </summary>
    public static IEnumerable<int> AsEnumerable(this Stream stream)
    {
      if (stream == null)
        throw new ArgumentNullException("stream");

      return streamImpl(stream);
    }

    [DebuggerHidden]
    [DebuggerStepThrough]
    private static IEnumerable<int> streamImpl(Stream stream)
    {
      // Each byte is yielded as an int from 0 to 255. Reading stops at ReadByte's -1 and advances
      // the stream's position.
      for (int i = stream.ReadByte(); i != -1; i = stream.ReadByte())
        yield return i;
    }

    /// <summary>
    /// Example: [1, 0, 2, 3, 0] with delimiter 0 yields [1] and then [2, 3]. An empty segment
    /// between two adjacent delimiters is yielded, but a trailing one is not.
    /// </summary>
    public static IEnumerable<IEnumerable<TSource>> Split<TSource>(this IEnumerable<TSource> source, TSource delimiter, IEqualityComparer<TSource> comparer)
    {
      if (comparer == null) comparer = EqualityComparer<TSource>.Default;
      using (var rator = source.GetEnumerator())
      {
        IEnumerable<TSource> ret;
        while (SplitBody(rator, o => comparer.Equals(o, delimiter), out ret))
          yield return ret;
      }
    }

    [DebuggerStepThrough]
    [DebuggerHidden]
    private static bool SplitBody<TSource>(IEnumerator<TSource> rator, Predicate<TSource> pred, out IEnumerable<TSource> ret)
    {
      Contract.Requires(rator != null, null, "rator != null");
      var list = new List<TSource>();
      for (; ; )
      {
        if (!rator.MoveNext())
          break;

        var o = rator.Current;
        if (pred(o))
        {
          ret = list;
          return true;
        }

        list.Add(o);
      }

      ret = list;
      return list.Count > 0;
    }

    /// <summary>Writes all the supplied bytes into the given stream, with a byte resolution. For performance, use a BufferedStream if possible.</summary>
    public static void StreamingWrite(this IEnumerable<byte> bytes, Stream stream)
    {
      if (bytes == null)
        throw new ArgumentNullException("bytes");

      if (stream == null)
        throw new ArgumentNullException("stream");

      // Calls WriteByte once per item.
      foreach (var b in bytes)
        stream.WriteByte(b);
    }
  }
}
