using System;

namespace Ixvira.SmartRevit.Models
{
    /// <summary>
    /// Tracks which app and menu group the undocked right-side tree is showing; shared as static
    /// fields.
    /// </summary>
    public class UiStateModel
    {
        public UiStateModel()
        { }

        #region fields

        /// <summary>
        /// Guid of the app of the undocked right side dock tree control
        /// </summary>
        public static string ActiveAppGuid = "";

        /// <summary>
        /// Name of the docable menu of the undocked right side dock 
        /// tree control
        /// </summary>
        public static string ActiveMenuGroupHeader = "";

        #endregion
    }
}
