/*
 * Holds the Revit controlled application and the most recent usable UI application in static
 * fields shared across the add-in. ControlledApplication is a plain store. The UIApplication
 * setter filters what it accepts. OverrideUIApplication offers a way to replace the stored
 * application without that filter.
 */
using SRCTRL = Ixvira.SmartRevit.Controllers;
using System.ServiceModel;
using Ixvira.SmartRevit.Utils;

namespace Ixvira.SmartRevit.Models
{
    class UIApplicationModel
    {
        #region fields
        static Autodesk.Revit.UI.UIControlledApplication controlledApplication;



        /// <summary>
        /// UiDocument last opened
        /// </summary>
        static Autodesk.Revit.UI.UIApplication icUIApplication;



        #endregion



        #region prop



        /// <summary>
        /// UIControlledApplication 
        /// </summary>
        internal static Autodesk.Revit.UI.UIControlledApplication ControlledApplication
        {
            get
            {
                return controlledApplication;
            }

            set
            {
                controlledApplication = value;
            }
        }




        /// <summary>
        /// UiDocument last opened
        /// </summary>
        internal static Autodesk.Revit.UI.UIApplication UIApplication
        {
            get
            {
                return icUIApplication;
            }

            // The first value is always stored, even null. After that, a new value replaces the
            // old one only when it is non-null and has an active UI document with an active view,
            // so an application with no open view keeps the previous one.
            set
            {
                Autodesk.Revit.UI.UIApplication newUIApp = value;
                if (icUIApplication == null)
                {
                    icUIApplication = value;
                }
                else
                {
                    if (newUIApp != null)
                    {
                        if (newUIApp.ActiveUIDocument != null)
                        {
                            if (newUIApp.ActiveUIDocument.ActiveView != null)
                            {
                                icUIApplication = value;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the stored application unconditionally, including with null, bypassing the
        /// active-view checks of the setter.
        /// </summary>
        internal static void OverrideUIApplication(Autodesk.Revit.UI.UIApplication UIApplication)
        {
            icUIApplication = UIApplication;
        }


        #endregion
    }


}
