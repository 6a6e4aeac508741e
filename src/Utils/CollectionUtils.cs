using System.Collections;

namespace Ixvira.SmartRevit.Utils
{
    public static class CollectionUtils
    {
        /// <summary>
        /// True for a null list and for a list without items. Lists, arrays and observable
        /// collections all pass as IList.
        /// </summary>
        public static bool IsNullOrEmptyIList(IList list)
        {
            return list == null || list.Count == 0;
        }
    }
}
