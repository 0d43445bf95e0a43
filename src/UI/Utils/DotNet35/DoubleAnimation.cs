using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace Quaretix.Installer.UI.Utils.DotNet35
{
    /// <summary>
    /// Provides a simple animation mechanism to tween the Double property of a target UI element.
    /// </summary>
    internal class DoubleAnimation<T> : DoubleAnimationBase
        where T : IEaseFunction, new()
    {
        /// <summary>
        /// The ease instance is created through the new() constraint.
        /// </summary>
        T EaseFunctionInstance = new T();

        /// <summary>
        /// Gets the last animated value.
        /// </summary>
        public double LastAnimatedValue { get; private set; }

        /// <summary>
        /// Identifies the From dependency property.
        /// </summary>
        public static readonly DependencyProperty FromProperty =
            DependencyProperty.Register("From", typeof(double), typeof(DoubleAnimation<T>));

        /// <summary>
        /// Gets or sets the starting value of the animation.
        /// </summary>
        public double From
        {
            get { return (double)GetValue(FromProperty); }
            set { SetValue(FromProperty, value); }
        }

        /// <summary>
        /// Identifies the To dependency property.
        /// </summary>
        public static readonly DependencyProperty ToProperty =
            DependencyProperty.Register("To", typeof(double), typeof(DoubleAnimation<T>));

        /// <summary>
        /// Gets or sets the ending value of the animation.
        /// </summary>
        public double To
        {
            get { return (double)GetValue(ToProperty); }
            set { SetValue(ToProperty, value); }
        }

        /// <summary>
        /// Moves from From to To along the ease function of the clock's progress.
        /// </summary>
        protected override double GetCurrentValueCore(double defaultOriginValue, double defaultDestinationValue, AnimationClock animationClock)
        {
            double progress = EaseFunctionInstance.Function(animationClock.CurrentProgress ?? 0);
            LastAnimatedValue = From + (To - From) * progress;
            return LastAnimatedValue;
        }

        /// <summary>
        /// Freezable cloning requires a fresh instance of the exact closed generic type.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new DoubleAnimation<T>();
        }
    }
}
