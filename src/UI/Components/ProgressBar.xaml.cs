/*
 * Code-behind for a resource dictionary that runs a sliding bar. Whenever the animation canvas
 * resizes, its first child rectangle is resized, and the rectangle's left-margin animation is
 * rebuilt for the new width.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using Quaretix.Installer.UI.Utils.Animations;
using Point = System.Windows.Point;

namespace Quaretix.Installer.UI.Components {
    /// <summary>
    /// Interaction logic for ProgressBar.xaml
    /// </summary>
    public partial class ProgressBar : ResourceDictionary {
        private void PART_AnimationCanvas_SizeChanged(object sender, SizeChangedEventArgs e) {
            var canvas = sender as Canvas;
            if(canvas == null || canvas.Children.Count == 0) { return; }

            // The bar is a fifth of the canvas width and travels a tenth of that width beyond each
            // edge. For a 500-wide canvas, the 100-wide bar slides from a left margin of -150 to
            // 550 once per second, repeating forever.
            double width = canvas.ActualWidth/5d;
            double scaleSpace = canvas.ActualWidth/10d;

            var bar = canvas.Children[0] as Rectangle;

            if (bar != null) {
                bar.Width = width;
                bar.BeginAnimation(FrameworkElement.MarginProperty, null);

                var animation = new Utils.Animations.ThicknessAnimation {
                    From = new Thickness(-width - scaleSpace, 0, 0, 0),
                    To = new Thickness(canvas.ActualWidth + scaleSpace, 0, 0, 0),
                    Duration = new Duration(new TimeSpan(0, 0, 1)), 
                    FillBehavior = FillBehavior.HoldEnd,
                    RepeatBehavior = RepeatBehavior.Forever
                };
                
                bar.BeginAnimation(FrameworkElement.MarginProperty, animation);
            }
        }
    }
}
