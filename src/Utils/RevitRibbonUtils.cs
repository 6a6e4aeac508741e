/*
 * Finds a ribbon tab and panel in the Revit UI by matching the tab Id and a panel source Id built
 * from both names. If nothing matches, it searches the Add-Ins tab for a panel with the same name.
 * Both outputs stay null when neither search succeeds.
 */
using Autodesk.Windows;

namespace Ixvira.SmartRevit.Utils
{
    public static class RevitRibbonUtils
    {
        public static void Find(string tabName, string panelName, out RibbonTab foundTab, out RibbonPanel foundPanel)
        {
            foundTab = null;
            foundPanel = null;

            RibbonControl ribbon = ComponentManager.Ribbon;
            // The break below leaves only the panel loop, so the remaining tabs are still scanned.
            foreach (RibbonTab ribbonTab in ribbon.Tabs)
            {
                if (ribbonTab.Id == tabName)
                {
                    foreach (RibbonPanel ribbonPanel in ribbonTab.Panels)
                    {
                        // Example: tab MyTab with panel Tools matches a panel whose Source.Id is
                        // CustomCtrl_%MyTab%Tools.
                        if (ribbonPanel.Source.Id == "CustomCtrl_%" + tabName + "%" + panelName)
                        {
                            foundTab = ribbonTab;
                            foundPanel = ribbonPanel;
                            break;
                        }
                    }
                }
            }

            if (foundTab == null && foundPanel == null)
            {
                foreach (RibbonTab ribbonTab in ribbon.Tabs)
                {
                    if (ribbonTab.Id == "Add-Ins")
                    {
                        foreach (RibbonPanel ribbonPanel in ribbonTab.Panels)
                        {
                            if (ribbonPanel.Source.Id == "CustomCtrl_%Add-Ins%" + panelName)
                            {
                                foundTab = ribbonTab;
                                foundPanel = ribbonPanel;
                                break;
                            }
                        }
                        // Only the first tab with Id Add-Ins is searched, whether or not the panel
                        // was found there.
                        break;
                    }
                }
            }
        }
    }
}
