/*
 * Declares the AboutController class, which has no members.
 */
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.Attributes;

namespace Ixvira.SmartRevit.Controllers
{
    class AboutController
    {
    }
}
