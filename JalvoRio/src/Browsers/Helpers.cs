using System;
using System.Diagnostics;
using System.Windows.Input;
using CefSharp;

namespace JalvoRio.Browsers
{
    /// <summary>
    /// Helper class to allow the binding of commands to UI actions
    /// e.g. the bindings in the default browser for new tab etc
    /// </summary>
    public class DelegateCommand : ICommand
    {
        private readonly Action commandHandler;
        private readonly Func<bool> canExecuteHandler;

        public DelegateCommand(Action commandHandler, Func<bool> canExecuteHandler = null)
        {
            this.commandHandler = commandHandler;
            this.canExecuteHandler = canExecuteHandler;
        }

        #region ICommand Implementation
        public void Execute(object parameter)
        {
            this.commandHandler();
        }

        public bool CanExecute(object parameter)
        {
            return (this.canExecuteHandler == null) || this.canExecuteHandler();
        }

        // Passthough as we don't utilize these events
        public event EventHandler CanExecuteChanged { add { } remove { } }
        #endregion
    }

    /// <summary>
    /// Helper class to allow the binding of commands to UI actions
    /// e.g. the bindings in the default browser for new tab etc
    /// </summary>
    public class DelegateCommand<T> : ICommand
    {
        private readonly Action<T> commandHandler;
        private readonly Func<T, bool> canExecuteHandler;

        public DelegateCommand(Action<T> commandHandler, Func<T, bool> canExecuteHandler = null)
        {
            this.commandHandler = commandHandler;
            this.canExecuteHandler = canExecuteHandler;
        }

        #region ICommand Implementation
        public void Execute(object parameter)
        {
            this.commandHandler((T)parameter);
        }

        public bool CanExecute(object parameter)
        {
            return (this.canExecuteHandler == null) || this.canExecuteHandler((T)parameter);
        }

        // Passthough as we don't utilize these events
        public event EventHandler CanExecuteChanged { add { } remove { } }
        #endregion
    }

    /// <summary>
    /// Helper class that keeps track of the last time a ping was made
    /// </summary>
    class PingWorker : System.Windows.Threading.DispatcherTimer
    {
        /// <summary>
        /// Unix time in seconds of the last ping; 0 means none received yet.
        /// </summary>
        public static volatile int lastPingTime = 0;
        private DateTime startTime = DateTime.UtcNow;
        
        private int timesLostContact = 0;
        public PingWorker()
        {
            Tick += PingWorker_Tick;
            Interval = TimeSpan.FromSeconds(5);
        }

        private void PingWorker_Tick(object sender, EventArgs e)
        {
            // TimeSpan.Minutes is only the minutes part of the span, not the total minutes.
            if (lastPingTime == 0 && ((DateTime.UtcNow - startTime).Minutes >= 5))
            {
                Trace.TraceInformation("Haven't gotten first ping after 5 mins, shutting down");
                System.Windows.Application.Current.Shutdown();
            }
            else if (lastPingTime != 0)
            {
                if (((int)(DateTime.UtcNow - (new DateTime(1970, 1, 1))).TotalSeconds - lastPingTime) > 15)
                {
                    Trace.TraceInformation("Haven't gotten a ping in 15 seconds...");
                    timesLostContact++;
                }
                else
                {
                    timesLostContact = 0;
                }

                if (timesLostContact > 3)
                {
                    Trace.TraceInformation("Haven't gotten a ping in 15 seconds, shutting down");
                    System.Windows.Application.Current.Shutdown();
                }
            }
        }
    }
}
