using System;
using System.Collections.Generic;

namespace Ixvira.SmartRevit.Controllers
{
    /// <summary>
    /// Work that must run in Revit's API context waits here until the external event lets Revit
    /// run it.
    /// </summary>
    internal static class CommandQueueController
    {
        internal static Queue<Action> Tasks { get; } = new Queue<Action>();

        internal static void EnqueueTask(Action task)
        {
            Tasks.Enqueue(task);
            ExternalEventsController.RaiseSimplyEvent();
        }

        /// <summary>
        /// Runs the queued tasks in order; a failing task does not stop the others.
        /// </summary>
        internal static void ExecutePendingCommand()
        {
            while (Tasks.Count > 0)
            {
                Action task = Tasks.Dequeue();
                try
                {
                    task();
                }
                catch { }
            }
            // A tool command turns the dock's selection retrieval off while it runs (see
            // AppsMainWindow.XPlorerItem_Click); once the queue is done, the dock takes Revit's
            // selection again.
            DockController.AllowSelectionRetrieve();
        }
    }
}
