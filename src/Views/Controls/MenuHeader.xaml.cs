using System.Windows.Controls;

namespace Ixvira.SmartRevit.Views.Controls
{
    /// <summary>
    /// Heading of a tool's menu on the Apps tab: the tool's name and its Help and About
    /// buttons, whose clicks AppsMainWindow wires.
    /// </summary>
    public partial class MenuHeader : UserControl
    {
        public MenuHeader()
        {
            InitializeComponent();
        }
    }
}
