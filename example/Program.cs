/*
 * Runs each of the library's jobs once and prints what it gives, one result a line.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Lorbetor.Stubs;
using Record = (string Team, int Score, int Id);

namespace Lorbetor.Example
{
    public static class Program
    {
        public class Button
        {
            public event EventHandler Clicked;

            public void Click() { Clicked?.Invoke(this, EventArgs.Empty); }
        }

        public static async Task Main()
        {
            // The comparer sorts by team in ordinal order, then by score from high to low, because
            // it compares y with x, then by id from low to high. The output is (a, 3, 1); (a, 1,
            // 9); (b, 2, 3); (b, 2, 5). The two b records tie on team and score, so id decides
            // between them.
            var records = new Record[] { ("b", 2, 5), ("a", 1, 9), ("b", 2, 3), ("a", 3, 1) };
            var comparer = new CompoundComparer<Record>(
                Comparer<Record>.Create((x, y) => string.CompareOrdinal(x.Team, y.Team)),
                Comparer<Record>.Create((x, y) => y.Score.CompareTo(x.Score)),
                Comparer<Record>.Create((x, y) => x.Id.CompareTo(y.Id)));
            Console.WriteLine("Sorted by team, score down, id: " + records.OrderBy(r => r, comparer).Delimit(r => r.ToString(), "; "));

            Console.WriteLine("Delimit: " + new[] { 1, 2, 3 }.Delimit(i => i.ToString(), ", "));
            // Each 0 ends a group, and two adjacent zeros yield an empty one, so this prints [9];
            // [1,2]; [3]; []; [4].
            var groups = new[] { 9, 0, 1, 2, 0, 3, 0, 0, 4 }.Split(0, null);
            Console.WriteLine("Split: " + groups.Delimit(g => "[" + string.Join(",", g) + "]", "; "));
            var i = 0;
            var disposed = false;
            // Wrap yields i++ while i < 3 and then runs the third action. string.Join enumerates
            // everything before disposed is read, so this prints 0,1,2 and disposed: True.
            var wrapped = string.Join(",", Extensions.Wrap(() => i < 3, () => i++, () => disposed = true));
            Console.WriteLine("Wrap: " + wrapped + " (disposed: " + disposed + ")");
            var stream = new MemoryStream();
            new byte[] { 1, 2, 255 }.StreamingWrite(stream);
            // The stream must be rewound, or AsEnumerable would start at the end and read nothing.
            stream.Position = 0;
            Console.WriteLine("Stream: " + string.Join(",", stream.AsEnumerable()));

            var handle = new ManualResetEvent(false);
            new Thread(() => handle.Set()).Start();
            Console.WriteLine("Await WaitHandle: " + await handle);

            var button = new Button();
            var clicks = 0;
            EventHandler handler = (s, e) => clicks++;
            // The cast holds because Clicked's handler type is EventHandler. The accessors are
            // bound to this button only.
            var clicked = (RuntimeEvent<EventHandler>)typeof(Button).GetEvent("Clicked").GetRuntime(button);
            clicked.Add(handler);
            button.Click();
            clicked.Remove(handler);
            // This click comes after Remove and runs no handler, so clicks stays at 1.
            button.Click();
            Console.WriteLine("RuntimeEvent " + clicked.Name + ": handler ran " + clicks + " time(s)");

            using (var device = new DeviceStub())
            using (var client = new TcpClient())
            {
                await client.ConnectAsync("127.0.0.1", device.Port);
                var protocol = new LineProtocol();
                protocol.Open(client);
                // The device sends READY as soon as a client connects. Reading it here takes it
                // off the stream before the first command.
                Console.WriteLine("Device: " + await protocol.ReadMessageAsync());
                Console.WriteLine("SET alpha 1: " + await protocol.SetAsync("alpha", "1"));
                Console.WriteLine("SET beta 2: " + await protocol.SetAsync("beta", "2"));
                // For GET the value arrives on its own line after OK, and that line is what gets
                // printed.
                Console.WriteLine("GET alpha: " + await protocol.GetAsync("alpha"));
                Console.WriteLine("GET beta: " + await protocol.GetAsync("beta"));
                try
                {
                    // gamma was never set, so the device answers RX and then ERR no such key,
                    // which surfaces as ProtocolException.
                    await protocol.GetAsync("gamma");
                }
                catch (ProtocolException e)
                {
                    Console.WriteLine("GET gamma: " + e.Message);
                }
            }
        }
    }
}
