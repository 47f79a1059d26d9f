using System;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace Awesome.Iiko.ViewSession
{
    /// <summary>
    /// Показывает окно в отдельном STA-потоке со своим Dispatcher
    /// </summary>
    public class ViewController
    {
        #region Fields

        private Dispatcher _dispatcher;

        #endregion

        #region Properties

        public Window CurrentView { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// Создать окно в новом потоке и показать его
        /// </summary>
        public void Show(Func<Window> createView)
        {
            // WPF windows need an STA thread with a running dispatcher. Dispatcher.Run blocks this
            // thread until Close calls InvokeShutdown.
            var thread = new Thread(() =>
            {
                _dispatcher = Dispatcher.CurrentDispatcher;
                CurrentView = createView();
                CurrentView.Show();
                Dispatcher.Run();
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// Закрыть окно и завершить его поток вместе с остальными окнами потока
        /// </summary>
        public void Close()
        {
            // Exchange makes Close run once: a repeated or concurrent call sees null and returns.
            var dispatcher = Interlocked.Exchange(ref _dispatcher, null);
            if (dispatcher == null)
            {
                return;
            }
            dispatcher.Invoke(() => CurrentView?.Close());
            CurrentView = null;
            // Shut down only after the window has closed on its own thread. Dispatcher.Run then
            // returns and the thread ends.
            dispatcher.InvokeShutdown();
        }

        #endregion
    }
}
