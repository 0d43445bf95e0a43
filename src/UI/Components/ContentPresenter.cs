/*
 * Content presenter that drops its content as soon as it is collapsed, and exposes the bubbling
 * Show and Hide routed events as ordinary CLR events.
 */
using System.Windows;

namespace Quaretix.Installer.UI.Components
{
    public class ContentPresenter : System.Windows.Controls.ContentPresenter
    {
        public static readonly RoutedEvent ShowEvent
            = EventManager.RegisterRoutedEvent("Show", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof (ContentPresenter));

        public static readonly RoutedEvent HideEvent
            = EventManager.RegisterRoutedEvent("Hide", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ContentPresenter));

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            // Only Collapsed clears the content; Hidden keeps it. Once collapsed, the presenter
            // needs new content before it can show anything again.
            if (e.Property == VisibilityProperty && (Visibility) e.NewValue == Visibility.Collapsed)
            {
                Content = null;
            }
        }

        /// <summary>
        /// The accessors go through AddHandler and RemoveHandler, so handlers attached here and
        /// handlers added for ShowEvent directly share one list.
        /// </summary>
        public event RoutedEventHandler Show
        {
            add { AddHandler(ShowEvent, value); }
            remove { RemoveHandler(ShowEvent, value); }
        }

        public event RoutedEventHandler Hide
        {
            add { AddHandler(HideEvent, value); }
            remove { RemoveHandler(HideEvent, value); }
        }
    }
}
