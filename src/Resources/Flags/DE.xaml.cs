namespace Quaretix.Installer.Resources.Flags
{
    /// <summary>
    /// Interaction logic for DE.xaml
    /// </summary>
    public partial class DE
    {
        /// <summary>
        /// Flag shape comes from the XAML and FlagBase.
        /// </summary>
        public DE()
        {
            InitializeComponent();
        }
    }
}
