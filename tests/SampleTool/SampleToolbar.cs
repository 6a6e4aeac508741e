using System;
using System.Collections.Generic;
using Ac.AppApi.Models.RevitRibon;
using Autodesk.Revit.UI;

namespace SampleTool
{
    /// <summary>
    /// Builds the tool's own ribbon panel, as a tool from the store does.
    /// </summary>
    public class SampleToolbar : IRevitToolbar
    {
        public const string TabName = "Sample Tools";
        public const string PanelName = "Sample Panel";

        public List<string> CreateToolbar(UIControlledApplication application)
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

        public void HideToolbar(UIControlledApplication application)
        {
        }
    }
}
