/*
 * Lets Revit run queued work on its API thread: when the external event fires, Execute runs the
 * pending command from CommandQueueController and discards any exception.
 */
using Autodesk.Revit.UI;
using Ixvira.SmartRevit.Controllers;

namespace Ixvira.SmartRevit.ExternalEvents
{
    class RevitExternalEventHandler : IExternalEventHandler
    {
        public void Execute(UIApplication uiApp)
        {
            try
            {
                CommandQueueController.ExecutePendingCommand();
            }
            catch { }
        }

        public string GetName()
        {
            return "APIExternalEventHandler";
        }
    }
}
