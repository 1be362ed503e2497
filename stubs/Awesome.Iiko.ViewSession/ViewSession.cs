// Stand-in for the Awesome.Iiko.ViewSession library: one UI thread running a WPF dispatcher, on
// which the plugin's windows are built and shown.
using System;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace Awesome.Iiko.ViewSession
{
    public sealed class ViewSession
    {
        private readonly Thread _thread;
        private Dispatcher _dispatcher;

        private ViewSession()
        {
            var started = new ManualResetEventSlim();
            _thread = new Thread(() =>
            {
                _dispatcher = Dispatcher.CurrentDispatcher;
                started.Set();
                Dispatcher.Run();
            }) { IsBackground = true, Name = "ViewSession" };
            _thread.SetApartmentState(ApartmentState.STA);
            _thread.Start();
            started.Wait();
        }

        /// <summary>The running session; null before Initialize and after Shutdown.</summary>
        public static ViewSession Current { get; private set; }

        public static void Initialize()
        {
            Current = Current ?? new ViewSession();
        }

        public static void Shutdown()
        {
            var session = Current;
            Current = null;
            if (session == null)
                return;
            // The dispatcher stops only when shut down from its own thread.
            session._dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(session._dispatcher.InvokeShutdown));
            session._thread.Join();
        }

        /// <summary>Builds the view on the UI thread and shows it; what that throws reaches the caller.</summary>
        public void ShowView(Func<Window> createView)
        {
            ExceptionDispatchInfo error = null;
            _dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                try
                {
                    createView().Show();
                }
                catch (Exception e)
                {
                    error = ExceptionDispatchInfo.Capture(e);
                }
            }));
            error?.Throw();
        }
    }
}
