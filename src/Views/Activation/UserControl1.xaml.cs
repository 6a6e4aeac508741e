/*
 * Code-behind for the UserControl1 view; it only loads its XAML and holds no logic of its own.
 */
using System.Windows;
using Sp.Agent;
using System.Windows.Controls;
using Ixvira.SmartRevit.Models.Activation;
using Ixvira.SmartRevit.Utils;

namespace Ixvira.SmartRevit.Views.Activation
{
	/// <summary>
	/// Interaction logic for UserControl1.xaml
	/// </summary>
	public partial class UserControl1
	{
		public UserControl1()
		{
			this.InitializeComponent();
		}
	}
}
