namespace Quaretix.Installer.Resources.Flags
{
    /// <summary>
    /// Interaction logic for CZ.xaml
    /// </summary>
    public partial class CZ
    {
        /// <summary>
        /// Flag shape comes from the XAML and FlagBase.
        /// </summary>
        public CZ()
        {
            InitializeComponent();
        }
    }
}
