/*
 * Holds the UI language state. A pluggable resolver supplies the current Language, with EN when no
 * resolver is set. ChangeUiCulture switches the UI thread's culture and then notifies listeners.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Windows;
using Quaretix.Installer.Shared.V1;

namespace Quaretix.Installer.UI.Utils
{
    public static class Localization
    {
        public static event EventHandler UiCultureChanged;

        static Func<Language> LanguageResolver;

        public static void SetLanguageResolver(Func<Language> resolver)
        {
            LanguageResolver = resolver;
        }

        public static Language GetLanguage()
        {
            return LanguageResolver?.Invoke() ?? Language.EN;
        }

        public static void ChangeUiCulture(CultureInfo cultureInfo)
        {
            // Runs synchronously on the application dispatcher, so the culture is set on the UI
            // thread; with no Application nothing runs, not even the event.
            Application.Current?.Dispatcher?.Invoke(new Action(() =>
            {
                if (!Thread.CurrentThread.CurrentUICulture.Equals(cultureInfo))
                {
                    UiLogger.Log($"Culture change: {Thread.CurrentThread.CurrentUICulture} -> {cultureInfo}");
                    Thread.CurrentThread.CurrentUICulture = cultureInfo;
                }

                // Raised even when the culture was already equal, so listeners refresh on every
                // call.
                UiCultureChanged?.Invoke(null, new EventArgs());
            }));
        }
    }
}
