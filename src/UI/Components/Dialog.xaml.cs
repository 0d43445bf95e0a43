/*
 * Dialog control that the main window displays through IDialogWindow.SetDialog. Show builds an
 * instance on the dispatcher thread and passes it to the main window. When a button is clicked,
 * the result goes to a callback, and the dialog is then cleared unless the callback asked to keep
 * it. ShowModal wraps Show with a wait handle so the caller gets the clicked button as a return
 * value. Hide clears whatever dialog is shown.
 */
using Quaretix.Installer.Localization;

namespace Quaretix.Installer.UI.Components
{
    using System;
    using System.Threading;
    using System.Windows;

    /// <summary>
    /// Логика взаимодействия для Dialog.xaml
    /// </summary>
    public partial class Dialog
    {
        /// <summary>
        /// Carries the clicked button to the callback. The callback may set DoNotCloseDialog to
        /// true to keep the dialog on screen after it returns.
        /// </summary>
        public class DialogHaveResultEventArgs : EventArgs
        {
            public DialogHaveResultEventArgs(DialogButton buttons)
            {
                Result = buttons;
            }

            public DialogButton Result { get; }
            public bool DoNotCloseDialog { get; set; } = false;
        }

        private static readonly DependencyProperty ButtonsProperty = DependencyProperty.Register("Buttons", typeof(DialogButton), typeof(Dialog), new FrameworkPropertyMetadata(DialogButton.Ok));
        public Components.DialogButton Buttons
        {
            get { return (DialogButton)GetValue(ButtonsProperty); }
            set { SetValue(ButtonsProperty, value); }
        }

        private static readonly DependencyProperty HeaderProperty = DependencyProperty.Register("Header", typeof(object), typeof(Dialog), new FrameworkPropertyMetadata("Header"));
        public object Header
        {
            get { return GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        private static readonly DependencyProperty DialogContentProperty = DependencyProperty.Register("DialogContent", typeof(object), typeof(Dialog), new FrameworkPropertyMetadata("Text"));

        public object DialogContent
        {
            get { return GetValue(DialogContentProperty); }
            set { SetValue(DialogContentProperty, value); }
        }

        private static readonly DependencyProperty IconProperty = DependencyProperty.Register("Icon", typeof(DialogIcon), typeof(Dialog), new FrameworkPropertyMetadata(DialogIcon.None));
        public DialogIcon Icon
        {
            get { return (DialogIcon)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        /// <summary>
        /// Room reserved beside the content for the icon. Show sets it to zero when no icon is
        /// shown.
        /// </summary>
        private static readonly DependencyProperty ContentMarginProperty = DependencyProperty.Register("ContentMargin", typeof(GridLength), typeof(Dialog), new FrameworkPropertyMetadata(new GridLength(55)));
        public GridLength ContentMargin
        {
            get { return (GridLength)GetValue(ContentMarginProperty); }
            set { SetValue(ContentMarginProperty, value); }
        }

        public event EventHandler<DialogHaveResultEventArgs> DialogHaveResult;

        public Dialog()
        {
            InitializeComponent();
            // With the dialog as its own data context, bindings without an explicit source resolve
            // against the properties above.
            DataContext = this;
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            // Each button handler raises DialogHaveResult with its own button value. With no
            // subscriber, a click does nothing.
            DialogHaveResult?.Invoke(this, new DialogHaveResultEventArgs(DialogButton.Ok));
        }

        private void Yes_Click(object sender, RoutedEventArgs e)
        {
            DialogHaveResult?.Invoke(this, new DialogHaveResultEventArgs(DialogButton.Yes));
        }

        private void No_Click(object sender, RoutedEventArgs e)
        {
            DialogHaveResult?.Invoke(this, new DialogHaveResultEventArgs(DialogButton.No));
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogHaveResult?.Invoke(this, new DialogHaveResultEventArgs(DialogButton.Cancel));
        }

        /// <summary>
        /// Dispatcher.Invoke builds the dialog synchronously on the UI thread, so Show returns only
        /// after the dialog has been handed to the main window. The callback runs later, on the UI
        /// thread, when a button is clicked.
        /// </summary>
        public static void Show(Action<DialogHaveResultEventArgs> callback, object header, object content, DialogIcon icon = DialogIcon.Information, DialogButton buttons = DialogButton.Ok, [JetBrains.Annotations.CanBeNull] Captions captions = null)
        {
            var Content = content;
            var Header = header;

            // Resource<string> arguments are resolved to text on the calling thread before
            // switching to the dispatcher. Any other value is passed through unchanged.
            if (content is Resource<string> resourceContent)
                Content = resourceContent.GetValue();
            if (header is Resource<string> resourceHeader)
                Header = resourceHeader.GetValue();

            Application.Current.Dispatcher?.Invoke(() =>
            {
                var instance = new Dialog {Icon = icon, Buttons = buttons, Header = Header, DialogContent = Content};

                // Without an icon, the default 55-unit margin reserved for it is removed.
                if (icon == DialogIcon.None)
                    instance.ContentMargin = new GridLength(0);

                // A Captions object replaces the text of all four buttons at once, so any caption
                // left null clears that button's text.
                if (captions != null)
                {
                    instance.OkButton.Content = captions.Ok;
                    instance.YesButton.Content = captions.Yes;
                    instance.NoButton.Content = captions.No;
                    instance.CancelButton.Content = captions.Cancel;
                }

                instance.DialogHaveResult += (sender, e) =>
                {
                    callback?.Invoke(e);
                    // Closing comes after the callback so the callback can read the result and set
                    // DoNotCloseDialog first.
                    if (!e.DoNotCloseDialog)
                        (Application.Current?.MainWindow as IDialogWindow)?.SetDialog(null);
                };

                (Application.Current?.MainWindow as IDialogWindow)?.SetDialog(instance);
            });
        }

        public class Captions
        {
            public string Ok { get; set; }
            public string Yes { get; set; }
            public string No { get; set; }
            public string Cancel { get; set; }
        }

        /// <summary>
        /// Blocks the calling thread until a button is clicked, then returns that button. The click
        /// is handled on the dispatcher thread, so that thread must stay free to run while this one
        /// waits.
        /// </summary>
        public static DialogButton ShowModal(object header, object content, DialogIcon icon = DialogIcon.Information, DialogButton buttons = DialogButton.Ok, [JetBrains.Annotations.CanBeNull] Captions captions = null)
        {
            DialogHaveResultEventArgs Result = null;
            var DialogHaveResult = new AutoResetEvent(false);

            Show((eventArgs) =>
            {
                Result = eventArgs;
                DialogHaveResult.Set();
            }, header, content, icon, buttons, captions);
            DialogHaveResult.WaitOne();
            DialogHaveResult.Dispose();

            // Result holds the event args captured by the callback. Its own Result property is the
            // clicked button.
            return Result.Result;
        }

        /// <summary>
        /// Removes any shown dialog without raising DialogHaveResult, so a callback registered
        /// through Show is not invoked.
        /// </summary>
        public static void Hide()
        {
            Application.Current.Dispatcher?.Invoke(() =>
            {
                (Application.Current.MainWindow as IDialogWindow)?.SetDialog(null);
            });
        }
    }
}
