// Stand-in for Revit's database types (RevitAPI.dll, Autodesk.Revit.DB). The stand-in host opens no
// document, so no element, view or selection ever exists; these types only carry the names the
// add-in uses.
namespace Autodesk.Revit.DB
{
    public class ElementSet
    {
        public ElementSet()
        {
        }
    }

    public class ElementId
    {
        internal ElementId()
        {
        }
    }

    public class CategorySet
    {
        public CategorySet()
        {
        }
    }

    public class View
    {
        internal View()
        {
        }
    }
}
