// Stand-in for Revit's session objects (RevitAPIUI.dll, Autodesk.Revit.UI and
// Autodesk.Revit.UI.Selection): UIApplication, UIDocument, Selection, ExternalCommandData and
// ExternalEvent. The stand-in host never opens a document, so ActiveUIDocument is always null.
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI
{
    public class UIApplication
    {
        public UIApplication()
        {
        }

        /// <summary>
        /// Always null: no document is open in the stand-in host.
        /// </summary>
        public UIDocument ActiveUIDocument
        {
            get { return null; }
        }

        /// <summary>
        /// Revit calls the handler when the dragged data is dropped on a view of the active
        /// document. The stand-in has no document and so no view to drop on: the handler is never
        /// called.
        /// </summary>
        public static void DoDragDrop(object data, IDropHandler handler)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }
            if (handler == null)
            {
                throw new ArgumentNullException("handler");
            }
        }
    }

    /// <summary>
    /// Never created by the stand-in host (no document is ever open).
    /// </summary>
    public class UIDocument
    {
        private UIDocument()
        {
        }

        public View ActiveView
        {
            get { return null; }
        }

        public Autodesk.Revit.UI.Selection.Selection Selection
        {
            get { return new Autodesk.Revit.UI.Selection.Selection(); }
        }
    }

    public class ExternalCommandData
    {
        /// <summary>
        /// Non-public, as in Revit; the add-in creates it by reflection.
        /// </summary>
        internal ExternalCommandData()
        {
        }

        public UIApplication Application { get; set; }
    }

    /// <summary>
    /// Raise runs the handler at once on the calling thread, with a new UIApplication, where
    /// Revit would run it on its own thread when it is next idle.
    /// </summary>
    public class ExternalEvent
    {
        private readonly IExternalEventHandler handler;

        private ExternalEvent(IExternalEventHandler handler)
        {
            this.handler = handler;
        }

        public static ExternalEvent Create(IExternalEventHandler handler)
        {
            if (handler == null)
            {
                throw new ArgumentNullException("handler");
            }
            return new ExternalEvent(handler);
        }

        public void Raise()
        {
            handler.Execute(new UIApplication());
        }
    }
}

namespace Autodesk.Revit.UI.Selection
{
    public class Selection
    {
        internal Selection()
        {
        }

        /// <summary>
        /// Always empty: nothing can be selected without a document.
        /// </summary>
        public ICollection<ElementId> GetElementIds()
        {
            return new List<ElementId>();
        }

        /// <summary>
        /// Nothing to select without a document.
        /// </summary>
        public void SetElementIds(ICollection<ElementId> elementIds)
        {
        }
    }
}
