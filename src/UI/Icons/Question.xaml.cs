/*
 * Code-behind for an icon control; it only loads its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace Quaretix.Installer.UI.Icons
{
    public partial class Question
    {
        public Question()
        {
            InitializeComponent();
        }
    }
}
