using System.Windows;
using System.Windows.Media.Animation;

namespace Quaretix.Installer.UI.Utils.DotNet35
{
    /// <summary>
    /// Provides a simple animation mechanism to tween the Thickness property on a target Framework element.
    /// </summary>
    internal class ThicknessAnimation<T> : ThicknessAnimationBase
        where T : IEaseFunction, new()
    {
        /// <summary>
        /// The ease function type is chosen by the generic argument.
        /// </summary>
        T EaseFunctionInstance = new T();

        /// <summary>
        /// Identifies the From dependency property.
        /// </summary>
        public static readonly DependencyProperty FromProperty =
            DependencyProperty.Register("From", typeof(Thickness), typeof(ThicknessAnimation<T>));

        /// <summary>
        /// Gets or sets the starting Thickness of the animation.
        /// </summary>
        public Thickness From
        {
            get { return (Thickness)GetValue(FromProperty); }
            set { SetValue(FromProperty, value); }
        }

        /// <summary>
        /// Identifies the To dependency property.
        /// </summary>
        public static readonly DependencyProperty ToProperty =
            DependencyProperty.Register("To", typeof(Thickness), typeof(ThicknessAnimation<T>));

        /// <summary>
        /// Gets or sets the ending Thickness of the animation.
        /// </summary>
        public Thickness To
        {
            get { return (Thickness)GetValue(ToProperty); }
            set { SetValue(ToProperty, value); }
        }

        /// <summary>
        /// Moves each side from From to To along the ease function of the clock's progress.
        /// </summary>
        protected override Thickness GetCurrentValueCore(Thickness defaultOriginValue, Thickness defaultDestinationValue, AnimationClock animationClock)
        {
            double progress = EaseFunctionInstance.Function(animationClock.CurrentProgress ?? 0);
            return new Thickness(From.Left + (To.Left - From.Left) * progress,
                                 From.Top + (To.Top - From.Top) * progress,
                                 From.Right + (To.Right - From.Right) * progress,
                                 From.Bottom + (To.Bottom - From.Bottom) * progress);
        }

        /// <summary>
        /// This must return the same closed type, otherwise WPF clones of the animation would lose
        /// their easing.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new ThicknessAnimation<T>();
        }
    }
}
