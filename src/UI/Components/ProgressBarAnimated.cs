/*
 * Progress bar that shows changes to Value as timed animations. SetValue throttles frequent small
 * updates. The ValueChanged handler turns each accepted change into a DoubleAnimation from the
 * previous value to the new one. IsAnimating and ChangeValueImmediately are shared flags: they
 * stop a change from starting a second animation, and they keep the snap back to the current
 * position from being animated.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls.Primitives;
using Quaretix.Installer.UI.Utils;
using Quaretix.Installer.UI.Utils.Animations;
using FillBehavior = System.Windows.Media.Animation.FillBehavior;

namespace Quaretix.Installer.UI.Components {
    public class ProgressBarAnimated : System.Windows.Controls.ProgressBar {

        private readonly object _valueLocker = new object();
        private readonly object _animationLocker = new object();

        private DateTime _lastChange = DateTime.MinValue;
        private readonly TimeSpan _valueUpdateTimeout = TimeSpan.FromMilliseconds(500);

        private DoubleAnimation _doubleAnimation;
        private double _lastValue;

        public bool IsAnimating { get; private set; }
        public bool ChangeValueImmediately { get; private set; }

        public void SetValue(double value) {
            lock (_valueLocker) {
                // An update is dropped only when all three conditions hold: less than 500 ms has
                // passed since the last accepted update, the value is not at Minimum or Maximum,
                // and it is less than 10 away from _lastValue. Updates at either endpoint always
                // pass.
                if (DateTime.UtcNow - _lastChange < _valueUpdateTimeout && 
                    !(Math.Abs(value - Maximum) < 0.001) && !(Math.Abs(value - Minimum) < 0.001) &&
                    Math.Abs(value - _lastValue) < 10) { 
                    return; 
                }

                // While an animation runs, Value reads the animated value, so _lastValue records
                // the bar's visible position.
                _lastValue = Value;
                _lastChange = DateTime.UtcNow;

                if (IsAnimating) {
                    this.BeginAnimation(RangeBase.ValueProperty, null);
                    _doubleAnimation.Completed -= DoubleAnimationOnCompleted;
                    _doubleAnimation = null;
                    IsAnimating = false;
                
                    // The flag makes the handler skip the snap to the current position, and the
                    // assignment that follows starts a fresh animation from there to the new
                    // value.
                    ChangeValueImmediately = true;
                    Value = _lastValue;
                    ChangeValueImmediately = false;
                    Value = value;
                    return;
                }

                Value = value;
            }
        }

        public ProgressBarAnimated() {
            ValueChanged += (sender, e) => {
                lock (_animationLocker) {
                    if (ChangeValueImmediately) { return; }
                    if (IsAnimating) { return; }

                    IsAnimating = true;

                    _doubleAnimation =
                        new DoubleAnimation {
                            FillBehavior = FillBehavior.Stop,
                            From = _lastValue,
                            To = e.NewValue,
                            Name = "Animation" + new Random().Next() + "_" + e.NewValue.ToString(CultureInfo.InvariantCulture).Replace('.', '_')
                        };

                    // Targets at either endpoint always take 1 second. For any other target, the
                    // size of the step is passed to Remap with the range Minimum to Maximum and
                    // the values 10 and 0.5, and the result is used as seconds.
                    var time = Math.Abs(_lastValue - e.NewValue).Remap(Minimum, Maximum, 10, 0.5);
                    _doubleAnimation.Duration = new Duration(TimeSpan.FromSeconds(Math.Abs(e.NewValue - Maximum) < 0.001 || Math.Abs(e.NewValue - Minimum) < 0.001 ? 1 : time));
                    _doubleAnimation.Completed += DoubleAnimationOnCompleted;

                    var pb = (ProgressBarAnimated) sender;

                    pb.BeginAnimation(RangeBase.ValueProperty, null);
                    pb.BeginAnimation(RangeBase.ValueProperty, _doubleAnimation);

                    e.Handled = true;
                }
            };
        }

        private void DoubleAnimationOnCompleted(object sender, EventArgs e) {
            IsAnimating = false;
        }
    }
}
