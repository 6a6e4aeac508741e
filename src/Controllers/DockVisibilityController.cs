using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Ixvira.SmartRevit.Views;

namespace Ixvira.SmartRevit.Controllers
{
    /// <summary>
    /// The ribbon's Show/Hide Dock command: shows a hidden dock, hides a shown one, and re-faces
    /// the toggle to match.
    /// </summary>
    [Regeneration(RegenerationOption.Manual), Transaction(TransactionMode.ReadOnly)]
    public class DockVisibilityController : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            DockablePane pane = DockController.DockablePane;
            DockController.SetDockVisibility(pane == null || !pane.IsShown());
            return Result.Succeeded;
        }
    }
}
