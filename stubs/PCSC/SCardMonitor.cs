// Stand-in for the PC/SC wrapper's card monitor: watches readers of the simulated PC/SC service
// (SimulatedReaders.cs) on a background thread and raises its events from that thread.
using System;
using System.Collections.Generic;
using System.Threading;

namespace PCSC.Monitoring
{
    /// <summary>
    /// Polls the simulated readers every 100 ms on a background thread and raises CardInserted,
    /// CardRemoved or MonitorException from that thread. The real monitor waits on the PC/SC
    /// service for status changes, but this one sees a change only at its next poll. When a reader
    /// vanishes or fails, it reports this once and stops watching.
    /// </summary>
    public class CardStatusEventArgs : EventArgs
    {
        public string ReaderName { get; private set; }
        public byte[] Atr { get; private set; }

        public CardStatusEventArgs(string readerName, byte[] atr)
        {
            ReaderName = readerName;
            Atr = atr;
        }
    }

    public delegate void CardInsertedEvent(object sender, CardStatusEventArgs e);
    public delegate void CardRemovedEvent(object sender, CardStatusEventArgs e);
    public delegate void MonitorExceptionEvent(object sender, PCSCException exception);

    public class SCardMonitor : IDisposable
    {
        private readonly SCardContext context;
        private Thread thread;
        private volatile bool cancelled;

        public event CardInsertedEvent CardInserted;
        public event CardRemovedEvent CardRemoved;
        public event MonitorExceptionEvent MonitorException;

        public SCardMonitor(SCardContext context)
        {
            this.context = context;
        }

        public bool Monitoring { get { return thread != null && thread.IsAlive; } }

        /// <summary>Watches the readers; a card already present counts as inserted. A reader that
        /// disappears or fails raises MonitorException and ends the watch.</summary>
        public void Start(params string[] readerNames)
        {
            if (!context.IsValid()) throw new PCSCException(SCardError.InvalidHandle);
            cancelled = false;
            var names = new List<string>(readerNames);
            thread = new Thread(() => Watch(names)) { IsBackground = true, Name = "SCardMonitor" };
            thread.Start();
        }

        private void Watch(List<string> names)
        {
            var cards = new Dictionary<string, string>();
            foreach (string n in names) cards[n] = "";
            while (!cancelled)
            {
                foreach (string name in names)
                {
                    var r = SimulatedReaders.Find(name);
                    if (r == null || r.Off)
                    {
                        var handler = MonitorException;
                        cancelled = true;
                        if (handler != null)
                            handler(this, new PCSCException(r == null ? SCardError.UnknownReader : SCardError.ReaderUnavailable));
                        return;
                    }
                    string card = r.HasCard ? r.Card : "";
                    if (card == cards[name]) continue;
                    if (cards[name] != "" && CardRemoved != null) CardRemoved(this, new CardStatusEventArgs(name, new byte[0]));
                    cards[name] = card;
                    if (card != "" && CardInserted != null) CardInserted(this, new CardStatusEventArgs(name, r.Atr()));
                }
                Thread.Sleep(100);
            }
        }

        public void Cancel()
        {
            cancelled = true;
            if (thread != null && thread != Thread.CurrentThread) thread.Join(1000);
            thread = null;
        }

        public void Dispose()
        {
            Cancel();
        }
    }
}
