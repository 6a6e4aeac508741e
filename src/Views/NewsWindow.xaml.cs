/*
 * Code-behind for the news page. On construction it marks the shared News model as shown, reloads
 * it and binds the list to its XmlDataProvider. Loading the page recalculates the unseen count.
 * Unloading stores the current time as the latest news date and then recalculates. Links open
 * through HttpLinkLauncher, and each wheel event scrolls three lines.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Ixvira.SmartRevit.Controllers;
using Ixvira.SmartRevit.Utils;
using Ixvira.SmartRevit.Views.Themes;


namespace Ixvira.SmartRevit.Views
{
    /// <summary>
    /// Interaction logic for NewsWindow.xaml
    /// </summary>
    public partial class NewsWindow  
    {
        public NewsWindow()
        {
            InitializeComponent();
            try
            {
                if (ThemeManager.GetValue("RssNewsFeed") != "-1")
                {
                    // DockLoaded must be set before Init; otherwise Init skips building NewsSource
                    // and the binding gets a null source.
                    ApplicationControllers.News.DockLoaded = true;
                    ApplicationControllers.News.Init();
                    
                    Binding binding = new Binding();
                    // Binding.Source takes the provider object that exists now, so the binding is
                    // made after Init. A provider created by a later Init would not reach the
                    // list.
                    binding.Source = ApplicationControllers.News.NewsSource;

                    listViewNewsItems.SetBinding(ItemsControl.ItemsSourceProperty, binding);
                }
            }
            catch
            { }
        }

           
        private void Hyperlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            try
            {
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
            ApplicationControllers.News.CalculateNewItems();
            
        }

        private void NewsPage_Unloaded_1(object sender, RoutedEventArgs e)
        {
            // Now is stored as the latest date first, so the recount compares items against it.
            OptionsController.SetLattestNewsDate(DateTime.Now);
            ApplicationControllers.News.CalculateNewItems();
        }

        private void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
           ScrollViewer scrollViewer = sender as ScrollViewer;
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
