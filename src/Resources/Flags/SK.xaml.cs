using System;
using System.Windows;
using System.Windows.Controls;

namespace Quaretix.Installer.Resources.Flags
{
	/// <summary>
	/// Interaction logic for sk.xaml
	/// </summary>
	public partial class SK : FlagBase
	{
		/// <summary>
		/// Flag control with no logic of its own; its content comes from the paired XAML.
		/// </summary>
		public SK()
		{
			this.InitializeComponent();
		}
	}
}
