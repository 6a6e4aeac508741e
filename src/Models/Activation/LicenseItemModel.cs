using System;
using System.Collections.Generic;

namespace Ixvira.SmartRevit.Models.Activation
{
    /// <summary>
    /// One licence as the dock sees it: read from the licensing library (LicenseRepository) or
    /// made up for a network licence or a free tool.
    /// </summary>
    public class LicenseItemModel
    {
        public DateTime ValidUntil { get; set; }
        public bool IsTrial { get; set; }
        public bool IsSubscription { get; set; }
        public bool IsNetworkLicence { get; set; }
        public IEnumerable<string> Features { get; set; } = new List<string>();
        public string ActivationKey { get; set; }
    }
}
