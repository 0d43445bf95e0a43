namespace Quaretix.Installer.Resources.Flags
{
    /// <summary>
    /// Interaction logic for CN.xaml
    /// </summary>
    public partial class CN
    {
        /// <summary>
        /// Flag shape comes from the XAML and FlagBase.
        /// </summary>
        public CN()
        {
            InitializeComponent();
        }
    }
}
