/*
 * Keeps process-wide static state about apps loaded in Revit: a single observable collection of
 * SmartRevitAppModel items and a shared list of uninstalled app names. Callers look up an app by
 * GUID or ask whether any app is visible in the tool window; both walk the same collection.
 */
using Ac.Dock.Api.Model.Apps;
using Ixvira.SmartRevit.Controllers;
using Ixvira.SmartRevit.Utils;
using Ixvira.SmartRevit.Views.WPF;
using System;
using System.Collections.Generic;

namespace Ixvira.SmartRevit.Models
{
    class InstalledAppsModel
    {
        #region singleton
       
        /// <summary>
        /// One collection shared by all callers; LoadedApps always returns this same instance.
        /// </summary>
        static ObservableCollectionWithItemChangeEvent<SmartRevitAppModel> icLoadedApps = new ObservableCollectionWithItemChangeEvent<SmartRevitAppModel>();

        public static List<string> UninstalledApps = new List<string>();

        /// <summary>
        /// all apps installed in Revit
        /// </summary>
        public static ObservableCollectionWithItemChangeEvent<SmartRevitAppModel> LoadedApps
        {
            get
            {
                return icLoadedApps;
            }
        }

        /// <summary>
        /// Matches case-insensitively by lowering both GUIDs, so neither appGuid nor any AppGUID
        /// may be null; returns the first match, or null.
        /// </summary>
        public static SmartRevitAppModel FindApp(string appGuid)
        {
            SmartRevitAppModel foundApp = null;
            foreach (var app in LoadedApps)
            {
                if (app.AppGUID.ToLower() == appGuid.ToLower())
                {
                    foundApp = app;
                    break;
                }
            }

            return foundApp;
        }

        #endregion singleton

        #region sort apps

        /// <summary>
        /// Orders null entries before non-null ones, then by AppName using culture-sensitive
        /// string.Compare.
        /// </summary>
        private static int CompareLoadedAppsByAlphabeticName(SmartRevitAppModel x, SmartRevitAppModel y)
        {
            if (x == null)
            {
                if (y == null)
                {
                    return 0;
                }
                else
                {
                    return -1;
                }
            }
            else
            {
                if (y == null)
                    return 1;

                return string.Compare(x.AppName, y.AppName);
            }
        }

        #endregion sort apps


        #region get app array header and footer buttons methods

        /// <summary>
        /// Returns true at the first app with IsVisibleInAppWindow set; an empty collection or any
        /// exception during the walk gives false.
        /// </summary>
        public static bool IsAnyAppVisibleInToolTab()
        {
            try
            {
                if (LoadedApps != null && LoadedApps.Count > 0)
                {
                    foreach (SmartRevitAppModel app in LoadedApps)
                    {
                        if (app.IsVisibleInAppWindow == true)
                            return true;
                    }
                }

                return false;
            }
            catch { }

            return false;
        }

        #endregion
    }
}
