/*
 * Revit external command that opens the about box without blocking and always reports success; the
 * transaction mode is read-only.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Ixvira.SmartRevit.Views;

namespace Ixvira.SmartRevit.Controllers
{
    [Regeneration(RegenerationOption.Manual), Transaction(TransactionMode.ReadOnly)]
    public class AboutBoxVisibilityController : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            FormAboutBox form = new FormAboutBox();
            form.Show();
            return Result.Succeeded;
        }
    }
}
