using System;
using System.Windows;

namespace SyriRio.ExportPlayer
{
    /// <summary>
    /// Runs calls from other threads on the window's dispatcher.
    /// </summary>
    public class Invoker
    {
        private readonly Window _window;

        public Invoker(Window window)
        {
            _window = window;
        }

        public void Invoke(Action action)
        {
            _window.Dispatcher.Invoke(action);
        }
    }
}
