/*
 * Fixes the generic thickness animation's easing type to CircleEaseOut.
 */
using Quaretix.Installer.UI.Utils.DotNet35;

namespace Quaretix.Installer.UI.Utils.Animations
{
    internal class ThicknessAnimation : ThicknessAnimation<CircleEaseOut>
    {
    }
}
