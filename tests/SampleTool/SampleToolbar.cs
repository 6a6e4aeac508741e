using System;
using System.Collections.Generic;
using Ac.AppApi.Models.RevitRibon;
using Autodesk.Revit.UI;

namespace SampleTool
{
    /// <summary>
    /// The tool's own base for its toolbars, declared before the toolbar itself.
    /// </summary>
    public abstract class ToolbarBase : IRevitToolbar
    {
        public abstract List<string> CreateToolbar(UIControlledApplication application);

        public void HideToolbar(UIControlledApplication application)
        {
        }
    }

    /// <summary>
    /// Builds the tool's own ribbon panel, as a tool from the store does.
    /// </summary>
    public class SampleToolbar : ToolbarBase
    {
        public const string TabName = "Sample Tools";
        public const string PanelName = "Sample Panel";

        public override List<string> CreateToolbar(UIControlledApplication application)
        {
            try
            {
                application.CreateRibbonTab(TabName);
            }
            catch (ArgumentException) { }
            try
            {
                application.CreateRibbonPanel(TabName, PanelName);
            }
            catch (ArgumentException) { }
            return new List<string> { PanelName, TabName };
        }
    }
}
