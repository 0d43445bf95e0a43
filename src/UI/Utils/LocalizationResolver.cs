/*
 * A binding source for one localized resource. Value reads the resource's current value, and each
 * UiCultureChanged raises PropertyChanged for Value so bindings read it again. If the converter is
 * an ILongRunningConverter, the value is first cached through it on a background worker. The
 * notification is then posted to the application dispatcher at idle priority after caching
 * finishes. Dispose removes the handler from the static event.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using System.Windows.Threading;
using JetBrains.Annotations;
using Quaretix.Installer.Localization;

namespace Quaretix.Installer.UI.Utils
{
    public class LocalizationResolver : INotifyPropertyChanged, IDisposable
    {
        IResource Resource { get; set; }
        bool Disposed { get; set; }

        public IValueConverter Converter { get; set; }

        public LocalizationResolver(IResource resource, IValueConverter converter)
        {
            Resource = resource;
            Converter = converter;
            // The static event keeps this object reachable until Dispose(true) removes the
            // handler.
            Localization.UiCultureChanged += LocalizationResolver_UICultureChanged;
        }

        ~LocalizationResolver()
        {
            Dispose(false);
        }

        private void LocalizationResolver_UICultureChanged(object sender, EventArgs e)
        {
            var cachedConverter = Converter as ILongRunningConverter;
            if (cachedConverter != null)
            {
                var bw = new BackgroundWorker();
                bw.DoWork += (bwSender, bwE) =>
                {
                    cachedConverter.CacheValue(bwE.Argument);
                };
                bw.RunWorkerCompleted += (bwSender, bwE) =>
                {
                    // The notification is dispatched at ApplicationIdle priority; with no
                    // Application it is never raised.
                    Application.Current?.Dispatcher?.Invoke(DispatcherPriority.ApplicationIdle, new Action(() =>
                    {
                        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Value"));
                    }));
                };
                // Value is read here, before the worker starts, and handed to CacheValue as the
                // worker's argument.
                bw.RunWorkerAsync(Value);
            }
            else
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Value"));
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Repeated calls return at once.
            if (Disposed) return;

            // The finalizer passes false, so that path only marks the object disposed and leaves
            // the handler in place.
            if (disposing)
            {
                Localization.UiCultureChanged -= LocalizationResolver_UICultureChanged;
            }
            
            Disposed = true;
        }

        [CanBeNull]
        public object Value => Resource?.GetValue();

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
