namespace Ixvira.SmartRevit.Models.AppStore
{
    /// <summary>
    /// The store page's filter; it filters nothing yet.
    /// </summary>
    public class AppStoreFilterModel
    {
    }
}
