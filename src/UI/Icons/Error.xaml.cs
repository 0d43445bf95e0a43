/*
 * Code-behind whose constructor loads the matching XAML markup through InitializeComponent.
 */
namespace Quaretix.Installer.UI.Icons
{
    public partial class Error
    {
        public Error()
        {
            InitializeComponent();
        }
    }
}
