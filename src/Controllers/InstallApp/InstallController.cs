/*
 * Declares a public class holding only an empty region, with no members.
 */
using System.Windows;
using System.Windows.Controls;
using Ixvira.SmartRevit.Models;
using Ixvira.SmartRevit.Utils;

namespace Ixvira.SmartRevit.Controllers.InstallApp
{
    public class InstallController
	{
        #region Controllers
      	#endregion
	}
}
