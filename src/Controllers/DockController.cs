/*
 * Holds the add-in's dock page and the Revit pane that shows it. RegisterDockablePane creates the
 * page and registers it under PaneId, and from then on DockablePane looks the pane up through
 * UIApplicationModel.ControlledApplication. SetDockVisibility shows or hides that pane and
 * re-faces the ribbon toggle. AllowSelectionRetrieve and SetSelection move the selection between
 * the dock and Revit's active document. SmartRevitDock stays null until RegisterDockablePane runs,
 * so AllowSelectionRetrieve does nothing before then.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Ixvira.SmartRevit.Models;
using Ixvira.SmartRevit.Views;

namespace Ixvira.SmartRevit.Controllers
{
    /// <summary>
    /// The dock page and the Revit pane that shows it.
    /// </summary>
    internal static class DockController
    {
        internal static readonly DockablePaneId PaneId = new DockablePaneId(ConstantsModel.SmartRevitDockGuid);

        internal static SmartRevitDock SmartRevitDock { get; private set; }

        /// <summary>
        /// Null while the pane is not registered.
        /// </summary>
        internal static DockablePane DockablePane
        {
            get
            {
                // Any exception from the lookup becomes null, so callers test for null instead of
                // catching.
                try
                {
                    return UIApplicationModel.ControlledApplication.GetDockablePane(PaneId);
                }
                catch
                {
                    return null;
                }
            }
        }

        internal static void RegisterDockablePane(UIControlledApplication application)
        {
            SmartRevitDock = new SmartRevitDock();
            // The pane's title comes from the localized string "labelTOOLS4BIMDock".
            application.RegisterDockablePane(PaneId, Ac.Mui.Localization.GetString("labelTOOLS4BIMDock"), SmartRevitDock);
        }

        internal static void SetDockVisibility(bool visible)
        {
            DockablePane pane = DockablePane;
            if (pane != null)
            {
                if (visible)
                {
                    pane.Show();
                }
                else
                {
                    pane.Hide();
                }
            }
            // The toggle is re-faced even when no pane was found, so its look follows the pane's
            // state either way.
            Ribbon.ShowHideDock.ToggleStatusDependentOnDockVisibility();
        }

        /// <summary>
        /// Lets the dock take Revit's selection again when the pointer enters it.
        /// </summary>
        internal static void AllowSelectionRetrieve()
        {
            if (SmartRevitDock != null)
            {
                SmartRevitDock.AllowSelectionRetrieve = true;
            }
        }

        /// <summary>
        /// Gives Revit back the selection the dock remembered.
        /// </summary>
        internal static void SetSelection(ICollection<ElementId> elementIds)
        {
            // With null ids, no UI application or no active document, the call does nothing.
            if (elementIds != null && UIApplicationModel.UIApplication != null && UIApplicationModel.UIApplication.ActiveUIDocument != null)
            {
                UIApplicationModel.UIApplication.ActiveUIDocument.Selection.SetElementIds(elementIds);
            }
        }
    }
}
