using System;
using System.Windows;
using System.Windows.Controls;

namespace Quaretix.Installer.Resources.Flags
{
	/// <summary>
	/// Interaction logic for jp.xaml
	/// </summary>
	public partial class JP : FlagBase
	{
		/// <summary>
		/// Flag control with no logic of its own; its content comes from the paired XAML.
		/// </summary>
		public JP()
		{
			this.InitializeComponent();
		}
	}
}
