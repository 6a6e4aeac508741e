using System.Collections.Generic;
using Ixvira.SmartRevit.Models;

namespace Ixvira.SmartRevit.Controllers.RegisterApp
{
    /// <summary>
    /// Reads the tools that are registered as installed.
    /// </summary>
    internal interface IInstaledAppsReader
    {
        /// <summary>
        /// Loads the installed tools into InstalledAppsModel.LoadedApps.
        /// </summary>
        void LoadInstalledAppsModel();

        List<SmartRevitAppModel> GetInstalledApps();
    }
}
