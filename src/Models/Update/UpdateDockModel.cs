/*
 * Pairs the running dock's version with the newest one the shop offers. Current is taken from the
 * assembly version. Newest is taken from GetLattestDockFromShop, and its version and description
 * keep their defaults when no dock is returned.
 */
using Ixvira.SmartRevit.Controllers;
using Ixvira.SmartRevit.Models.AppStore;
using Ixvira.SmartRevit.Utils;
using System;
using System.Linq;


namespace Ixvira.SmartRevit.Models.Update
{
    public class UpdateDockModel
    {
        #region prop

        /// <summary>
        /// Info for apps from dock file/s
        /// </summary>
        public DockVersion Current { get => current; set => current = value; }

        /// <summary>
        /// Info from dock that is update
        /// </summary>
        public DockVersion Newest { get => newest; set => newest = value; }
        #endregion
        public UpdateDockModel()
        {
            Current = new DockVersion();
            // new Version(string) throws on a malformed string, and nothing in this constructor
            // catches it.
            Current.Ver = new Version(AssemblyAttributeUtils.AssemblyVersion);

            Dock dock = ApplicationControllers.MyApps.GetLattestDockFromShop();
            Newest = new DockVersion();
            // Without a shop dock, Newest.Ver stays at 0.0 from DockVersion's initializer, so any
            // real current version compares as higher.
            if (dock != null)
            {
                Newest.Ver = new Version(dock.Version);
                Newest.Description = dock.Description;
            }
        }
        DockVersion current;

        DockVersion newest;
    }


    public class DockVersion
    {
        #region prop

        public Version Ver { get => ver; set => ver = value; }

        public string Description { get => description; set => description = value; }
        #endregion

        string description = "";

        /// <summary>
        /// The parameterless Version is 0.0, the lowest value in comparisons.
        /// </summary>
        Version ver = new Version();
    }
}
