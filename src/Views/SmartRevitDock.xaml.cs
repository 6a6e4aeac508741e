/*
 * A WPF page that Revit hosts as a dockable pane: it holds a column of tab buttons and a frame
 * that shows the selected sub-page. Each tab click marks only its own checked flag true and the
 * others false, raising change notifications that bindings read through DataContext set to the
 * page itself. The click then loads the sub-page by navigation or by setting Source, depending on
 * the static UseNavigate. The constructor hands the frame and the modal presenters to static
 * holders so other code can reach them. Page_Loaded measures the screen scale that both size
 * handlers use, and mouse entry stores the current Revit selection once per visit.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Navigation;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Ixvira.SmartRevit.Helpers;
using Ixvira.SmartRevit.Models;
using Ixvira.SmartRevit.Models.Activation;
using Microsoft.Win32;
using Ixvira.SmartRevit.Utils;
using System.Windows.Interop;
using BenjaminGale.Controls;
using System.Windows.Threading;
using Ixvira.SmartRevit.Views.Themes;
using System.Runtime.InteropServices;
using System.Windows.Media.Animation;
using Ixvira.SmartRevit.Views.Update;

namespace Ixvira.SmartRevit.Views
{
    public partial class SmartRevitDock : Page, IDockablePaneProvider, INotifyPropertyChanged
    {
        //Dock position
        private DockPosition m_position = DockPosition.Bottom;
        /// <summary>
        /// Each margin defaults to 1 until SetInitialDockingParameters replaces it; m_targetGuid
        /// stays Guid.Empty until then.
        /// </summary>
        private int m_left = 1;
        private int m_right = 1;
        private int m_top = 1;
        private int m_bottom = 1;
        private Guid m_targetGuid;

        private bool _btnAppsIsChecked = true;

        /// <summary>
        /// Starts true because the Apps tab is the one marked as selected when the dock opens.
        /// </summary>
        public bool btnAppsIsChecked
        {
            get { return _btnAppsIsChecked; }
            set { _btnAppsIsChecked = value; OnPropertyChanged("btnAppsIsChecked"); }
        }

        private bool _btnMyAppsIsChecked;

        public bool btnMyAppsIsChecked
        {
            get { return _btnMyAppsIsChecked; }
            set { _btnMyAppsIsChecked = value; OnPropertyChanged("btnMyAppsIsChecked"); }
        }

        private bool _btnContentIsChecked;

        public bool btnContentIsChecked
        {
            get { return _btnContentIsChecked; }
            set { _btnContentIsChecked = value; OnPropertyChanged("btnContentIsChecked"); }
        }


        private bool _btnStoreIsChecked;

        public bool btnStoreIsChecked
        {
            get { return _btnStoreIsChecked; }
            set { _btnStoreIsChecked = value; OnPropertyChanged("btnStoreIsChecked"); }
        }

        private bool _btnNewsIsChecked;

        public bool btnNewsIsChecked
        {
            get { return _btnNewsIsChecked; }
            set { _btnNewsIsChecked = value; OnPropertyChanged("btnNewsIsChecked"); }
        }

        private bool _btnHelpIsChecked;

        public bool btnHelpIsChecked
        {
            get { return _btnHelpIsChecked; }
            set { _btnHelpIsChecked = value; OnPropertyChanged("btnHelpIsChecked"); }
        }

        private bool _btnContentVisible = true;

        /// <summary>
        /// The getter ignores the stored value and returns false for the three theme names listed,
        /// so with those themes the content tab stays hidden whatever the setter was given.
        /// </summary>
        public bool BtnContentVisible
        {
            get
            {
                if (ThemeManager.SelectedTheme.Name == "AGA theme" || ThemeManager.SelectedTheme.Name == "DALSARA theme" || ThemeManager.SelectedTheme.Name == "PSS theme")
                    return false;
                return _btnContentVisible;
            }
            set { _btnContentVisible = value; OnPropertyChanged("BtnContentVisible"); }
        }

        private bool _btnStoreVisible = true;
        public bool BtnStoreVisible
        {
            // Visibility comes straight from SettingsModel.StoreTabVisible; assigning this
            // property only raises the change notification, so bindings read that setting again.
            get { return SettingsModel.StoreTabVisible; }
            set { _btnStoreVisible = value; OnPropertyChanged("BtnStoreVisible"); }
        }

        private bool _btnNewsVisible = true;
        public bool BtnNewsVisible
        {
            get
            {
                string value = ThemeManager.GetValue("RssNewsFeed");
                // Only the exact string "-1" for RssNewsFeed hides the news tab; any other result,
                // including null, leaves it visible.
                return value != "-1";
            }
            set { _btnNewsVisible = value; OnPropertyChanged("BtnNewsVisible"); }
        }

        /// <summary>
        /// Dock initialization
        /// </summary>
        public SmartRevitDock()
        {
            InitializeComponent();
            DataContext = this;

            // The frame is published before any click, so code outside the page can use the same
            // frame the tab buttons navigate in.
            ApplicationControllers.MainFrame = AppsWindowFrame;

            ModalContentMessageBoxUtils.modalPresenter = modalPresenter;
            ModalContentMessageBoxUtils.modalContentPresenter = modalContentPresenter;
        }

        /// <summary>
        /// Opens the dock update window; the button is shown only while an update is available.
        /// </summary>
        private void btnDockUpdate_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                UpdateDialog updateDialog = new UpdateDialog();
                updateDialog.ShowDialog();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Sets up the dockable pane. This provides the DockablePaneProfiderData and
        /// Revit automatically creates a new dockable pane. Then the data is passed to
        /// this object, so you can customize it.
        /// </summary>
        /// <param name="data"></param>
        void IDockablePaneProvider.SetupDockablePane(DockablePaneProviderData data)
        {
            // Revit calls this while registering the pane, docks it on the right behind the
            // Properties palette, and starts it 900 units wide.
            data.FrameworkElement = this as System.Windows.FrameworkElement;
            data.InitialState = new DockablePaneState();
            data.InitialState.DockPosition = DockPosition.Right;

            data.InitialState.TabBehind = DockablePanes.BuiltInDockablePanes.PropertiesPalette;
            data.FrameworkElement.Width = 900;
        }

        /// <summary>
        /// Sets the initial docking parameters for the Smart Dock
        /// 
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        /// <param name="top"></param>
        /// <param name="bottom"></param>
        internal void SetInitialDockingParameters(int left, int right, int top, int bottom, DockPosition position, Guid targetGuid)
        {
            m_position = position;
            m_left = left;
            m_right = right;
            m_top = top;
            m_bottom = bottom;
            m_targetGuid = targetGuid;
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            // The handler is copied to a local first, so a subscriber removed between the null
            // check and the call cannot cause a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        #endregion

        #region Design
        /// <summary>
        /// Divides the page size by the device scale; at 150% scaling dx is 1.5, so a width of 900
        /// gives a presenter 600 wide, while before Page_Loaded dx and dy are still 1.
        /// </summary>
        private void Page_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            //the modal presenter resides on the dock, FINALLY!
            modalPresenter.Width = this.Width / dx;
            modalPresenter.Height = this.Height / dy;
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            //this is apparently the way to compute high-dpi screen-width...
            CompositionTarget ct = PresentationSource.FromVisual(this).CompositionTarget;
            // TransformToDevice maps device-independent units to pixels; M11 is the horizontal
            // scale factor and M22 the vertical one.
            System.Windows.Media.Matrix m = ct.TransformToDevice;
            dx = m.M11;
            dy = m.M22;

            //the modal presenter resides on the dock, FINALLY!
            modalPresenter.Width = this.Width / dx;
            modalPresenter.Height = this.Height / dy;

            // GetAdornerLayer returns null when no adorner layer is found above the element, so
            // the prompt adorners are added only once the page has loaded, and only on the first
            // Loaded that finds the buttons without them.
            AdornerLayer buttonsAdornerLayer = AdornerLayer.GetAdornerLayer(gridButtonsContainer);
            // GetAdorners returns null when btnMyTools has no adorners, which is the test that
            // decides whether the adorners are added on this Loaded.
            if (buttonsAdornerLayer.GetAdorners(btnMyTools) == null)
            {
                buttonsAdornerLayer.Add(new PromptAdorner(btnMyTools));
                // The news adorner is added under the check for btnMyTools only, so it is added
                // exactly when the first adorner is.
                buttonsAdornerLayer.Add(new PromptAdorner(btnNews));
            }
        }
        /// <summary>
        /// Both default to 1, meaning no scaling, until Page_Loaded reads the real factors.
        /// </summary>
        private double dx = 1, dy = 1;
        #endregion

        #region Dock buttons events
        private void btnApps_Click(object sender, RoutedEventArgs e)
        {
            btnAppsIsChecked = true;
            btnStoreIsChecked = false;
            btnNewsIsChecked = false;
            btnHelpIsChecked = false;
            btnMyAppsIsChecked = false;
            btnContentIsChecked = false;
            // UseNavigate is false unless changed elsewhere, in which case the frame's Source is
            // set directly and no navigation journal entry is used.
            if (UseNavigate)
                AppsWindowFrame.NavigationService.Navigate(new Uri("AppsMainWindow.xaml", UriKind.Relative));
            else
                AppsWindowFrame.Source = new Uri("AppsMainWindow.xaml", UriKind.Relative);
        }

        private void btnMyApps_Click(object sender, RoutedEventArgs e)
        {
            // Unlike the Apps and Content tabs, this handler first refreshes the Ac.Mui language
            // before loading its page.
            ApplicationControllers.SetAcMuiLanguage();
            btnAppsIsChecked = false;
            btnStoreIsChecked = false;
            btnNewsIsChecked = false;
            btnHelpIsChecked = false;
            btnMyAppsIsChecked = true;
            btnContentIsChecked = false;
            if (UseNavigate)
                AppsWindowFrame.NavigationService.Navigate(new Uri("MyAppsWindow.xaml", UriKind.Relative));
            else
                AppsWindowFrame.Source = new Uri("MyAppsWindow.xaml", UriKind.Relative);


        }

        /// <summary>
        /// The newest implementation: teklia programs are called from
        /// apps and also users are able to create their own shortcut
        /// to teklia bar
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnMyTools_Click(object sender, RoutedEventArgs e)
        {
            ApplicationControllers.SetAcMuiLanguage();
            btnAppsIsChecked = false;
            // Uses the same flag and the same page as btnMyApps_Click, so both buttons light up
            // the My Apps state.
            btnMyAppsIsChecked = true;
            btnStoreIsChecked = false;
            btnNewsIsChecked = false;
            btnHelpIsChecked = false;
            btnContentIsChecked = false;
            if (UseNavigate)
            {
                AppsWindowFrame.Navigate(new Uri("MyAppsWindow.xaml", UriKind.Relative));
                AppsWindowFrame.NavigationService.Navigate(new Uri("MyAppsWindow.xaml", UriKind.Relative));
            }
            else
                AppsWindowFrame.Source = new Uri("MyAppsWindow.xaml", UriKind.Relative);
        }

        private void btnStore_Click(object sender, RoutedEventArgs e)
        {
            ApplicationControllers.SetAcMuiLanguage();
            btnAppsIsChecked = false;
            btnStoreIsChecked = true;
            btnNewsIsChecked = false;
            btnHelpIsChecked = false;
            btnMyAppsIsChecked = false;
            btnContentIsChecked = false;
            if (UseNavigate)
            {
                AppsWindowFrame.Navigate(new Uri("AppStoremainWindow.xaml", UriKind.Relative));
                AppsWindowFrame.NavigationService.Navigate(new Uri("AppStoremainWindow.xaml", UriKind.Relative));
            }
            else
                AppsWindowFrame.Source = new Uri("AppStoremainWindow.xaml", UriKind.Relative);
        }

        private void btnNews_Click(object sender, RoutedEventArgs e)
        {
            ApplicationControllers.SetAcMuiLanguage();
            btnAppsIsChecked = false;
            btnStoreIsChecked = false;
            btnNewsIsChecked = true;
            btnHelpIsChecked = false;
            btnMyAppsIsChecked = false;
            btnContentIsChecked = false;
            if (UseNavigate)
                AppsWindowFrame.NavigationService.Navigate(new Uri("NewsWindow.xaml", UriKind.Relative));
            else
                AppsWindowFrame.Source = new Uri("NewsWindow.xaml", UriKind.Relative);
        }

        private void btnHelp_Click(object sender, RoutedEventArgs e)
        {
            ApplicationControllers.SetAcMuiLanguage();
            btnAppsIsChecked = false;
            btnStoreIsChecked = false;
            btnNewsIsChecked = false;
            btnHelpIsChecked = true;
            btnMyAppsIsChecked = false;
            btnContentIsChecked = false;
            if (UseNavigate)
                AppsWindowFrame.NavigationService.Navigate(new Uri("HelpWindow.xaml", UriKind.Relative));
            else
                AppsWindowFrame.Source = new Uri("HelpWindow.xaml", UriKind.Relative);
        }
        #endregion

        #region Dock Events

        public bool AllowSelectionRetrieve = true;

        /// <summary>
        /// Filled on mouse entry with the element ids Revit has selected, so the pane still knows
        /// the selection after the user's click moves focus into the dock.
        /// </summary>
        public ICollection<ElementId> _selectedIds;


        private bool _entered = false;
        private void Page_MouseEnter(object sender, MouseEventArgs e)
        {
            try
            {
                // The _entered flag limits the read to one per visit; MouseLeave resets it, and
                // when AllowSelectionRetrieve is false the earlier _selectedIds are kept.
                if (!_entered)
                {
                    // If this throws, for example with no active document, the catch skips setting
                    // _entered, so the next MouseEnter tries again.
                    if (AllowSelectionRetrieve)
                        _selectedIds = UIApplicationModel.UIApplication.ActiveUIDocument.Selection.GetElementIds();
                    _entered = true;
                }
            }
            catch { }

        }

        private void Page_MouseLeave(object sender, MouseEventArgs e)
        {
            _entered = false;
        }

        #endregion

        #region Trial message box buttons
        private void ButtonGetTrialCodeClick(object sender, RoutedEventArgs e)
        {
            ActivationModel.SendTrialRequest();
        }

        private void buttonSendClientInfo_Click(object sender, RoutedEventArgs e)
        {
            //Call the properties here. Supress the errors in the labels: this will show the errors in the labels
            ClientInfoSingleton.SupressErrors = false;
            // An empty property name tells WPF bindings that all properties changed, so every
            // field is read again and shows its current error.
            ClientInfoSingleton.OnPropertyChanged(string.Empty);
            // The dialog closes and activation starts only when the client info has no errors;
            // otherwise the now visible messages stay on screen.
            if (!ClientInfoSingleton.HasErrors())
            {
                ModalContentMessageBoxUtils.CloseWindow();
                Views.Activation.ActivationTextBox.ActivateApplication();
            }
        }

        private void ButtonCloseTrialmessageClick(object sender, RoutedEventArgs e)
        {
            ModalContentMessageBoxUtils.CloseWindow();
        }
        #endregion

        private void btnContent_Click_1(object sender, RoutedEventArgs e)
        {
            btnAppsIsChecked = false;
            btnStoreIsChecked = false;
            btnNewsIsChecked = false;
            btnHelpIsChecked = false;
            btnMyAppsIsChecked = false;
            btnContentIsChecked = true;
            if (UseNavigate)
                AppsWindowFrame.NavigationService.Navigate(new Uri("ContentWindow.xaml", UriKind.Relative));
            else
                AppsWindowFrame.Source = new Uri("ContentWindow.xaml", UriKind.Relative);
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {

        }

        // bool used to use navigation or not
        public static bool UseNavigate = false;
    }
}
