using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Autodesk.Revit.UI;
using Ac.AppApi.Controllers.Interfaces;
using Ac.AppApi.Models.Menu;
using Ac.Dock.Api.Model.Apps;
using Ixvira.SmartRevit.Controllers;
using Ixvira.SmartRevit.Models;
using Ixvira.SmartRevit.Utils;
using Ixvira.SmartRevit.Views.Controls;
using Ixvira.SmartRevit.Views.Themes;
using ZonaTools.XPlorerBar;
using Microsoft.Windows.Controls;

namespace Ixvira.SmartRevit.Views
{
    /// <summary>
    ///     Interaction logic for AppsMainWindow.xaml
    /// </summary>
    public partial class AppsMainWindow : Page
    {
        /// <summary>
        /// Builds the panel once per construction: referenced control types first, then XAML, then
        /// the saved UI state; it also subscribes to the shared app list, so that state outlives
        /// this page.
        /// </summary>
        public AppsMainWindow()
        {
            // Must run before InitializeComponent so the assemblies behind these control types are
            // loaded when the XAML parser needs them.
            LoadReferencesForWPFHack();
            InitializeComponent();
            LoadApps();
            // After an uninstall the open tool may be gone, so the saved tool and group are
            // reapplied; a missing tool leaves the menu panel empty.
            ApplicationControllers.AfterUninstall = RestoreUiState;

            InstalledAppsModel.LoadedApps.ItemPropertyChanged += LoadedApps_ItemPropertyChanged;
        }

        /// <summary>
        /// The instances are thrown away; creating them only forces the three control assemblies to
        /// load.
        /// </summary>
        private static void LoadReferencesForWPFHack()
        {
            var bug1 = new XPlorerItem();
            var bug2 = new GongSolutions.Wpf.DragDrop.DefaultDropHandler();
            var bug3 = new Microsoft.Windows.Controls.RichTextBox();
        }

        /// <summary>
        /// Hiding a tool from the app window rebuilds the menu from saved state, which clears the
        /// panel if the hidden tool was the open one. Errors are swallowed so a bad notification
        /// never breaks the list.
        /// </summary>
        private void LoadedApps_ItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                if (e.PropertyName == "IsVisibleInAppWindow")
                {
                    var smartRevitAppModel = sender as SmartRevitAppModel;

                    if (smartRevitAppModel != null && !smartRevitAppModel.IsVisibleInAppWindow) RestoreUiState();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Open-source tools whose client info has errors first show a prompt; the command runs
        /// only when the user confirms. Without errors it runs directly.
        /// </summary>
        private async void FreeXPlorerItem_Click(object sender, RoutedEventArgs e)
        {
            if (ClientInfoSingleton.HasErrors())
            {
                var isOK = await ModalContentMessageBoxUtils.ShowFreeToolClientInfo();

                if (isOK) XPlorerItem_Click(sender, e);
            }
            else
            {
                XPlorerItem_Click(sender, e);
            }
        }

        /// <summary>
        /// Runs a command in the host rather than here: the current selection restore and the
        /// command are queued, then an external event is raised so the host drains the queue in its
        /// API context. Any failure, such as a missing assembly or type, is silently ignored.
        /// </summary>
        private void XPlorerItem_Click(object sender, RoutedEventArgs e)
        {
            // Selection retrieval is turned off before the command so the dock does not overwrite
            // the remembered selection while the command runs.
            DockController.SmartRevitDock.AllowSelectionRetrieve = false;

            try
            {
                var xPlorerItem = (XPlorerItem)e.OriginalSource;

                var oMenuItem = xPlorerItem.DataContext as DockableMenuItem;

                if (oMenuItem != null)
                {
                    // The command class is loaded by path and name from the menu definition and
                    // must have a public parameterless constructor.
                    var appAssembly = Assembly.LoadFrom(oMenuItem.AssemblyPath);

                    var type = appAssembly.GetType(oMenuItem.ClassName);

                    var commandInstance = Activator.CreateInstance(type);

                    ISmartRevitAppWithResult startInstanceDockApi = null;
                    IExternalCommand startInstanceRevitAPI = null;

                    // A dock-API tool takes precedence; a type implementing neither interface
                    // still queues the selection restore but no command.
                    if (commandInstance is ISmartRevitAppWithResult)
                    {
                        startInstanceDockApi = ((ISmartRevitAppWithResult)commandInstance);
                    }
                    else if (commandInstance is IExternalCommand)
                    {
                        startInstanceRevitAPI = ((IExternalCommand)commandInstance);
                    }

      

                    try
                    {
                        // Moving focus to the ribbon first moves it off this panel; a failure here
                        // must not stop the command.
                        Autodesk.Windows.ComponentManager.Ribbon.Focus();
                    }
                    catch
                    {
                    }

                    // Queued before the command so the saved selection is back in place when the
                    // command starts.
                    Controllers.CommandQueueController.Tasks.Enqueue(() =>
                    {
                        Controllers.DockController.SetSelection(Controllers.DockController.SmartRevitDock._selectedIds);
                    });

                    if (startInstanceDockApi != null)
                    {
                        Controllers.CommandQueueController.Tasks.Enqueue(() =>
                        {
                            startInstanceDockApi.Start(Models.UIApplicationModel.UIApplication);

                        });

                    }
                    else if (startInstanceRevitAPI != null)
                    {
                        var tmpMessage = "";
                        // The command data object is built through its non-public parameterless
                        // constructor because commands launched here bypass the host's normal
                        // command invocation, which would otherwise supply it.
                        var cst = typeof(ExternalCommandData).GetConstructor(
                            System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null,
                            new Type[0], null);

                        var commandData = (ExternalCommandData)cst.Invoke(null);

                        commandData.Application = UIApplicationModel.UIApplication;

      

                        CommandQueueController.Tasks.Enqueue(() =>
                        {
                            // The message and element set the command writes back are discarded.
                            startInstanceRevitAPI.Execute(commandData, ref tmpMessage, new Autodesk.Revit.DB.ElementSet());
                        });

                    }

                    // Raising the event after queuing is what lets the host run the queued tasks;
                    // the order matters.
                    ExternalEventsController.RaiseSimplyEvent();
                    ExternalEventsController.GiveFocusToRevitWindow();
                }

            }
            catch
            {
            }
        }

        public void LoadApps()
        {
            if (InstalledAppsModel.LoadedApps.Count > 0)
            {
                RestoreUiState();
            }
        }

        /// <summary>
        /// Reopens the saved tool and expands the saved group in the first explorer bar found.
        /// Headers are matched by their text, so two groups with the same text resolve to the
        /// first.
        /// </summary>
        private void RestoreUiState()
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(UiStateModel.ActiveAppGuid))
                {
                    // Kept before the menu is rebuilt, as its first group's expansion records itself.
                    string activeMenuGroupHeader = UiStateModel.ActiveMenuGroupHeader;
                    this.CreateSubMenuFromAppGuid(UiStateModel.ActiveAppGuid);
                    this.SelectAppInListView(UiStateModel.ActiveAppGuid);

                    if (!string.IsNullOrWhiteSpace(activeMenuGroupHeader))
                    {
                        foreach (var elem in this.MenuPanel.Children)
                        {

                            if (elem is XPlorerBar)
                            {
                                var xPlorerBar = (XPlorerBar)elem;

                                if (xPlorerBar == null)
                                    break;

                                foreach (var elmChild in xPlorerBar.Items)
                                {
                                    if (elmChild is XPlorerSection)
                                    {

                                        var xPlorerSection = (XPlorerSection)elmChild;

                                        if (xPlorerSection.Header.ToString() ==
                                            activeMenuGroupHeader)
                                        {
                                            xPlorerSection.IsExpanded = true;
                                            break;
                                        }
                                    }
                                }
                                // Only the first explorer bar in the panel is searched.
                                break;

                            }

                        }


                    }
                }
            }
            catch
            {
            }
        }

        private void SelectAppInListView(string appGuid)
        {
            try
            {
                if (this.AppsPanel.ItemsSource != null)
                {
                    var oSmartRevitAppModel = InstalledAppsModel.FindApp(appGuid);

                    if (oSmartRevitAppModel != null)
                    {

                        AppsPanel.SelectedItem = oSmartRevitAppModel;



                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Clicking a tool restores the saved selection through the queue and shows that tool's
        /// menu.
        /// </summary>
        private void App_Click(object sender, EventArgs e)
        {
            try
            {
                if (sender != null)
                {
                    var oListViewItem = (ListViewItem)sender;

                    if (oListViewItem != null)
                    {
                        var appDescription = oListViewItem.Content as AppDescription;

                        if (appDescription != null)
                        {

                            Controllers.CommandQueueController.EnqueueTask(() =>
                            {
                                Controllers.DockController.SetSelection(Controllers.DockController.SmartRevitDock._selectedIds);
                            });

                            CreateSubMenuFromAppGuid(appDescription.AppGUID);
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Only a known, visible tool becomes the active tool; otherwise the menu panel is emptied
        /// and the saved guid is kept.
        /// </summary>
        private void CreateSubMenuFromAppGuid(string appGuid)
        {
            try
            {
                var oSmartRevitAppModel = InstalledAppsModel.FindApp(appGuid);

                if (oSmartRevitAppModel != null)
                {
                    if (oSmartRevitAppModel.IsVisibleInAppWindow)
                    {
                        Models.UiStateModel.ActiveAppGuid = appGuid;
                        this.BindCommands(oSmartRevitAppModel);

                    }
                    else
                    {
                        this.MenuPanel.Children.Clear();
                    }
                }
                else
                {
                    this.MenuPanel.Children.Clear();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Rebuilds the menu for one tool. The panel Tag holds the guid of the tool shown, so
        /// clicking the same tool again does no work while its menu exists.
        /// </summary>
        private void BindCommands(SmartRevitAppModel oSmartRevitAppModel)
        {
            try
            {
                if (MenuPanel.Tag != null &&
                    MenuPanel.Tag.ToString() == oSmartRevitAppModel.AppGUID &&
                    MenuPanel.Children.Count > 0)
                    return;

                this.MenuPanel.Children.Clear();
                this.MenuPanel.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;


                var oBorder = new System.Windows.Controls.Border();
                oBorder.HorizontalAlignment = HorizontalAlignment.Stretch;
                oBorder.Background = TryFindResource("PrimaryColorBackgroundBrush") as SolidColorBrush;
                oBorder.Padding = new Thickness(0, 3, 0, 0);

                var oMenuHeaderForApp = new MenuHeader();
                oMenuHeaderForApp.DataContext = oSmartRevitAppModel;
                oMenuHeaderForApp.HorizontalAlignment = HorizontalAlignment.Stretch;
                oMenuHeaderForApp.HorizontalContentAlignment = HorizontalAlignment.Stretch;

                oMenuHeaderForApp.toolNameLabel.Text = oSmartRevitAppModel.AppName;

                if (!string.IsNullOrWhiteSpace(oSmartRevitAppModel.HelpUrl))
                {
                    oMenuHeaderForApp.helpButton.Click += (object e, RoutedEventArgs x) =>
                    {
                        Process.Start(oSmartRevitAppModel.HelpUrl);
                    };
                    oMenuHeaderForApp.aboutButton.Click += (object e, RoutedEventArgs x) =>
                    {
                        Process.Start(oSmartRevitAppModel.HelpUrl);
                    };
                }

                XPlorerBar oExplorerBar = new XPlorerBar();

                oExplorerBar.Name = "ExplorerBar";

                oExplorerBar.VerticalAlignment = VerticalAlignment.Stretch;
                oExplorerBar.HorizontalAlignment = HorizontalAlignment.Stretch;

                oExplorerBar.HorizontalContentAlignment = HorizontalAlignment.Stretch;
                oExplorerBar.Width = Double.NaN;

                ZonaTools.XPlorerBar.ThemeManager.SetTheme(oExplorerBar, "AgaLunaBased");

                oExplorerBar.AllowMultipleExpands = false;

                oExplorerBar.Items.Add(oMenuHeaderForApp);

                // Menus load only for trial or activated tools, and only once, since the loaded
                // menu is cached on the model. A load failure leaves the header with no groups.
                if (oSmartRevitAppModel.IsAppTrialOrActivated() == true)
                {
                    if (oSmartRevitAppModel.Menu == null)
                    {
                        try
                        {
                            Controllers.DocableMenuLoader.LoadMenus(oSmartRevitAppModel);
                        }
                        catch
                        {
                        }
                    }

                    if (oSmartRevitAppModel.Menu != null)
                    {
                        int i = 0;

                        foreach (DocableMenuGroup menuGroup in oSmartRevitAppModel.Menu.MenuGroups)
                        {
                            XPlorerSection oMenuGroupSection = new XPlorerSection();
                            // Subscribed before the first group is expanded, so the automatic
                            // expansion also records it as the saved group.
                            oMenuGroupSection.Expanded += MenuGroup_Expanded;
                            oMenuGroupSection.Header = menuGroup.Definition.Text;
                            StackPanel oStackPanelForLayout = new StackPanel();
                            oStackPanelForLayout.Orientation = Orientation.Vertical;

                            i++;

                            // The first group opens by default; only one can be open because
                            // multiple expands are off.
                            if (i == 1)
                                oMenuGroupSection.IsExpanded = true;

                            foreach (DockableMenuItem menuItem in menuGroup.MenuItems)
                            {
                                var oXPlorerItemCommand = new XPlorerItem();

                                oXPlorerItemCommand.DataContext = menuItem;

                                // Multi-line command text is flattened to one line to fit the
                                // item.
                                oXPlorerItemCommand.ItemText = menuItem.Text.Replace(Environment.NewLine, " ");

                                // Open-source tools get the client-info prompt before running.
                                if (oSmartRevitAppModel.AppCommerceType == AppCommercialType.OpenSource)
                                {
                                    oXPlorerItemCommand.Click += FreeXPlorerItem_Click;
                                }
                                else
                                {
                                    oXPlorerItemCommand.Click += XPlorerItem_Click;
                                }

                                oStackPanelForLayout.Children.Add(oXPlorerItemCommand);
                            }

                            oMenuGroupSection.Content = oStackPanelForLayout;
                            oExplorerBar.Items.Add(oMenuGroupSection);
                        }
                    }
                }
                else
                {
                    oMenuHeaderForApp.toolNameLabel.Text = oMenuHeaderForApp.toolNameLabel.Text.ToString();

                    oMenuHeaderForApp.helpButton.Visibility = System.Windows.Visibility.Collapsed;
                }
                oBorder.Child = oExplorerBar;

                this.MenuPanel.Children.Add(oBorder);

                // Set last, so a failed build leaves the old tag and the next click retries.
                MenuPanel.Tag = oSmartRevitAppModel.AppGUID;
            }
            catch
            {
            }
        }

        private void MenuGroup_Expanded(object sender, RoutedEventArgs e)
        {
            try
            {
                var xPlorerSection = (XPlorerSection)sender;

                if (xPlorerSection != null)
                {
                    UiStateModel.ActiveMenuGroupHeader = xPlorerSection.Header.ToString();
                }
            }
            catch
            {
            }
        }

        private void AppsPanel_PreviewMouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            if (sender is ListBoxItem)
            {
                ListBoxItem draggedItem = sender as ListBoxItem;
                DragDrop.DoDragDrop(draggedItem, draggedItem.DataContext, DragDropEffects.Move);
                draggedItem.IsSelected = true;
            }
        }

        /// <summary>
        /// Reorders by inserting a copy before removing the original. Moving down inserts after the
        /// target; with the example of moving 1 onto 3, insert at 4, then remove 1. Moving up
        /// inserts at the target, which shifts the original one place, so it is removed at its old
        /// index plus one.
        /// </summary>
        private void AppsPanel_Drop_1(object sender, DragEventArgs e)
        {
            SmartRevitAppModel droppedData = e.Data.GetData(typeof(SmartRevitAppModel)) as SmartRevitAppModel;
            SmartRevitAppModel target = ((ListBoxItem)(sender)).DataContext as SmartRevitAppModel;

            int removedIdx = AppsPanel.Items.IndexOf(droppedData);
            int targetIdx = AppsPanel.Items.IndexOf(target);

            if (removedIdx < targetIdx)
            {
                InstalledAppsModel.LoadedApps.Insert(targetIdx + 1, droppedData);
                InstalledAppsModel.LoadedApps.RemoveAt(removedIdx);
            }
            else
            {
                int remIdx = removedIdx + 1;
                if (InstalledAppsModel.LoadedApps.Count + 1 > remIdx)
                {
                    InstalledAppsModel.LoadedApps.Insert(targetIdx, droppedData);
                    InstalledAppsModel.LoadedApps.RemoveAt(remIdx);
                }
            }
        }

        private void Page_Loaded_1(object sender, RoutedEventArgs e)
        {
            Themes.ThemeManager.ApplyCurrentTheme(this);

            Keyboard.Focus(this.AppsPanel);
        }

        /// <summary>
        /// Dragging a tool into the host document hands it to the drop handler, which floats the
        /// tool's toolbar. Leaving Handled false lets normal list handling continue.
        /// </summary>
        private void AppsPanel_MouseMove_1(object sender, MouseEventArgs e)
        {
            try
            {
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    var draggedItem = ((ListBoxItem)(sender)).DataContext as SmartRevitAppModel;

                    if (draggedItem != null)
                    {
                        var docDragHandler = new LoadedFamilyDropHandler();

                        UIApplication.DoDragDrop(draggedItem, docDragHandler);
                    }
                }
            }
            catch
            {
            }
            e.Handled = false;
        }

        private void Page_KeyDown_1(object sender, KeyEventArgs e)
        {
            // The Oem3 key clears the menu and selection without changing the saved state.
            if (e.Key == Key.Oem3)
            {
                this.MenuPanel.Children.Clear();
                this.AppsPanel.UnselectAll();
            }
        }
    }

    /// <summary>
    /// Takes the dropped tool model and makes its toolbar float; other data is ignored.
    /// </summary>
    public class LoadedFamilyDropHandler : IDropHandler
    {
        public void Execute(UIDocument document, object data)
        {
            try
            {
                var droppedTool = data as SmartRevitAppModel;

                if (droppedTool != null)
                {
                    droppedTool.ToolbarManager.SetFloating(droppedTool);
                }
            }
            catch
            {
            }
        }
    }
}
