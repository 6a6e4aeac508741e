using System;
using System.Windows;
using System.Windows.Controls;
using Ac.Dock.Api.Model.Apps;
using Ixvira.SmartRevit.Models.AppStore;
using Ixvira.SmartRevit.Views.WPF;
using Ixvira.SmartRevit.Views.Themes;

namespace Ixvira.SmartRevit.Views
{
    /// <summary>
    /// The Store tab: the catalogue's tools, each with its status button (install, update,
    /// open, activate), trial and activate buttons and its links. The list is read again
    /// whenever the apps are reloaded while the page is shown.
    /// </summary>
    public partial class AppStoremainWindow : Page
    {
        public AppStoremainWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// AppsReloaded can be raised from a download or install thread, so the list is read on
        /// the page's own thread.
        /// </summary>
        public void RefreshBindings()
        {
            try
            {
                Dispatcher.BeginInvoke(new Action(BindData));
            }
            catch
            {
            }
        }

        /// <summary>
        /// With no catalogue loaded the list is empty.
        /// </summary>
        private void BindData()
        {
            try
            {
                AvailableApps availableApps = ApplicationControllers.MyApps != null ? ApplicationControllers.MyApps.GetAvailableShopApps() : null;
                // Cleared first so every item is drawn again with its current status.
                storeAppsList.ItemsSource = null;
                storeAppsList.ItemsSource = availableApps != null ? availableApps.Apps : null;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Subscribed while shown only (the dock raises Loaded and Unloaded each time the pane is
        /// shown and hidden), so the static events do not keep a discarded page alive.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            ThemeManager.ApplyCurrentTheme(this);
            ApplicationControllers.AppsReloaded -= RefreshBindings;
            ApplicationControllers.AppsReloaded += RefreshBindings;
            ApplicationControllers.ActivateAppClick += ActivateAppClick;
            BindData();
        }

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            ApplicationControllers.AppsReloaded -= RefreshBindings;
            ApplicationControllers.ActivateAppClick -= ActivateAppClick;
        }

        /// <summary>
        /// The status button of an installed tool that is not activated raises ActivateAppClick;
        /// here it leads to the key box in the My Tools tab, as the Activate button does.
        /// </summary>
        private void ActivateAppClick(AppDescription app)
        {
            AppCommands.OpenActivateApplicationInMyToolsTab(app);
        }
    }
}
