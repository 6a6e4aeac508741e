/*
 * Builds an app's ribbon by reflection when the app has no IRevitToolbar implementation. The
 * constructor finds a CreateMenu type and its public Create method. Only then does it read the
 * panel and tab names from the app's menu settings, using the assembly's location. CreateToolbar
 * invokes Create and hands back those stored names. HideToolbar does nothing, so hiding relies on
 * the manager's own ribbon visibility changes.
 */
using Ac.AppApi.Models.RevitRibon;
using Ixvira.SmartRevit.Controllers;
using Ixvira.SmartRevit.Utils;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Ixvira.SmartRevit.Models.Revit
{
    public class RevitToolbarCreatorFromReflection : IRevitToolbar
    {

        
        MethodInfo createMenuMethod = null;
        List<string> panelAndTabNames = new List<string>();
        public RevitToolbarCreatorFromReflection(Assembly appAssembly)
        {
            try
            {
                Type t = ReflectionUtils.FindType(appAssembly, "CreateMenu");
                if (t != null)
                {
                    createMenuMethod = t.GetMethod("Create");
                    if (createMenuMethod!=null)
                    {
                        ReadAppFromDtxController c = new ReadAppFromDtxController();
                        panelAndTabNames = c.ReadAppsMenuSettings(appAssembly.Location);
                    }
                }
            }
            catch { }
        }

        public List<string> CreateToolbar(Autodesk.Revit.UI.UIControlledApplication application)
        {
            try
            {
                if (createMenuMethod != null)
                {
                    // Passes the shared controlled application rather than the parameter. The null
                    // target means Create is invoked as a static method.
                    createMenuMethod.Invoke(null, new[] { UIApplicationModel.ControlledApplication } );
                }
                return panelAndTabNames;
            }
            catch { }
            return null;
        }

        public void HideToolbar(Autodesk.Revit.UI.UIControlledApplication application)
        {
            
        }

        public bool IsValid()
        {
            // The manager's fallback is used only when this reports true, meaning the Create
            // method was found.
            return createMenuMethod != null;
        }
    }
}
