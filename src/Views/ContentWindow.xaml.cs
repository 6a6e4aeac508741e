using System.Windows.Controls;

namespace Ixvira.SmartRevit.Views
{
    /// <summary>
    /// The Content tab's page, which the dock's Content button navigates to. It has no content
    /// of its own.
    /// </summary>
    public partial class ContentWindow : Page
    {
        public ContentWindow()
        {
            InitializeComponent();
        }
    }
}
