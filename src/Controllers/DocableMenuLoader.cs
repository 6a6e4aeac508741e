using System.IO;
using Ac.AppApi.Models.Menu;
using Ixvira.SmartRevit.Models;

namespace Ixvira.SmartRevit.Controllers
{
    /// <summary>
    /// Loads the dock menu a tool describes in its .dtx file.
    /// </summary>
    internal static class DocableMenuLoader
    {
        /// <summary>
        /// Sets and returns the tool's menu; null when it has none. A menu item's assembly path is
        /// taken relative to the tool's folder, and a blank one means the tool's own assembly.
        /// </summary>
        internal static DocableMenu LoadMenus(SmartRevitAppModel app)
        {
            AppDtx dtx = ReadAppFromDtxController.ReadDtx(app.AssemblyLocation);
            DocableMenu menu = dtx == null || dtx.Menu == null || dtx.Menu.MenuGroups.Count == 0 ? null : dtx.Menu;
            if (menu != null)
            {
                string folder = Path.GetDirectoryName(app.AssemblyLocation);
                foreach (DocableMenuGroup group in menu.MenuGroups)
                {
                    foreach (DockableMenuItem item in group.MenuItems)
                    {
                        item.AssemblyPath = string.IsNullOrWhiteSpace(item.AssemblyPath) ? app.AssemblyLocation : Path.Combine(folder, item.AssemblyPath);
                    }
                }
            }
            app.Menu = menu;
            return menu;
        }
    }
}
