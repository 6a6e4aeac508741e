// Stand-in for the add-in maker's library Ac.AppApi (contracts between the dock and its tools),
// written from the callers in src/.
using System.Collections.Generic;
using Autodesk.Revit.UI;

namespace Ac.AppApi.Models.Menu
{
    /// <summary>
    /// A tool's dock menu: groups of commands. Plain XmlSerializer-friendly classes.
    /// </summary>
    public class DocableMenu
    {
        public DocableMenu()
        {
            MenuGroups = new List<DocableMenuGroup>();
        }

        public List<DocableMenuGroup> MenuGroups { get; set; }
    }

    public class DocableMenuGroup
    {
        public DocableMenuGroup()
        {
            Definition = new MenuGroupDefinition();
            MenuItems = new List<DockableMenuItem>();
        }

        public MenuGroupDefinition Definition { get; set; }

        public List<DockableMenuItem> MenuItems { get; set; }
    }

    public class MenuGroupDefinition
    {
        public MenuGroupDefinition()
        {
        }

        /// <summary>
        /// The group's header.
        /// </summary>
        public string Text { get; set; }
    }

    /// <summary>
    /// One command: the class ClassName in the assembly at AssemblyPath, shown as Text.
    /// </summary>
    public class DockableMenuItem
    {
        public DockableMenuItem()
        {
        }

        public string AssemblyPath { get; set; }

        public string ClassName { get; set; }

        public string Text { get; set; }
    }
}

namespace Ac.AppApi.Models.RevitRibon
{
    /// <summary>
    /// Implemented in a tool's assembly to build its own Revit ribbon; CreateToolbar returns
    /// the names of the panels and tabs it made.
    /// </summary>
    public interface IRevitToolbar
    {
        List<string> CreateToolbar(UIControlledApplication application);

        void HideToolbar(UIControlledApplication application);
    }
}

namespace Ac.AppApi.Controllers.Interfaces
{
    /// <summary>
    /// Implemented by a tool's dock command; the dock calls Start in Revit's API context.
    /// </summary>
    public interface ISmartRevitAppWithResult
    {
        void Start(UIApplication uiApp);
    }
}
