/*
 * Declares an internal class with an empty region and no members.
 */
using System.Windows.Controls;
using Ixvira.SmartRevit.Utils;

namespace Ixvira.SmartRevit.Controllers
{
    class AppStoreController
    {
        #region Controllers

        #endregion
    }
}
