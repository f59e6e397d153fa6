// Part of the phone's stand-in: the phone's one UI thread, as a SynchronizationContext, so that
// Device.BeginInvokeOnMainThread and awaited work come back to it, as on the phone.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Threading;

namespace Celular
{
    public class ContextoUI : SynchronizationContext
    {
        readonly BlockingCollection<Action> fila = new BlockingCollection<Action>();
        int iPendentes;
        int iOperacoes;

        public ContextoUI(CultureInfo cultura)
        {
            new Thread(() =>
            {
                SetSynchronizationContext(this);
                CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = cultura;
                foreach (Action acao in fila.GetConsumingEnumerable())
                {
                    try
                    {
                        acao();
                    }
                    catch (Exception ex)
                    {
                        Erros += $"!! Exceção não tratada: {ex.GetBaseException().Message}\n";
                    }
                    Interlocked.Decrement(ref iPendentes);
                }
            }) { IsBackground = true }.Start();
        }

        // What failed on the UI thread since it was last read; the phone would have closed the app.
        public string Erros { get; set; } = "";

        /// <summary>
        /// Unlike the base SynchronizationContext, which runs posted work on the thread pool, this
        /// one runs it on its single thread in order.
        /// </summary>
        public override void Post(SendOrPostCallback d, object state)
        {
            Interlocked.Increment(ref iPendentes);
            fila.Add(() => d(state));
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            using (var feito = new ManualResetEventSlim())
            {
                Post(s => { try { d(s); } finally { feito.Set(); } }, state);
                feito.Wait();
            }
        }

        // Each async void handler of the app counts as running until it ends.
        public override void OperationStarted()
        {
            Interlocked.Increment(ref iOperacoes);
        }

        public override void OperationCompleted()
        {
            Interlocked.Decrement(ref iOperacoes);
        }

        // Nothing queued for the UI thread, and no handler running but those that wait on a dialog.
        public void AguardaOcioso(Func<int> dialogosAbertos)
        {
            int iSeguidas = 0;
            while (iSeguidas < 3)
            {
                Thread.Sleep(10);
                bool bOcioso = Volatile.Read(ref iPendentes) == 0 && Volatile.Read(ref iOperacoes) <= dialogosAbertos();
                iSeguidas = bOcioso ? iSeguidas + 1 : 0;
            }
        }
    }
}
