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
        T EaseFunctionInstance;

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
        /// This must return the same closed type, otherwise WPF clones of the animation would lose
        /// their easing.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new ThicknessAnimation<T>();
        }
    }
}
