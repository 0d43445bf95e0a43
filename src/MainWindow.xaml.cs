using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Quaretix.Installer.Components;
using Quaretix.Installer.Extensions;
using Quaretix.Installer.Localization;
using Quaretix.Installer.Pages;
using Quaretix.Installer.UI.Components;
using static Quaretix.Installer.UI.Components.Dialog;
using Quaretix.Installer.UI.Pages;
using Quaretix.Installer.Utils;
using DpiAwareWindow = Quaretix.Installer.UI.Components.DpiAwareWindow;

namespace Quaretix.Installer
{
    /// <summary>
    /// Interakční logika pro MainWindow.xaml
    /// </summary>
    public partial class MainWindow : DpiAwareWindow, IDialogWindow, IForceCloseWindow
    {
        private bool _showingClosePrompt;
        private bool _forceCloseWindow;
        private static MainWindow? Instance;

        public void InitPages()
        {
            Pages.AddRange(new BasePage[] {
                // First in the list is drawn on top: the dialog overlays every other page.
                new DialogPage(),
                new InitializationPage(),
                new ErrorPageNew(),
                new ErrorPage(),
                new PageSelectorPage(),

                new InstallStartPage(),
                new EulaPage(),

                new SettingsPage(),
                new InstallPage(),
                new InstallDonePage(),

                new ExistingInstallationPage(),
                new ChangeLocalizationPage(),

                new UninstallSettingsPage(),
                new UninstallPage(),
                new UninstallDonePage()
            });
        }

        /// <summary>
        /// Field initializers run before the constructor body, so the list already exists when
        /// InitPages adds to it.
        /// </summary>
        protected readonly List<BasePage> Pages = new List<BasePage>();

        public MainWindow()
        {
            // A second construction throws; callers should use GetInstance, which reuses the
            // stored window.
            if (Instance != null)
            {
                throw new Exception("MainWindow can be created only once.");
            }

            Instance = this;

            InitializeComponent();

            InitPages();

            if (Pages != null && !DesignerProperties.GetIsInDesignMode(this))
            {
                foreach (var page in Pages)
                {
                    System.Windows.Controls.Grid.SetRow(page, 3);
                    // Each page is inserted at index 2, which pushes the pages added before it
                    // further back. The first page in the list therefore ends last among the
                    // children and renders on top. This needs the grid to hold at least two
                    // children already, and those stay in front of the pages.
                    ContentGrid?.Children?.Insert(2, page);
                }
            }

            // The subscription is static, so this window reacts to page changes raised by any
            // BasePage. A sender that is not a page enables the button.
            BasePage.PageChanged += (sender, e) =>
            {
                var disableClose = (sender as BasePage)?.DisableWindowClose ?? false;
                
                ButtonClose.IsEnabled = !disableClose;
            };
            
            // Using KeyDown event catched by WPF window, because window's hotkey is disabled during closing message box
            // and new found messagebox opening, even setting MessageBoxOptions.RightAlign does not helped to deal with this 
            KeyDown += OnKeyDown;
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            // Only the left-hand modifiers are checked, so right Ctrl, Alt or Shift do not trigger
            // it.
            if (Keyboard.IsKeyDown(Key.LeftCtrl)
                && Keyboard.IsKeyDown(Key.LeftAlt) && Keyboard.IsKeyDown(Key.LeftShift) && Keyboard.IsKeyDown(Key.I))
            {
                Dialog.Show(d => { }, "Easter egg \uD83E\uDD5A", string.Format("Installer GUID: {0}", Core.Instance?.GetCurrentGuid()),
                    DialogIcon.Information,
                    DialogButton.Ok);
                
                // Without a Core instance, the clipboard receives an empty string.
                Clipboard.SetText(Core.Instance?.GetCurrentGuid().ToString() ?? "");
            }
        }

        private void ButtonMinimize_Click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        public static MainWindow GetInstance()
        {
            if (Instance == null)
            {
                Instance = new MainWindow();
            }

            return Instance;
        }

        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {

            // With no current page the prompt is shown, because the null check falls back to
            // false.
            if (!(BasePage.CurrentPage?.HideWindowClosePrompt ?? false))
            {
                ShowClosePrompt();
                return;
            }

            Close(true);
        }

        /// <summary>
        /// Hides nothing: this is an overload next to Window.Close(). The flag is read by
        /// Window_Closing to bypass every check, and any exception from base.Close is swallowed.
        /// </summary>
        public new void Close(bool Force)
        {
            _forceCloseWindow = Force;
            try
            {
                base.Close();
            }
            catch { }
        }

        private void ShowClosePrompt()
        {
            Dialog.Show(e => 
            {
                // Cleared before closing so that Window_Closing does not cancel the close because
                // a prompt is still marked open.
                _showingClosePrompt = false;

                if (e.Result == DialogButton.Yes)
                {
                    Close();
                }
            },
            Localization.Resources.ExitAreYouSureHeadString, Localization.Resources.ExitAreYouSureString,
            DialogIcon.Question, 
            DialogButton.YesNo,
            new Dialog.Captions() { Yes = Localization.Resources.ExitString, No = Localization.Resources.ContinueString});

            // Set after Show, so any close request made while the prompt is open, such as Alt+F4,
            // is cancelled.
            _showingClosePrompt = true;

        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // The checks run in this order: forced, page-blocked, prompt already open, no dialog
            // shown and prompt not hidden. A page that blocks closing cancels a non-forced request
            // even when a dialog is visible. When another dialog is already in the presenter, the
            // close goes ahead without a prompt.
            if (_forceCloseWindow)
            {
                BasePage.CurrentPage?.OnWindowClose();
                return;
            }

            if (BasePage.CurrentPage?.DisableWindowClose ?? false)
            {
                e.Cancel = true;
                return;
            }

            if (_showingClosePrompt)
            {
                e.Cancel = true;
                return;
            }

            if (DialogPresenter?.Content == null)
            {
                if (!(BasePage.CurrentPage?.HideWindowClosePrompt ?? false))
                {
                    ShowClosePrompt();
                    e.Cancel = true;
                    return;
                }
            }

            BasePage.CurrentPage?.OnWindowClose();
        }

        private void ButtonAbout_Click(object sender, RoutedEventArgs e)
        {
            Dialog.Show(d => { }, Localization.Resources.AboutString, new AboutDialogContent(), DialogIcon.Information,
                DialogButton.Ok);
        }

        /// <summary>
        /// The dialog component calls this through IDialogWindow. Non-null presenter content is
        /// what lets Window_Closing skip the exit prompt.
        /// </summary>
        public void SetDialog(Dialog control)
        {
            if (DialogPresenter != null)
            {
                DialogPresenter.Content = control;
            }
        }
    }
}
