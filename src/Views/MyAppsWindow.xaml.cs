using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using Ixvira.SmartRevit.Models.AppStore;
using Ixvira.SmartRevit.Utils;
using Ixvira.SmartRevit.Views.Activation;
using Ixvira.SmartRevit.Views.Themes;
using Ixvira.SmartRevit.Views.WPF;
using Ixvira.SmartRevit.Views.WPF.Extensions;
using Ac.Dock.Api.Model.Apps;
using System.Windows.Media;
using System.ComponentModel;
using System.Windows.Controls.Primitives;

namespace Ixvira.SmartRevit.Views
{
    /// <summary>
    /// Interaction logic for MyAppsWindow.xaml
    /// </summary>
    public partial class MyAppsWindow : Page
    {

        private static String lastTabSelected = "tabStore";
        private ICommand _installAll = null;

        public ICommand InstallAll
        {
            get
            {
                if (_installAll == null)
                {
                    // The command is created on first access and reused afterwards. Assigning a
                    // value replaces it.
                    _installAll = new RelayCommand((param) => this.InstallAllAppsForToolGroup(param));
                }

                return _installAll;
            }

            set
            {
                _installAll = value;
            }
        }

        private CollectionViewSource availabelApps;
        private AutoRefreshableCollectionViewSource purchuasedApps;
        private BindingExpressionBase bindingPurchuasedExpression;

        /// <summary>
        /// Initializes a new instance of the <see cref="MyAppsWindow"/> class.
        /// </summary>
        public MyAppsWindow()
        {
            InitializeComponent();

            this.BindData();
        }

        /// <summary>
        /// Refreshes the bindings.
        /// </summary>
        public void RefreshBindings()
        {
            try
            {
                // Any failure while rebinding is swallowed, so a reload never throws out of the
                // event raiser.
                this.BindData();
            }
            catch
            {
            }
        }

        private void BindData()
        {
            try
            {
                // A new view source is built on every call, so the list gets fresh filter, sort
                // and group settings instead of adding duplicate sort descriptions to an existing
                // one.
                this.purchuasedApps = new AutoRefreshableCollectionViewSource(ApplicationControllers.MyApps.MyApps);
                this.purchuasedApps.Filter = IsActivatedApp;

                PurchasedAppsPanel.DataContext = this.purchuasedApps;

                // Sorting by the group key first keeps the groups in alphabetical order. The
                // second key orders tools by name within each group.
                this.purchuasedApps.SortDescriptions.Add( new SortDescription("ToolGroup" , ListSortDirection.Ascending ));
                this.purchuasedApps.SortDescriptions.Add(new SortDescription("AppName", ListSortDirection.Ascending));
                // The grouping key matches the first sort key, so each group's tools come out
                // together.
                this.purchuasedApps.GroupDescriptions.Add(new PropertyGroupDescription("ToolGroup"));
            }
            catch 
            {
                
            }    
        }

        public void InstallAllAppsForToolGroup(object param)
        {
            try
            {
                object[] parameters = param as Object[];
                // The command parameter must be a two-element array: the group name first, then
                // the ListCollectionView holding the grouped tools. Any other shape does nothing.
                if (parameters != null && parameters.Length > 0 && parameters.Length == 2 && parameters[0] != null)
                {
                    String toolGroupString = parameters[0].ToString();
                    if (!String.IsNullOrWhiteSpace(toolGroupString))
                    {
                        var listCollectionView = parameters[1] as ListCollectionView;
                        if (listCollectionView != null && listCollectionView.Groups != null && listCollectionView.Groups.Count > 0)
                        {
                            // Group names are matched case-insensitively by lowercasing both
                            // sides, so "Structure" and "structure" select the same group.
                            if (listCollectionView.Groups.Any(g => g is CollectionViewGroup && (g as CollectionViewGroup).Name != null && (g as CollectionViewGroup).Name.ToString().ToLower() == toolGroupString.ToLower()))
                            {
                                CollectionViewGroup toolGroup = listCollectionView.Groups.FirstOrDefault(g => g is CollectionViewGroup && (g as CollectionViewGroup).Name != null && (g as CollectionViewGroup).Name.ToString().ToLower() == toolGroupString.ToLower()) as CollectionViewGroup;
                                if (toolGroup != null && toolGroup.Items != null && toolGroup.ItemCount > 0)
                                {
                                    // Tools already installing, or waiting for a restart, are
                                    // skipped so they are not queued twice. This query runs again
                                    // on every Count() or ToList() call below.
                                    IEnumerable<AppDescription> groupTools = toolGroup.Items.Where(x => 
                                                                                                    x != null && 
                                                                                                    x is AppDescription && 
                                                                                                    (x as AppDescription).AppInstallStatus != AppStoreStatus.INSTALLING && 
                                                                                                    !ApplicationControllers.IsAppInRestartState((x as AppDescription).AppGUID)
                                                                                                    ).Select(x => x as AppDescription);

                                    if (groupTools != null && groupTools.Count() > 0)
                                    {
                                        // The progress indicator is shown before the request is
                                        // handed off. Both branches below return without closing
                                        // it here.
                                        ModalContentMessageBoxUtils.ShowProgressWaiting();

                                        // A single tool goes through the same path as clicking
                                        // that tool, rather than the batch install call.
                                        if (groupTools.Count() == 1)
                                        {
                                            try
                                            {
                                                ApplicationControllers.AppClicked(groupTools.FirstOrDefault());
                                                return;
                                            }
                                            catch 
                                            {  
                                                return;
                                            }
                                        }

                                        try
                                        {
                                            ApplicationControllers.InstallAppsClicked(groupTools.ToList());
                                            return;
                                        }
                                        catch 
                                        {  
                                            return;
                                        }
                                    }
                                    else
                                    {
                                        // This is reached only when the group exists but every
                                        // tool in it is installing or waiting for a restart.
                                        ModalContentMessageBoxUtils.ShowMessage("No missing tools were found for installation"); 
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch 
            {
            }
        }

        /// <summary>
        /// Appses the store main window_ property changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.ComponentModel.PropertyChangedEventArgs"/> instance containing the event data.</param>
        private void AppStoremainWindow_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            try
            {
                if (e != null)
                {
                    // Only an activation change needs work here: the filters depend on activation
                    // state, so the view is re-filtered and the bound target is refreshed.
                    if (e.PropertyName == "ActivationStatus")
                    {
                        this.availabelApps.View.Refresh();
                        if(this.bindingPurchuasedExpression != null)
                        this.bindingPurchuasedExpression.UpdateTarget();
                    }

                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Handles the ItemPropertyChanged event of the Apps control.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.ComponentModel.PropertyChangedEventArgs"/> instance containing the event data.</param>
        private void Apps_ItemPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Handles the Click event of an app button.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void AppButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The tool GUID is read from the Tag of the button's parent Grid. If the button is
                // placed anywhere else, the cast fails and the click is ignored.
                String toolGUID = ((System.Windows.Controls.Grid)((System.Windows.Controls.Button)sender).Parent).Tag.ToString();
                if (!String.IsNullOrWhiteSpace(toolGUID))
                {
                    // The tool is looked up among the shop apps by GUID, so the click acts on the
                    // store's own instance.
                    AvailableApps availableApps = ApplicationControllers.MyApps.GetAvailableShopApps();
                    if (availableApps != null)
                    {
                        AppDescription tool = availableApps.FindApp(toolGUID);
                        if (tool != null)
                        {
                            ApplicationControllers.AppClicked(tool);
                        }
                    }
                }
            }
            catch 
            {
            }
        }       

        #region Filters

        public bool IsActivatedApp(object obj)
        {
            try
            {
                AppDescription appDescription = obj as AppDescription;
                if (appDescription != null)
                {
                    // A tool is listed if it is trial or activated, or if it is installed, even
                    // when its licence state says otherwise.
                    if (IsActivatedApp(appDescription) || appDescription.IsAppInstalled())
                    {
                        return true;
                    }
                }
            }
            catch 
            {
            }

            // Null input, non-tool items and any exception all hide the item.
            return false;
        }

        /// <summary>
        /// Determines whether [is activated app] [the specified sender].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Data.FilterEventArgs"/> instance containing the event data.</param>
        public void IsActivatedApp(object sender, FilterEventArgs e)
        {
            try
            {
                AppDescription appDescription = e.Item as AppDescription;
                if (appDescription != null)
                {
                    if (IsActivatedApp(appDescription) || appDescription.IsAppInstalled())
                    {   
                        e.Accepted = true;
                        return;
                    }
                }
            }
            catch 
            {
            }

            e.Accepted = false;
        }

        private static Boolean IsActivatedApp(AppDescription app)
        {
            return app.IsAppTrialOrActivated();
        }

        /// <summary>
        /// Determines whether [is trial app] [the specified sender].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Data.FilterEventArgs"/> instance containing the event data.</param>
        public void IsTrialApp(object sender, FilterEventArgs e)
        {
            try
            {
                AppDescription appDescription = e.Item as AppDescription;
                if (appDescription != null && appDescription.IsAppTrial())
                {   
                    e.Accepted = true;
                    return;
                }
            }
            catch 
            {
            }

            e.Accepted = false;
        }

        /// <summary>
        /// Determines whether [is not activated app] [the specified sender].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Data.FilterEventArgs"/> instance containing the event data.</param>
        public void IsNotActivatedApp(object sender, FilterEventArgs e)
        {
            // This sets e.Accepted as the activated filter would; the final line below reads that
            // value before overwriting it.
            IsActivatedApp(sender, e);

            Boolean newAppStatusIsAccepted = false;

            AppDescription appDescription = e.Item as AppDescription;
            if (appDescription != null)
            {
                if (appDescription.AppInstallStatus == AppStoreStatus.INSTALLING || appDescription.AppInstallStatus == AppStoreStatus.DOWNLOADING)
                {
                    newAppStatusIsAccepted = true;
                }
            }

            // The item is first run through the activated filter, and the result is then inverted:
            // an item passes here only if that filter rejected it and it is currently installing
            // or downloading. An activated or installed tool is always rejected, whatever its
            // install status.
            e.Accepted = e.Accepted ? false : newAppStatusIsAccepted;
        }
        #endregion

        #region UI Methods

        /// <summary>
        /// Expanders the expanded changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void ExpanderExpandedChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                Expander expander = sender as Expander;
                // The expander resizes the row it sits in within its nearest Grid ancestor.
                Grid parentGrid = VisualTreeUtils.FindAncestor<Grid>(expander);

                int rowOfExpander = Grid.GetRow(expander);
                // This guard covers rows that are out of range, such as an expander placed in a
                // Grid with no row definitions.
                if (parentGrid.RowDefinitions.Count > rowOfExpander && rowOfExpander >= 0)
                {
                    // When expanded, the row takes the remaining space. When collapsed, it shrinks
                    // to the header.
                    parentGrid.RowDefinitions[rowOfExpander].Height = expander.IsExpanded ? new GridLength(1, GridUnitType.Star) : GridLength.Auto;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Gets the controls height without stetch.
        /// </summary>
        /// <param name="control">The control.</param>
        private double GetControlsHeightWithoutStetch(Control control)
        {
            // A value of -1 means the measurement failed.
            double actualHeight = -1;

            try
            {
                // The control is briefly top-aligned so ActualHeight reports its natural height,
                // not the stretched height. It is then restored to Stretch.
                control.VerticalAlignment = VerticalAlignment.Top;
                control.UpdateLayout();
                actualHeight = control.ActualHeight;
                control.VerticalAlignment = VerticalAlignment.Stretch;
                control.UpdateLayout();
            }
            catch
            {

            }

            return actualHeight;
        }

        // Called when the selection of the tools list changes
        public void myToolsListViewSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged bubbles, so selectors nested inside list items also raise it. Only
            // changes coming from a ListView update the details panel.
            if (e.Source is ListView)
            {
                this.SetAppDescriptionVisibility();
            }
        }

        /// <summary>
        /// Sets the app description visibility.
        /// </summary>
        private void SetAppDescriptionVisibility()
        {
            // With nothing selected, the details panel is hidden rather than showing the previous
            // tool.
            if (this.PurchasedAppsPanel.SelectedItem == null)
            {
                appDescriptionPanel.Visibility = Visibility.Collapsed;
                return;
            }

            // hide activation text box on selecting a new App
            this.activateToolTextBox.Visibility = Visibility.Collapsed;

            appDescriptionPanel.Visibility = Visibility.Visible;
            // The details panel binds to the selected tool directly.
            this.appDescriptionPanel.DataContext = this.PurchasedAppsPanel.SelectedItem;
        }

        #endregion

        /// <summary>
        /// Handles the PreviewMouseWheel event of the ScrollViewer control.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseWheelEventArgs"/> instance containing the event data.</param>
        private void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            ScrollViewer scrollViewer = sender as ScrollViewer;
            // Each wheel notch scrolls two lines in either direction.
            if (e.Delta > 0)
            {
                scrollViewer.LineUp();
                scrollViewer.LineUp();
            }
            else
            {
                scrollViewer.LineDown();
                scrollViewer.LineDown();
            }
            // Marking the event handled stops the inner ListView from scrolling itself as well, so
            // only this ScrollViewer moves.
            e.Handled = true;
        }

        /// <summary>
        /// Activate Clicked
        /// </summary>
        /// <param name="app"></param>
        public void ActivateAppClick(AppDescription app)
        {
            if (app != null)
            {
                // The tool is looked up again by GUID so the selected object is the same instance
                // that the list holds. Otherwise the selection would not match any row.
                this.PurchasedAppsPanel.SelectedItem = ApplicationControllers.MyApps.FindApp(app.AppGUID);
                this.PurchasedAppsPanel.ScrollIntoView(this.PurchasedAppsPanel.SelectedItem);
                // The expander is opened before focusing, because its content is not shown while
                // it is collapsed.
                this.appDescriptionExpanderHeader.IsExpanded = true;
                this.myToolsActivateToolTextBox.BorderBrush = new SolidColorBrush(System.Windows.Media.Colors.Blue);
                this.myToolsActivateToolTextBox.BorderThickness = new System.Windows.Thickness(1);
                this.myToolsActivateToolTextBox.Focusable = true;
                // Logical focus is set within the activation box's focus scope, and keyboard focus
                // is then moved to the inner text field so typing goes straight into the key.
                FocusManager.SetFocusedElement(this.myToolsActivateToolTextBox, this.myToolsActivateToolTextBox.activationTextBox);
                Keyboard.Focus(this.myToolsActivateToolTextBox.activationTextBox);
            }
        }

        /// <summary>
        /// Handles the Loaded event of the Page control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void Page_Loaded_1(object sender, RoutedEventArgs e)
        {
            // This handler rebuilds the list whenever the app set is reloaded. Both handlers are
            // removed on Unloaded and added again each time the page is loaded, so the page
            // reacts only while it is in the visual tree.
            ApplicationControllers.AppsReloaded += RefreshBindings;
            ApplicationControllers.ActivateAppClick += ActivateAppClick; // Subscribe for event
            // The details panel starts hidden until a tool is selected.
            this.appDescriptionPanel.Visibility = Visibility.Collapsed;
            ThemeManager.ApplyCurrentTheme(this);
            // Other parts of the store are notified once the page has loaded and its theme is
            // applied.
            ApplicationControllers.RaiseStoreTabLoaded();
        }

       

        /// <summary>
        /// Handles the Initialized event of the Page control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void Page_Initialized_1(object sender, EventArgs e)
        {
            
        }

        /// <summary>
        /// Handles the Unloaded event of the Page control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            // Both subscriptions are on static events, so they must be removed here. Otherwise the
            // static events would keep this page alive and keep calling it.
            ApplicationControllers.AppsReloaded -= RefreshBindings;
            ApplicationControllers.ActivateAppClick -= ActivateAppClick; // Unsubscribe from event

            this.DataContext = null;
            GC.SuppressFinalize(this);
            GC.Collect();
        }
    }
}
