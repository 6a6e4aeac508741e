using Ac.AppApi.Models.Menu;
using Ac.Dock.Api.Model.Apps;
using Ixvira.SmartRevit.Models.Revit;
using System.Reflection;

namespace Ixvira.SmartRevit.Models
{
    public class SmartRevitAppModel : SmartRevitAppBase
    {
        #region fields




        private Assembly icAssembly;

        DocableMenu menu;


        AppRevitToolbarManager toolbarManager;


        bool isCreateRevitToolbar;




        #endregion


        #region prop



        /// <summary>
        /// Changing this raises a notification for this property and also one with an empty name,
        /// so bindings refresh every property. It is the registry value RevitToolbarIsVisible, which
        /// RegisterApp writes from IsVisibleInRevitRibbon, so that property follows it.
        /// </summary>
        public bool IsCreateRevitToolbar
        {
            get
            {
                return isCreateRevitToolbar;
            }

            set
            {
                isCreateRevitToolbar = value;
                IsVisibleInRevitRibbon = value;
                OnPropertyChanged("IsCreateRevitToolbar");
                OnPropertyChanged("");
            }
        }



        /// <summary>
        /// The tool's loaded assembly, set from outside; it is not read in this class.
        /// </summary>
        internal Assembly Assembly
        {
            get
            {
                return icAssembly;
            }

            set
            {
                icAssembly = value;
            }
        }

        internal DocableMenu Menu
        {
            get
            {
                return menu;
            }

            set
            {
                menu = value;
            }
        }


        /// <summary>
        /// Null when no ribbon builder was found; CreateOrHide and Create then do nothing.
        /// </summary>
        internal AppRevitToolbarManager ToolbarManager
        {
            get
            {
                return toolbarManager;
            }

            set
            {
                toolbarManager = value;
            }
        }


        #endregion


        #region constructors

        public SmartRevitAppModel()
            : base()
        {


        }
        #endregion


    }
}
