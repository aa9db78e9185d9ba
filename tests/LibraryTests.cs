/*
 * Checks the library's helpers with xUnit facts: the compound comparer's ordering and argument
 * checks, Wrap's enumeration and cleanup, Delimit, Split, the round trip from StreamingWrite back
 * through AsEnumerable, awaiting wait handles, and GetRuntime's event binding. Each fact builds
 * its own inputs, so no fact depends on state left by another. Source exists to give GetRuntime a
 * real event on a real instance, and raising it shows whether a handler is attached.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace Lorbetor.Tests
{
    public class LibraryTests
    {
        public class Source
        {
            public event EventHandler Fired;

            public void Raise() { Fired?.Invoke(this, EventArgs.Empty); }
        }

        [Fact]
        public void CompoundComparerLetsTheFirstDecideAndLaterOnesBreakTies()
        {
            // The first comparer decides on its own, so (1, 9, 9) sorts first despite its large
            // later fields. Among the 2s, the second field puts 0 before 1. (2, 1, 3) and (2, 1,
            // 5) tie on both, so the third field orders 3 before 5.
            var records = new[] { (2, 1, 5), (1, 9, 9), (2, 0, 7), (2, 1, 3) };
            var comparer = new CompoundComparer<(int, int, int)>(
                Comparer<(int, int, int)>.Create((x, y) => x.Item1.CompareTo(y.Item1)),
                Comparer<(int, int, int)>.Create((x, y) => x.Item2.CompareTo(y.Item2)),
                Comparer<(int, int, int)>.Create((x, y) => x.Item3.CompareTo(y.Item3)));

            Assert.Equal(new[] { (1, 9, 9), (2, 0, 7), (2, 1, 3), (2, 1, 5) }, records.OrderBy(r => r, comparer));
        }

        [Fact]
        public void CompoundComparerRefusesNullAndFewerThanThreeComparers()
        {
            // The cast makes the null the comparer array itself rather than one element of it. A
            // lone comparer is refused with ArgumentException, so at least three are required.
            Assert.Throws<ArgumentNullException>(() => new CompoundComparer<int>((IComparer<int>[])null));
            Assert.Throws<ArgumentException>(() => new CompoundComparer<int>(Comparer<int>.Default));
        }

        [Fact]
        public void WrapYieldsUntilMoveNextIsFalseThenDisposes()
        {
            var i = 0;
            var disposed = false;

            Assert.Equal(new[] { 0, 1, 2 }, Extensions.Wrap(() => i < 3, () => i++, () => disposed = true).ToList());
            Assert.True(disposed);
        }

        [Fact]
        public void DelimitJoinsSelectedStringsAndRefusesABlankDelimiter()
        {
            var items = new[] { 1, 2, 3 };

            Assert.Equal("1, 2, 3", items.Delimit(i => i.ToString(), ", "));
            // A single space is refused with the same ArgumentNullException as null, so a
            // whitespace-only delimiter counts as blank.
            Assert.Throws<ArgumentNullException>(() => items.Delimit(i => i.ToString(), " "));
            Assert.Throws<ArgumentNullException>(() => items.Delimit(i => i.ToString(), null));
        }

        [Fact]
        public void SplitKeepsTheFirstGroupAndGoesOnPastAnEmptyGroup()
        {
            var groups = new[] { 1, 0, 2, 3, 0, 4, 0, 0, 5 }.Split(0, null);

            // The adjacent zeros between 4 and 5 yield an empty group instead of ending the split,
            // and 5 still follows.
            Assert.Equal(new[] { new[] { 1 }, new[] { 2, 3 }, new[] { 4 }, new int[0], new[] { 5 } }, groups);
            // A leading separator yields an empty first group rather than being skipped.
            Assert.Equal(new[] { new int[0], new[] { 1 } }, new[] { 0, 1 }.Split(0, null));
        }

        [Fact]
        public void BytesWrittenByStreamingWriteComeBackThroughAsEnumerable()
        {
            var stream = new MemoryStream();
            new byte[] { 1, 2, 255 }.StreamingWrite(stream);
            // Without rewinding, reading would start at the end of what was written and give
            // nothing.
            stream.Position = 0;

            Assert.Equal(new[] { 1, 2, 255 }, stream.AsEnumerable());
        }

        [Fact]
        public async Task AwaitingAWaitHandleSetOnAnotherThreadGivesTrue()
        {
            var handle = new ManualResetEvent(false);
            // The 50 ms sleep makes the handle usually still unset when the await begins, so the
            // await has to wait for the signal.
            new Thread(() => { Thread.Sleep(50); handle.Set(); }).Start();

            Assert.True(await handle);
        }

        [Fact]
        public async Task AwaitingAnAutoResetEventLeavesItReset()
        {
            var handle = new AutoResetEvent(true);

            // Awaiting consumes the automatic reset's single signal. The 500 ms WaitOne then times
            // out with false, showing no signal is left.
            Assert.True(await handle);
            Assert.False(handle.WaitOne(500));
        }

        [Fact]
        public void GetRuntimeAddsAndRemovesHandlersOnTheSource()
        {
            var source = new Source();
            var calls = 0;
            EventHandler handler = (s, e) => calls++;
            // Passes only if the returned object is exactly the generic type closed over the
            // event's handler type.
            var runtime = Assert.IsType<RuntimeEvent<EventHandler>>(typeof(Source).GetEvent("Fired").GetRuntime(source));

            runtime.Add(handler);
            source.Raise();
            runtime.Remove(handler);
            source.Raise();

            Assert.Equal("Fired", runtime.Name);
            // The second Raise comes after Remove and runs no handler, so only the first counts.
            Assert.Equal(1, calls);
        }

        [Fact]
        public void GetRuntimeAndAddRefuseNull()
        {
            var runtime = (RuntimeEvent<EventHandler>)typeof(Source).GetEvent("Fired").GetRuntime(new Source());

            Assert.Throws<ArgumentNullException>(() => ((EventInfo)null).GetRuntime(new Source()));
            Assert.Throws<ArgumentNullException>(() => runtime.Add(null));
        }
    }
}
