/*
 * Common base type that the flag user controls derive from.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Quaretix.Installer.Resources.Flags
{
	public class FlagBase : UserControl
	{
	}
}
