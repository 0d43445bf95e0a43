/*
 * Extends the WPF grid with a Disabled flag that drives storyboard animations. The static
 * constructor registers the property and two bubbling routed events. Each instance's constructor
 * attaches event triggers that start the DisableAnimation or EnableAnimation storyboard when those
 * events arrive. Changing Disabled runs DisabledChanged, which sets or clears a blur effect and
 * raises the matching event, so the storyboards are started through the triggers and not called
 * directly.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;

namespace Quaretix.Installer.UI.Components {
    /// <summary>
    /// Grid with support for disabled state
    /// </summary>
    public class Grid : System.Windows.Controls.Grid {
        public static readonly DependencyProperty DisabledProperty;

        public static readonly RoutedEvent OnDisableEvent;

        public static readonly RoutedEvent OnEnableEvent;

        public Grid() {
            // In design mode the dictionary stays empty, so both storyboard lookups below yield
            // null.
            ResourceDictionary resourceDictionary = new ResourceDictionary();
            bool inDesignMode = DesignerProperties.GetIsInDesignMode(this);
            if (!inDesignMode) {
                resourceDictionary = new ResourceDictionary {
                    Source = new Uri("/UI/Components/Animations.xaml", UriKind.RelativeOrAbsolute)
                };
            }
            var onDisable = new EventTrigger(OnDisableEvent);
            onDisable.Actions.Add(new BeginStoryboard() {
                Storyboard = resourceDictionary["DisableAnimation"] as Storyboard
            });
            var onEnable = new EventTrigger(OnEnableEvent);
            onEnable.Actions.Add(new BeginStoryboard() {
                Storyboard = resourceDictionary["EnableAnimation"] as Storyboard
            });

            // These triggers fire on the routed events that reach this element and start the
            // matching storyboard from the loaded dictionary.
            Triggers.Add(onDisable);
            Triggers.Add(onEnable);
        }

        public event RoutedEventHandler OnDisable {
            add { AddHandler(OnDisableEvent, value); }
            remove { RemoveHandler(OnDisableEvent, value); }
        }

        public event RoutedEventHandler OnEnable {
            add { AddHandler(OnEnableEvent, value); }
            remove { RemoveHandler(OnEnableEvent, value); }
        }

        public bool Disabled {
            get { return (bool) GetValue(DisabledProperty); }
            set { SetValue(DisabledProperty, value); }
        }

        /// <summary>
        /// The metadata gives no default, so Disabled starts false, and DisabledChanged runs only
        /// when the value actually changes.
        /// </summary>
        static Grid() {
            DisabledProperty = DependencyProperty.Register(
                "Disabled", 
                typeof(bool), 
                typeof(Grid),
                new FrameworkPropertyMetadata(DisabledChanged));


            OnDisableEvent = EventManager.RegisterRoutedEvent("OnDisable", RoutingStrategy.Bubble,
                typeof (RoutedEventHandler), typeof (Grid));

            OnEnableEvent = EventManager.RegisterRoutedEvent("OnEnable", RoutingStrategy.Bubble,
                typeof(RoutedEventHandler), typeof(Grid));
        }

        private static void DisabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            var This = d as Grid;
            if (This == null) {
                return;
            }

            // Disabling attaches a quality blur with radius 0 before raising OnDisable, so the
            // effect is present when the disable storyboard starts. Enabling raises OnEnable first
            // and then removes the effect.
            if ((bool) e.NewValue) {
                This.Effect = new BlurEffect {
                    Radius = 0,
                    RenderingBias = RenderingBias.Quality
                };
                This.RaiseEvent(new RoutedEventArgs(OnDisableEvent));
                return;
            }

            This.RaiseEvent(new RoutedEventArgs(OnEnableEvent));

            This.Dispatcher.Invoke((Action) (() => This.Effect = null));
        }
    }
}
