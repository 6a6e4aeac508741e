/*
 * Revit command, declared read-only, that shows the options form modally and returns Succeeded
 * once the dialog closes, whatever the user chose there.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Ixvira.SmartRevit.Views;

namespace Ixvira.SmartRevit.Controllers
{
  [Regeneration(RegenerationOption.Manual)]
  [Transaction(TransactionMode.ReadOnly)]
  public class OptionsFormVisibilityController : IExternalCommand
  {

    public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
    {

      var optionsForm = new OptionsForm();
      optionsForm.ShowDialog();

      return Result.Succeeded;
    }
  }
}
