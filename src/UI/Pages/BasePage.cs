/*
 * Provides the shared base for installer screens. Every page that is constructed joins one static
 * list, and static methods choose which member of that list is shown. Navigate, ShowPopup and
 * ShowErrorPage do their work on the WPF dispatcher: they hide the current page, show the target
 * with ShowPage and raise PageChanged. Each page's _disableEvents flag records whether it is
 * shown, and CurrentPage reads it, preferring a shown dialog over a shown ordinary page. A single
 * dialog page is reused for every popup, and a current fatal error page blocks further navigation
 * and further error pages.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using JetBrains.Annotations;
using Quaretix.Installer.UI.Components;
using static Quaretix.Installer.UI.Components.Dialog;
using Quaretix.Installer.UI.Utils.DotNet35;
using Quaretix.Installer.Utils;

namespace Quaretix.Installer.UI.Pages
{
    #region BasePage

    public class BasePage : UserControl
    {
        /// <summary>
        /// Maps each page value to a screen name that GaScreen returns. Error and ErrorNew share
        /// the name "Error", and a page missing from the map gets null.
        /// </summary>
        public static readonly Dictionary<PageNavigationPage, string> GaNavigationPageMap = new Dictionary
            <PageNavigationPage, string>
        {
            {PageNavigationPage.InstallStart, "Language"},
            {PageNavigationPage.Eula, "EULA"},
            {PageNavigationPage.InstallSettings, "Custom installation"},
            {PageNavigationPage.Install, "Installation in progress"},
            {PageNavigationPage.InstallDone, "Installation successful"},
            {PageNavigationPage.ExistingInstallation, "Reinstallation options"},
            {PageNavigationPage.ChangeLocalization, "Language change"},
            {PageNavigationPage.UninstallStart, "Uninstallation confirmation"},
            {PageNavigationPage.UninstallSettings, "Uninstallation options"},
            {PageNavigationPage.Uninstall, "Uninstallation in progress"},
            {PageNavigationPage.UninstallDone, "Uninstallation successful"},
            {PageNavigationPage.Error, "Error"},
            {PageNavigationPage.ErrorNew, "Error"},
            {PageNavigationPage.Dialog, "Dialog"},
            {PageNavigationPage.Initialization, "Initialization"}
        };

        /// <summary>
        /// Raised from HidePage. It bubbles, so handlers on ancestor elements also receive it.
        /// </summary>
        public static readonly RoutedEvent HideEvent = EventManager.RegisterRoutedEvent("Hide", RoutingStrategy.Bubble,
            typeof(RoutedEventHandler), typeof(BasePage));

        public static readonly RoutedEvent ShowEvent = EventManager.RegisterRoutedEvent("Show", RoutingStrategy.Bubble,
            typeof(RoutedEventHandler), typeof(BasePage));

        /// <summary>
        /// Holds every BasePage ever constructed, in construction order. Pages are added in the
        /// constructor and nothing here removes them, so the FirstOrDefault lookups below return
        /// the earliest matching page.
        /// </summary>
        private static readonly List<BasePage> AllPages = new List<BasePage>();

        /// <summary>
        /// Pages in the order they were visited, most recent last
        /// </summary>
        private static readonly List<PageNavigationPage> PageHistory = new List<PageNavigationPage>();

        /// <summary>
        /// Static, so the debug hotkey handler is attached to the main window once, by the first
        /// page constructed while MainWindow is set.
        /// </summary>
        private static bool HotkeyEventRegistered = false;

        public static void NavigateToStart()
        {
            // An existing installation that is Installed, or one that reports CanInstallUpdate,
            // leads to the reinstall options. Anything else starts a fresh install.
            var state = Quaretix.Installer.Utils.Core.Instance.CheckExistingVersion();
            if (state == Shared.V1.ExistingVersion.Installed || state.CanInstallUpdate)
                Navigate(PageNavigationPage.ExistingInstallation);
            else
                Navigate(PageNavigationPage.InstallStart);
        }

        protected bool ActivePage { get; private set; }
        /// <summary>
        /// Starts true, so a page that has just been constructed is not treated as CurrentPage
        /// until ShowPage clears the flag.
        /// </summary>
        private bool _disableEvents = true;

        protected BasePage(PageNavigationPage page, bool disableWindowClose = false, bool hideClosePrompt = false)
        {
            // An empty dictionary is used in design mode, so the style lookups below give null
            // there instead of loading the XAML file.
            ResourceDictionary animations = new ResourceDictionary();

            var isDesignTime = DesignerProperties.GetIsInDesignMode(this);
            if (!isDesignTime)
            {
                animations = new ResourceDictionary {Source = new Uri("/UI/Components/Animations.xaml", UriKind.RelativeOrAbsolute)};
            }

            NavigationPage = page;
            DisableWindowClose = disableWindowClose;
            HideWindowClosePrompt = hideClosePrompt;

            AllPages.Add(this);

            if (this is DialogPage)
            {
                Style = animations["DialogStyle"] as Style;
            }
            else
            {
                Style = animations["PageStyle"] as Style;
            }

            if (!isDesignTime)
            {
                // Pages start hidden at run time and become visible only through the Show event
                // and its style.
                Visibility = Visibility.Hidden;
            }

            if (!HotkeyEventRegistered && Application.Current.MainWindow != null)
            {
                Application.Current.MainWindow.KeyDown += BasePage_PreviewKeyDown;
                HotkeyEventRegistered = true;
            }
        }

        public static event EventHandler PageChanged;

        public event RoutedEventHandler Hide
        {
            add { this.AddHandler(HideEvent, value); }
            remove { this.RemoveHandler(HideEvent, value); }
        }

        public event RoutedEventHandler Show
        {
            add { this.AddHandler(ShowEvent, value); }
            remove { this.RemoveHandler(ShowEvent, value); }
        }

        [CanBeNull]
        public static BasePage CurrentPage
        {
            get
            {
                // A dialog shown over a page takes priority. Otherwise the first shown non-dialog
                // page is returned, and the result is null if nothing is shown.
                var page = AllPages.FirstOrDefault(p => !p._disableEvents && p is DialogPage);
                if (page == null)
                {
                    page = AllPages.FirstOrDefault(p => !p._disableEvents && !(p is DialogPage));
                }

                return page;
            }
        }

        public bool DisableWindowClose { get; }
        public bool HideWindowClosePrompt { get; }
        public PageNavigationPage NavigationPage { get; }

        [CanBeNull]
        public string GaScreen
        {
            get
            {
                if (!GaNavigationPageMap.ContainsKey(NavigationPage)) return null;
                return GaNavigationPageMap[NavigationPage];
            }
        }

        public virtual bool LastPage => false;

        public static void ShowPopup(Action<DialogHaveResultEventArgs> callback,
            Localization.Resource<string> header, Localization.Resource<string> content,
            DialogIcon icon = DialogIcon.Information, DialogButton buttons = DialogButton.Ok,
            [CanBeNull] Captions captions = null)
        {
            // Invoke is synchronous, so the popup is already visible when ShowPopup returns. The
            // ordinary page underneath is not hidden.
            Application.Current.Dispatcher?.Invoke(new Action(() =>
            {
                var page = AllPages.FirstOrDefault(p => p is DialogPage) as DialogPage;
                if (page == null) return;

                // Resets the enabled state left by an earlier popup before the new buttons are
                // applied.
                PopupSetButtonEnabled(DialogButton.YesNoOkCancel, true);
                page.Buttons = buttons;
                page.DialogContent = content.GetValue();
                page.Header = header.GetValue();
                // Each caption falls back to the localized default when captions is null or that
                // caption is null.
                page.OkButton.Content = captions?.Ok ?? Localization.Resources.OKString.GetValue();
                page.YesButton.Content = captions?.Yes ?? Localization.Resources.YesString.GetValue();
                page.NoButton.Content = captions?.No ?? Localization.Resources.NoString.GetValue();
                page.CancelButton.Content = captions?.Cancel ?? Localization.Resources.CancelString.GetValue();
                page.UserCallback = callback;
                // Removed again in HidePopup; taken off first so that a popup shown over another
                // still runs its callback once.
                page.DialogHaveResult -= PopupHaveResult;
                // Exactly one subscription remains, whatever the previous popup left behind.
                page.DialogHaveResult += PopupHaveResult;
                page.ShowPage();
                PageChanged?.Invoke(page, new EventArgs());
            }));
        }

        public static void PopupSetButtonEnabled(DialogButton button, bool enabled)
        {
            // These setters act on the single dialog page whether or not it is shown. Each flag
            // present in button is applied, so a combined value changes several buttons at once.
            Application.Current?.Dispatcher?.Invoke(new Action(() =>
            {
                var page = AllPages.FirstOrDefault(p => p is DialogPage) as DialogPage;
                if (page == null) return;

                if (button.HasFlag(DialogButton.Yes)) page.YesButton.IsEnabled = enabled;
                if (button.HasFlag(DialogButton.Cancel)) page.CancelButton.IsEnabled = enabled;
                if (button.HasFlag(DialogButton.No)) page.NoButton.IsEnabled = enabled;
                if (button.HasFlag(DialogButton.Ok)) page.OkButton.IsEnabled = enabled;
            }));
        }

        public static void PopupSetButtonText(DialogButton button, string text)
        {
            Application.Current?.Dispatcher?.Invoke(new Action(() =>
            {
                var page = AllPages.FirstOrDefault(p => p is DialogPage) as DialogPage;
                if (page == null) return;

                if (button.HasFlag(DialogButton.Yes)) page.YesButton.Content = text;
                if (button.HasFlag(DialogButton.Cancel)) page.CancelButton.Content = text;
                if (button.HasFlag(DialogButton.No)) page.NoButton.Content = text;
                if (button.HasFlag(DialogButton.Ok)) page.OkButton.Content = text;
            }));
        }

        /// <summary>
        /// The user callback runs before the popup is hidden. By setting DoNotCloseDialog, the
        /// callback keeps the dialog open and subscribed for another result.
        /// </summary>
        private static void PopupHaveResult(object sender, DialogHaveResultEventArgs e)
        {
            var page = sender as DialogPage;
            if (page == null) return;
            page.UserCallback?.Invoke(e);
            if (!e.DoNotCloseDialog) HidePopup();
        }

        public static void HidePopup()
        {
            Application.Current.Dispatcher?.Invoke(new Action(() =>
                {
                    var page = AllPages.FirstOrDefault(p => p is DialogPage) as DialogPage;
                    // Does nothing when no popup is shown, which is why Navigate and ShowErrorPage
                    // can call it unconditionally.
                    if (page == null || page._disableEvents) return;

                    page.DialogHaveResult -= PopupHaveResult;
                    page.HidePage();
                    // Reports the page beneath the popup, which may be null when no other page is
                    // shown.
                    PageChanged?.Invoke(CurrentPage, new EventArgs());
                }
            ));
        }

        public static void Navigate(PageNavigationPage page)
        {
            Application.Current?.Dispatcher?.Invoke(new Action(() =>
            {
                // The popup closes even when the checks below then refuse the navigation.
                HidePopup();

                // Once a fatal error page is current, no navigation leaves it.
                if ((CurrentPage as ErrorPageBase)?.FatalError ?? false) return;

                if (CurrentPage?._disableEvents ?? false) return;

                // Takes the first registered page with that value. When none matches, nothing else
                // changes. When the target is already current, it is hidden and shown again and
                // appended to history a second time.
                var show = AllPages.FirstOrDefault(p => p.NavigationPage == page);
                if (show == null) return;
                CurrentPage?.HidePage();
                show.ShowPage();
                PageChanged?.Invoke(show, new EventArgs());
            }));
        }

        /// <summary>
        /// Counts back from the latest entry. With history [A, B, C], steps 1 gives index 3 - 1 - 1
        /// = 1, which is B. Steps 2 gives A, and steps 3 or any value below 1 gives null.
        /// </summary>
        public static PageNavigationPage? PreviousPage(int steps = 1)
        {
            if (steps <= 0)
                return null;
            if (PageHistory.Count - steps - 1 < 0)
                return null;
            return PageHistory[PageHistory.Count - steps - 1];
        }

        public static void ShowErrorPage(Shared.V1.Error error, bool? overrideFatal = null, [CanBeNull] string description = null,
            [CanBeNull] Action<ErrorPageBase.ErrorPageResult> callback = null)
        {
            // BeginInvoke queues the work, so ShowErrorPage returns before the error page is
            // shown.
            Application.Current?.Dispatcher?.BeginInvoke(new Action(() =>
            {
                if ((CurrentPage as ErrorPageBase)?.FatalError ?? false) return;

                // Errors.OK is not an error to display, so it is ignored.
                if (error == Errors.OK) return;

                // A popup is closed first, so that CurrentPage below is the page beneath it.
                HidePopup();

                // Always targets the ErrorPageNew instance. Its content is updated even if it is
                // already current, in which case it is not re-shown and no history entry is added.
                var page = AllPages?.FirstOrDefault(f => f is ErrorPageNew) as ErrorPageBase;
                page?.SetError(error, overrideFatal, callback);
                if (CurrentPage != page)
                {
                    CurrentPage?.HidePage();
                    page?.ShowPage();
                    PageChanged?.Invoke(page, new EventArgs());
                }
            }));
        }

        public void HidePage()
        {
            // The Hide event is raised while _disableEvents is still false, so Hide handlers still
            // see this page as CurrentPage.
            ActivePage = false;
            RaiseEvent(new RoutedEventArgs(HideEvent));
            _disableEvents = true;
            IsEnabled = false;
        }

        public virtual void OnWindowClose() { }

        public void ShowPage()
        {
            // Dialog pages are kept out of history, so PreviousPage skips popups.
            if (NavigationPage != PageNavigationPage.Dialog)
            {
                PageHistory.Add(NavigationPage);
            }

            ActivePage = true;
            // The Show event is raised before _disableEvents is cleared, so Show handlers do not
            // yet see this page as CurrentPage.
            RaiseEvent(new RoutedEventArgs(ShowEvent));
            _disableEvents = false;
            IsEnabled = true;
        }

        /// <summary>
        /// Has no effect when the main window does not implement IForceCloseWindow.
        /// </summary>
        protected void Close()
        {
            (Application.Current.MainWindow as IForceCloseWindow)?.Close(true);
        }

        private void BasePage_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Active only when the Debug command-line flag is set.
            if (!CommandLineArgsBase.Debug) return;

            if (Keyboard.IsKeyDown(Key.LeftShift) && Keyboard.IsKeyDown(Key.S))
            {
                // Shift+S requests the Invalid page. If no page is registered with that value, the
                // only effect is closing any open popup.
                Navigate(PageNavigationPage.Invalid);
            }
        }

    }

    #endregion

    #region ErrorPageBase

    public abstract class ErrorPageBase : BasePage
    {
        public enum ErrorPageButtons
        {
            Continue,
            Close,
            Reboot
        }

        /// <summary>
        /// Handled is read by error pages after the callback returns. On ErrorPageNew, setting it
        /// from a Close callback keeps the window open.
        /// </summary>
        public class ErrorPageResult
        {
            public ErrorPageButtons Button { get; set; }

            public bool Handled { get; set; }
        }

        protected ErrorPageBase(PageNavigationPage page, bool disableWindowClose = false, bool hideClosePrompt = false)
            : base(page, disableWindowClose, hideClosePrompt)
        {
        }
        
        protected class SupportRequest
        {
            public string InstallerGuid { get; set; }
            public string SystemBits { get; set; }
            public string Language { get; set; }
            public int ErrorNumber { get; set; }
            public string ErrorName { get; set; }
            public string ErrorDescription { get; set; }
            public string Email { get; set; }
        }

        public abstract Shared.V1.Error Error { get; protected set; }
        /// <summary>
        /// BasePage reads this on the current page to block navigation and later error pages while
        /// it is true.
        /// </summary>
        public abstract bool FatalError { get; protected set; }

        public abstract void SetError(Shared.V1.Error error, bool? overrideFatal, [CanBeNull] Action<ErrorPageResult> callback = null);
    }

    #endregion
}
