/*
 * Watches PC/SC readers for card insertion and removal through an SCardMonitor, and republishes
 * those events and monitor failures as its own events. start builds a fresh context and monitor
 * over every reader added so far, and posts each monitor event to the SynchronizationContext
 * captured at start; stop cancels the monitor and releases the context. A posted event runs only
 * while its monitor is still the current one, so events from a stopped or replaced watch are
 * dropped.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using PCSC;
using PCSC.Monitoring;

namespace Logica_VALVATOR
{
    public class CardPollingEventArg : EventArgs
    {
        public string lector;
        public byte[] atr;
    }

    public class CardPollingErrorEventArg : EventArgs
    {
        public string lector;
        public Exception error;
    }

    public delegate void CardPollingEventHandler(object sender, CardPollingEventArg e);
    public delegate void CardPollingErrorEventHandler(object sender, CardPollingErrorEventArg e);

    /// <summary>
    /// Watches a reader for cards. The events are raised on the thread that called start (the
    /// form's UI thread), so handlers may touch controls.
    /// </summary>
    public class CardPolling
    {
        public event CardPollingEventHandler OnCardFound;
        public event CardPollingEventHandler OnCardRemoved;
        public event CardPollingErrorEventHandler OnError;

        private readonly List<string> lectores = new List<string>();
        private SCardContext contexto;
        private SCardMonitor monitor;
        private SynchronizationContext hiloLlamador;

        public void add(string pLector)
        {
            // Duplicates are ignored, and the list is never cleared, so each later start also
            // watches every reader added before.
            if (!lectores.Contains(pLector)) lectores.Add(pLector);
        }

        public void start(string pLector)
        {
            add(pLector);
            // The previous watch is torn down first; clearing monitor makes any of its events
            // still queued fail the check in avisar.
            stop();
            // With no current context, a default SynchronizationContext is used, which posts to
            // the thread pool rather than to a UI thread.
            hiloLlamador = SynchronizationContext.Current ?? new SynchronizationContext();
            contexto = new SCardContext();
            contexto.Establish(SCardScope.System);
            SCardMonitor nuevo = new SCardMonitor(contexto);
            nuevo.CardInserted += (s, e) => avisar(nuevo, () => raise(OnCardFound, e));
            nuevo.CardRemoved += (s, e) => avisar(nuevo, () => raise(OnCardRemoved, e));
            nuevo.MonitorException += (s, ex) => avisar(nuevo, () =>
            {
                CardPollingErrorEventHandler h = OnError;
                // The error names the reader passed to start, which need not be the one that
                // failed, since all watched readers share one monitor.
                if (h != null) h(this, new CardPollingErrorEventArg { lector = pLector, error = new PcscException(ex.SCardError, ex.Message) });
            });
            monitor = nuevo;
            try
            {
                nuevo.Start(lectores.ToArray());
            }
            catch (PCSCException ex)
            {
                // After a failed Start, monitor is cleared so isBusy reports false, while the
                // context stays established until the next stop.
                monitor = null;
                throw new PcscException(ex.SCardError, "No se pudo iniciar la lectura en " + pLector);
            }
        }

        private void raise(CardPollingEventHandler pEvento, CardStatusEventArgs e)
        {
            if (pEvento != null) pEvento(this, new CardPollingEventArg { lector = e.ReaderName, atr = e.Atr });
        }

        /// <summary>
        /// Hands an event to the caller's thread, unless this watch was stopped meanwhile.
        /// </summary>
        private void avisar(SCardMonitor pOrigen, Action pAccion)
        {
            hiloLlamador.Post(_ => { if (monitor == pOrigen) pAccion(); }, null);
        }

        public void stop()
        {
            SCardMonitor anterior = monitor;
            monitor = null;
            if (anterior != null) anterior.Cancel();
            if (contexto != null) contexto.Release();
            contexto = null;
        }

        public bool isBusy()
        {
            return monitor != null && monitor.Monitoring;
        }
    }
}
