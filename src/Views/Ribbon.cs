/*
 * Builds the add-in's ribbon tab and panel in Revit and fills the panel with three push buttons.
 * Each button is described by a Ribbon.Button object whose properties are set first and then
 * turned into a Revit button by CreateButton. A button names the command class Revit loads from
 * this assembly when it is pressed, and its availability setting decides whether it can be used
 * with no document open. The show/hide-dock button is a ToggleButton kept in a static field, so
 * its face can later be switched between two text-and-icon pairs. That switching only works after
 * CreateButton has stored the Revit button.
 */
using System;
using System.Text;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using System.Windows.Media.Imaging;
using System.Windows;
using System.Diagnostics;
using System.Windows.Media;
using System.Drawing;
using Ixvira.SmartRevit.Models;
using Ixvira.SmartRevit.Controllers;
using Ixvira.SmartRevit.Helpers;
using Autodesk.Revit.Attributes;

namespace Ixvira.SmartRevit.Views
{
    internal class Ribbon
    {
        /// <summary>
        /// Static so the toggle built in CreateRibbon can still be reached afterwards to flip its
        /// face; it stays null until CreateRibbon has run.
        /// </summary>
        internal static ToggleButton ShowHideDock;

        /// <summary>
        /// Creates all the ribbon buttons for this application
        /// </summary>
        /// <param name="uiaApp"></param>
        internal void CreateRibbon(UIControlledApplication uiaApp)
        {
            // If any call below throws, the empty catch ends the method, so the buttons after the
            // failing step are never added and nothing is reported.
            try
            {
                uiaApp.CreateRibbonTab(Ac.Mui.Localization.GetString("ribbonTabTools4Bim", "TOOLS 4 BIM"));
                // The panel is attached to the tab by its text, so the same localized string is
                // requested again here to match the tab created on the previous line.
                RibbonPanel rp = uiaApp.CreateRibbonPanel(Ac.Mui.Localization.GetString("ribbonTabTools4Bim", "TOOLS 4 BIM"), Ac.Mui.Localization.GetString("ribbonPanelTools4Bim", "TOOLS 4 BIM"));

                ShowHideDock = new Ixvira.SmartRevit.Views.Ribbon.ToggleButton();
                // NormalMode sets no availability class, so this button follows Revit's default
                // availability, unlike the Options and About buttons below.
                ShowHideDock.ButtonAvailability = Ribbon.ButtonAvailability.NormalMode;
                ShowHideDock.ParentRibbonPanel = rp;
                ShowHideDock.ClassToStart = "Ixvira.SmartRevit.Controllers.DockVisibilityController";
                ShowHideDock.ButtonName = "ShowHideDock";
                ShowHideDock.ButtonText = Ac.Mui.Localization.GetString("buttonHideDock", "Hide Dock");
                ShowHideDock.Icon = Properties.Resources.not_show__32x32_;
                // Holds the second face, which SwitchButtonContent shows while the status is On;
                // the primary text and icon above are what CreateButton puts on the button first.
                ShowHideDock.SecondaryButtonText = Ac.Mui.Localization.GetString("buttonShowDock", "Show Dock");
                ShowHideDock.SecondaryIcon = Properties.Resources.show__32x32_;
                // Must run before any Toggle or status change, because those write to the Revit
                // button that this call stores.
                ShowHideDock.CreateButton();
                Ribbon.Button optionsButton = new Ribbon.Button();
                optionsButton.ParentRibbonPanel = rp;
				// NoDocEnabled makes CreateButton attach the always-available class, so Options
				// can be opened even when no project is open.
				optionsButton.ButtonAvailability = Ribbon.ButtonAvailability.NoDocEnabled;
                optionsButton.ClassToStart = "Ixvira.SmartRevit.Controllers.OptionsFormVisibilityController";
                optionsButton.ButtonName = "Options";
                optionsButton.ButtonText = Ac.Mui.Localization.GetString("buttonOptions", "Options");
                optionsButton.Icon = Properties.Resources.Options_32x32_;
                optionsButton.CreateButton();
                Ribbon.Button aboutButton = new Ribbon.Button();
                aboutButton.ParentRibbonPanel = rp;
                aboutButton.ButtonAvailability = Ribbon.ButtonAvailability.NoDocEnabled;
                aboutButton.ClassToStart = "Ixvira.SmartRevit.Controllers.AboutBoxVisibilityController";
                aboutButton.ButtonName = "About";
                aboutButton.ButtonText = Ac.Mui.Localization.GetString("buttonAbout", "About");
                aboutButton.Icon = Properties.Resources.About_32x32_;
                aboutButton.CreateButton();
            }
            catch
            {
            }

        }

        //General settings
        internal enum ButtonAvailability
        {
            /// <summary>
            /// Leaves the button with Revit's default availability; CreateButton attaches no
            /// availability class in this case.
            /// </summary>
            NormalMode = 0,
            /// <summary>
            /// CreateButton maps this value to the ButtonAlwaysAvailable availability class.
            /// </summary>
            NoDocEnabled = 1
        }

        /// <summary>
        /// Class holding information about a single button
        /// </summary>
        internal class Button
        {
            /// <summary>
            /// Filled by CreateButton with the button Revit returns; it stays null before that, and
            /// ToggleButton changes the button's face through it.
            /// </summary>
            protected RibbonButton icButton;
            private RibbonPanel icParentRibbonPanel;
            private ButtonAvailability icButtonAvailability;
            /// <summary>
            /// Full type name of the command class Revit instantiates from this assembly when the
            /// button is pressed.
            /// </summary>
            private string icClassToStart;
            /// <summary>
            /// Internal name of the Revit button; it is passed as the first argument of
            /// PushButtonData and is separate from the text shown on the ribbon.
            /// </summary>
            private string icButtonName;
            private string icButtonText;
            private string icToolTipTitle;
            private string icToolTipMessage;
            private Bitmap icIcon;
            private Bitmap icTooltipImage;

            internal RibbonPanel ParentRibbonPanel
            {
                get
                {
                    return icParentRibbonPanel;
                }
                set
                {
                    icParentRibbonPanel = value;
                }
            }

            internal ButtonAvailability ButtonAvailability
            {
                get
                {
                    return icButtonAvailability;
                }
                set
                {
                    icButtonAvailability = value;
                }
            }

            internal string ClassToStart
            {
                get
                {
                    return icClassToStart;
                }
                set
                {
                    icClassToStart = value;
                }
            }

            internal string ButtonName
            {
                get
                {
                    return icButtonName;
                }
                set
                {
                    icButtonName = value;
                }
            }

            internal string ButtonText
            {
                get
                {
                    return icButtonText;
                }
                set
                {
                    icButtonText = value;
                }
            }

            internal string ToolTipMessage
            {
                get
                {
                    return icToolTipMessage;
                }
                set
                {
                    icToolTipMessage = value;
                }
            }

            internal string ToolTipTitle
            {
                get
                {
                    return icToolTipTitle;
                }
                set
                {
                    icToolTipTitle = value;
                }
            }

            internal Bitmap Icon
            {
                get
                {
                    return icIcon;
                }
                set
                {
                    icIcon = value;
                }
            }

            internal Bitmap TooltipImage
            {
                get
                {
                    return icTooltipImage;
                }
                set
                {
                    icTooltipImage = value;
                }
            }

            /// <summary>
            /// Creates a button based on the info specified in properties
            /// </summary>
            internal void CreateButton()
            {
                // The assembly path comes from ConstantsModel, so Revit looks up ClassToStart in
                // the same DLL that holds this code.
                PushButtonData prbdButton = new PushButtonData(icButtonName, icButtonText, ConstantsModel.AssemblyPath.LocalPath, icClassToStart);
                // The same 32x32 bitmap is converted twice and used for both the large and the
                // small image, so ParentRibbonPanel and Icon must be set before this call.
                prbdButton.LargeImage = ConvertFromImage(icIcon);
                prbdButton.Image = ConvertFromImage(icIcon);

                if (icButtonAvailability == ButtonAvailability.NoDocEnabled)
                {
                    prbdButton.AvailabilityClassName = "Ixvira.SmartRevit.Views.ButtonAlwaysAvailable";
                }
                // AddItem returns a general ribbon item; the cast keeps it as a RibbonButton so
                // that its text and images can be changed later.
                icButton = (RibbonButton)icParentRibbonPanel.AddItem(prbdButton);
            }

            protected System.Windows.Media.Imaging.BitmapSource ConvertIcon(System.Drawing.Icon Icon)
            {
                return System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(
                        Icon.Handle,
                        new Int32Rect(0, 0, Icon.Width, Icon.Height),
                        System.Windows.Media.Imaging.BitmapSizeOptions.FromWidthAndHeight(Icon.Width, Icon.Height));
            }

            protected System.Windows.Media.Imaging.BitmapSource ConvertFromImage(Bitmap Image)
            {
                // GetHbitmap creates a separate GDI bitmap from the managed Bitmap, which is why
                // the handle has to be deleted explicitly below.
                IntPtr hBitMap = Image.GetHbitmap();

                BitmapSource img = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(
                    hBitMap, IntPtr.Zero, System.Windows.Int32Rect.Empty,
                    System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
                // The image holds its own copy, so the bitmap handle is released here.
                DeleteObject(hBitMap);
                return img;
            }

            [System.Runtime.InteropServices.DllImport("gdi32.dll")]
            private static extern bool DeleteObject(IntPtr hObject);
        }

        /// <summary>
        /// Status of a button on/off status
        /// </summary>
        internal enum ToggleStatus
        {
            On = 0,
            Off = 1
        }

        /// <summary>
        /// Class holing info for a ToggleButton object
        /// </summary>
        internal class ToggleButton : Button
        {
            /// <summary>
            /// Starts as On in the constructor; only Toggle, the ToggleStatus setter and
            /// ToggleStatusDependentOnDockVisibility change it.
            /// </summary>
            private ToggleStatus icToggleStatus;
            private string icSecondaryButtonText;
            private Bitmap icSecondaryIcon;

            internal ToggleButton()
            {
                icToggleStatus = ToggleStatus.On;
            }

            internal ToggleStatus ToggleStatus
            {
                get
                {
                    return this.icToggleStatus;
                }
                set
                {
                    // The setter redraws at once, so assigning ToggleStatus before CreateButton
                    // fails on the still-null icButton.
                    this.icToggleStatus = value;
                    SwitchButtonContent();
                }
            }

            internal string SecondaryButtonText
            {
                get
                {
                    return this.icSecondaryButtonText;
                }
                set
                {
                    this.icSecondaryButtonText = value;
                }
            }

            internal Bitmap SecondaryIcon
            {
                get
                {
                    return this.icSecondaryIcon;
                }
                set
                {
                    this.icSecondaryIcon = value;
                }
            }

            /// <summary>
            /// Changes the button status
            /// </summary>
            internal void Toggle()
            {
                // Flips between the two states and redraws each time; for example, On becomes Off
                // and the face goes back to ButtonText and Icon.
                if (icToggleStatus == ToggleStatus.On)
                {
                    icToggleStatus = ToggleStatus.Off;
                    SwitchButtonContent();
                }
                else
                {
                    icToggleStatus = ToggleStatus.On;
                    SwitchButtonContent();
                }
            }

            /// <summary>
            /// Switches the button's face.
            /// </summary>
            private void SwitchButtonContent()
            {
                // On shows the secondary pair and Off shows the primary pair; for the dock button,
                // Off means "Hide Dock" with the not-show icon.
                if (icToggleStatus == ToggleStatus.On)
                {
                    icButton.ItemText = this.icSecondaryButtonText;
                    // Each switch converts the bitmap again through ConvertFromImage instead of
                    // reusing an earlier image.
                    icButton.LargeImage = ConvertFromImage(icSecondaryIcon);
                    icButton.Image = ConvertFromImage(icSecondaryIcon);
                }
                else
                {
                    icButton.ItemText = ButtonText;
                    icButton.LargeImage = ConvertFromImage(Icon);
                    icButton.Image = ConvertFromImage(Icon);
                }
            }

            internal void ToggleStatusDependentOnDockVisibility()
            {
                // Any exception, including a null icButton before CreateButton has run, is
                // swallowed, so the face simply stays as it was.
                try
                {
                    //Use this private variable just in case the user has closed the dock (so that the Dockable pane is null)
                    if (DockController.DockablePane != null &&
                        DockController.DockablePane.IsShown())
                    {
                        // When the pane exists and is shown, the status becomes Off so the face
                        // offers hiding it; when the pane is missing or hidden, On offers showing
                        // it.
                        icToggleStatus = Ixvira.SmartRevit.Views.Ribbon.ToggleStatus.Off;
                    }
                    else
                    {
                        icToggleStatus = Ixvira.SmartRevit.Views.Ribbon.ToggleStatus.On;
                    }
                    //Switch the content. On off:
                    SwitchButtonContent();
                }
                catch
                {
                }
            }
        }
    }
}
