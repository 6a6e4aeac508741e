/*
 * Makes a Revit external command available in every context by returning true whatever the
 * application or selected categories.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;


namespace Ixvira.SmartRevit.Views
{
   class ButtonAlwaysAvailable : IExternalCommandAvailability
  {
       #region  IExternalCommandAvailability Members

       public bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
       {
           return true;
       }

       #endregion
   }

}
