// Stand-in for Revit's UI event arguments (RevitAPIUI.dll, Autodesk.Revit.UI.Events): the type of
// UIControlledApplication.ViewActivated, which the stand-in host never raises.
using System;

namespace Autodesk.Revit.UI.Events
{
    public class ViewActivatedEventArgs : EventArgs
    {
        internal ViewActivatedEventArgs()
        {
        }
    }
}
