/*
 * Wraps an email entry with a send button. The bound Email string is held in a dependency
 * property. Clicking the button raises the bubbling Send routed event from this control so a
 * parent can react. IsEmailValid checks the current text through ValidEmailConverter.
 */
using System;
using System.Globalization;
using System.Windows;
using Quaretix.Installer.UI.Converters;
using Quaretix.Installer.UI.Utils.Animations;

namespace Quaretix.Installer.UI.Components {
    /// <summary>
    /// Interaction logic for EmailBox.xaml
    /// </summary>
    public partial class EmailBox  {

        #region Properties

        public static readonly DependencyProperty EmailProperty = DependencyProperty.Register(
            "Email", typeof(string), typeof(EmailBox));

        public string Email {
            get { return (string)GetValue(EmailProperty); }
            set { SetValue(EmailProperty, value); }
        }

        #endregion Properties

        #region Events

        public event RoutedEventHandler Send {
            add { AddHandler(SendEvent, value); }
            remove { RemoveHandler(SendEvent, value); }
        }

        // ReSharper disable once InconsistentNaming
        public static readonly RoutedEvent SendEvent = EventManager.RegisterRoutedEvent(
        "Send", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(EmailBox));

        #endregion Events

        #region Constructors

        public EmailBox() {
            InitializeComponent();
        }

        #endregion Constructors

        /// <summary>
        /// The event is raised with this control as its source, and because it bubbles, any
        /// ancestor can handle it through the Send event.
        /// </summary>
        private void EmailButton_Click(object sender, RoutedEventArgs e) {
            RaiseEvent(new RoutedEventArgs(SendEvent, this));
        }

        /// <summary>
        /// Runs the converter directly on Email, and a null result from the converter is read as
        /// invalid.
        /// </summary>
        public bool IsEmailValid() {
            return (bool) (new ValidEmailConverter().Convert(Email, typeof (bool), null, CultureInfo.CurrentUICulture) ?? false);
        }
    }
}
