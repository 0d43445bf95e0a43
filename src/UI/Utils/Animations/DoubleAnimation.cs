/*
 * Fixes the generic double tween to the circular ease-out curve.
 */
using System.Windows;
using System.Windows.Media.Animation;
using Quaretix.Installer.UI.Utils.DotNet35;

namespace Quaretix.Installer.UI.Utils.Animations
{
    class DoubleAnimation : DotNet35.DoubleAnimation<CircleEaseOut>
    {
    }
}
