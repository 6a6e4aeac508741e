using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Autodesk.Revit.UI;
using Ixvira.SmartRevit.ExternalEvents;

namespace Ixvira.SmartRevit.Controllers
{
    /// <summary>
    /// Holds the external event through which Revit runs the queued commands.
    /// </summary>
    internal static class ExternalEventsController
    {
        private static ExternalEvent simplyEvent;

        /// <summary>
        /// Revit allows external events to be created only while it starts the add-in.
        /// </summary>
        internal static void CreateSimplyEvent()
        {
            simplyEvent = ExternalEvent.Create(new RevitExternalEventHandler());
        }

        internal static void RaiseSimplyEvent()
        {
            if (simplyEvent != null)
            {
                simplyEvent.Raise();
            }
        }

        internal static void GiveFocusToRevitWindow()
        {
            try
            {
                SetForegroundWindow(Process.GetCurrentProcess().MainWindowHandle);
            }
            catch { }
        }

        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);
    }
}
