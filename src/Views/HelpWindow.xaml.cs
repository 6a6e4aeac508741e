/*
 * Code-behind for the help page. It themes the page, binds it to a HelpItemsCollection, opens
 * clicked hyperlinks through HttpLinkLauncher, and replaces wheel scrolling with fixed three-line
 * steps.
 */
using System.Dynamic;
using Ixvira.SmartRevit.Controllers;
using Ixvira.SmartRevit.Models;
using Ixvira.SmartRevit.Utils;
using Ixvira.SmartRevit.Views.Themes;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Navigation;
using Ixvira.SmartRevit.Views.Controls;
using Ixvira.SmartRevit.Models.Help;
using System.Windows.Controls;
using System.Windows.Input;

namespace Ixvira.SmartRevit.Views
{
    /// <summary>
    /// Interaction logic for HelpWindow.xaml
    /// </summary>
    public partial class HelpWindow 
    {
        public HelpWindow()
        {
            ThemeManager.ApplyCurrentTheme(this);
            InitializeComponent();
            this.DataContext = new HelpItemsCollection();
           
        }


        private  void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            try
            {

                // Any failure to open the link is swallowed, and Handled is still set, so the page
                // never navigates to the link itself.
                HttpLinkLauncher.OpenLink(e.Uri.AbsoluteUri);
            }
            catch
            {
            }
            e.Handled = true;
        }
        private void Page_Loaded_1(object sender, RoutedEventArgs e)
        {
            ThemeManager.ApplyCurrentTheme(this);
        }

        private void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            ScrollViewer scrollViewer = sender as ScrollViewer;
            // Each wheel event moves three lines whatever the size of its Delta: a positive Delta
            // scrolls up, and zero or negative scrolls down. One notch of 120 and a fast 360
            // therefore give the same three-line step.
            if (e.Delta > 0)
            {
                scrollViewer.LineUp();
                scrollViewer.LineUp();
                scrollViewer.LineUp();
            }
            else
            {
                scrollViewer.LineDown();
                scrollViewer.LineDown();
                scrollViewer.LineDown();
            }
            e.Handled = true; //you don't want the ScrollViewer and the ListView to be scrolled at the same time because you would get incoherences .
        }
    }
}
