/*
 * Converts between the UI component dialog enums and the shared event-handler enums. The three
 * casts carry numeric values across unchanged, while ToBalloonIcon maps by case.
 */
using System.Windows;
using Quaretix.Installer.Shared.V1;
using Quaretix.Installer.Shared.V1.EventHandlers;
using Quaretix.Installer.UI.Components;
using DialogButton = Quaretix.Installer.Shared.V1.EventHandlers.DialogButton;

namespace Quaretix.Installer.UI.Utils
{
    internal static class Helpers
    {
        /// <summary>
        /// Because of the alias above, an unqualified DialogButton is the shared type, so the
        /// component type is written as Components.DialogButton.
        /// </summary>
        public static DialogButton FromButton(this Components.DialogButton button)
        {
            return (DialogButton)button;
        }

        public static DialogIcon ToIcon(this DialogType type)
        {
            return (DialogIcon) type;
        }

        public static Components.DialogButton ToButton(this DialogButton button)
        {
            return (Components.DialogButton)button;
        }

        public static BalloonIcon ToBalloonIcon(this DialogType type)
        {
            switch (type)
            {
                case DialogType.Error:
                    return BalloonIcon.Error;
                case DialogType.None:
                    return BalloonIcon.None;
                case DialogType.Info:
                    return BalloonIcon.Info;
                case DialogType.Warning:
                    return BalloonIcon.Warning;
                // Any DialogType not listed above falls back to Info.
                default:
                    return BalloonIcon.Info;
            }
        }
    }
}
