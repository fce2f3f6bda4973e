using System;
using ReactiveUI;
using SyriRio.UI.Reactive;

namespace SyriRio.ExportPlayer
{
    public class ModalController : ReactiveObject, IModalController
    {
        ReactiveModal modal;
        IDisposable closeSubscription;

        public ReactiveModal Modal
        {
            get { return modal; }
            private set { this.RaiseAndSetIfChanged(ref modal, value); }
        }

        /// <summary>
        /// Null clears the modal. A shown modal's Close clears it too, so callers need not do it.
        /// </summary>
        public void ShowModal(ReactiveModal modal)
        {
            closeSubscription?.Dispose();
            closeSubscription = modal?.Close.Subscribe(_ => ShowModal(null));

            Modal = modal;
        }
    }
}
