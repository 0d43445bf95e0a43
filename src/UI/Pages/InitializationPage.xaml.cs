using System.Windows;

namespace Quaretix.Installer.UI.Pages
{
    /// <summary>
    /// Interakční logika pro InitializationPage.xaml
    /// </summary>
    public partial class InitializationPage
    {
        /// <summary>
        /// Registers the Initialization page, passing true so DisableWindowClose is set.
        /// </summary>
        public InitializationPage() : base(PageNavigationPage.Initialization, true)
        {
            InitializeComponent();
        }
    }
}
