// Start of the card printer stand-in (see PrinterStandIn.cs):
//   EvolisPrinter.exe [--port 9100] [--cards UID,UID,...] [--readers FILE] [--slot 1] [--busy-ms 3000]
// --cards lists the cards in the feeder (none: the feeder is empty).
using System;
using System.Threading;

namespace EvolisPrinter
{
    static class Program
    {
        static void Main(string[] args)
        {
            int port = 9100, slot = 1, busy = 3000;
            string cards = "", readers = null;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--port": port = int.Parse(args[i + 1]); break;
                    case "--cards": cards = args[i + 1]; break;
                    case "--readers": readers = args[i + 1]; break;
                    case "--slot": slot = int.Parse(args[i + 1]); break;
                    case "--busy-ms": busy = int.Parse(args[i + 1]); break;
                }
            }
            var printer = new PrinterStandIn(cards.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                ReaderFile = readers,
                ReaderSlot = slot,
                BusyMilliseconds = busy,
                Log = Console.Out,
            };
            printer.Start(port);
            Console.WriteLine("card printer stand-in on 127.0.0.1:{0}, {1} card(s) in the feeder", printer.Port, printer.CardsInFeeder);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
