using System;
using System.Windows;
using System.Windows.Controls;

namespace Quaretix.Installer.Resources.Flags
{
	/// <summary>
	/// Interaction logic for es.xaml
	/// </summary>
	public partial class ES : FlagBase
	{
		/// <summary>
		/// Flag control with no logic of its own; its content comes from the paired XAML.
		/// </summary>
		public ES()
		{
			this.InitializeComponent();
		}
	}
}
