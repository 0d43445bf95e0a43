using System;

namespace Quaretix.Installer.UI.Components
{
    /// <summary>
    ///     Describe the buttons displayed in <see cref="Dialog"/>.
    /// </summary>
    [Flags]
    public enum DialogButton
    {
        /// <summary>
        ///     No button is displayed.
        /// </summary>
        None = 0,

        /// <summary>
        ///     Display 'Ok' button.
        /// </summary>
        Ok = 1,

        /// <summary>
        ///     Display 'Yes' button.
        /// </summary>
        Yes = 2,

        /// <summary>
        ///     Display 'No' button.
        /// </summary>
        No = 4,

        /// <summary>
        ///     Display 'Cancel' button.
        /// </summary>
        Cancel = 8,

        /// <summary>
        ///     Display 'Ok' and 'Cancel' buttons.
        /// </summary>
        OkCancel = Ok | Cancel,

        /// <summary>
        ///     Display 'Yes' and 'No' buttons.
        /// </summary>
        YesNo = Yes | No,

        /// <summary>
        ///     Display 'Yes' 'No' and 'Cancel' buttons.
        /// </summary>
        YesNoCancel = YesNo | Cancel,

        /// <summary>
        ///     Display 'Yes' 'No' 'Ok' and 'Cancel' buttons.
        /// </summary>
        YesNoOkCancel = YesNoCancel | Ok
    }

    /// <summary>
    ///     Describe the icons displayed in <see cref="Dialog"/>.
    /// </summary>
    public enum DialogIcon
    {
        /// <summary>
        ///     No icon is displayed.
        /// </summary>
        None = 0,

        /// <summary>
        ///     'Information' icon.
        /// </summary>
        Information = 1,

        /// <summary>
        ///     'Question' icon.
        /// </summary>
        Question = 2,

        /// <summary>
        ///     'Error' icon.
        /// </summary>
        Error = 4,

        /// <summary>
        ///     'Warning' icon.
        /// </summary>
        Warning = 3
    }
}
