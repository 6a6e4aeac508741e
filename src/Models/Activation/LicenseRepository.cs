/*
 * Turns the licensing agent's licences into LicenseItemModel objects, exposing the feature keys,
 * expiry, and trial and subscription flags that the activation checks use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sp.Agent.Licensing;
using Sp.Agent;

namespace Ixvira.SmartRevit.Models.Activation
{
    public class LicenseRepository
    {
        public static int LicenseCount(IProductContext productContext)
        {
            return productContext.Licenses.Valid().Count();
        }

        public static IEnumerable<LicenseItemModel> RetrieveAllLicenses(IProductContext productContext)
        {
            // Only licences the agent treats as valid. The result is a lazy query, evaluated when
            // enumerated; ActivatedAppsController fixes it in memory with ToList.
            return productContext.Licenses.Valid().Select(l =>
                new LicenseItemModel
                {
                    ActivationKey = l.ActivationKey,
                    ValidUntil = l.ValidUntil,
                    IsTrial = l.IsEvaluation,
                    IsSubscription = l.Advanced.IsSubscription,
                    Features = l.Advanced.AllFeatures().Select(f => f.Key)
                }
                );
        }

        public static IEnumerable<LicenseItemModel> RetrieveLicensesAll(IProductContext productContext)
        {
            // Same mapping over all licences, including ones the agent does not report as valid.
            return productContext.Licenses.All().Select(l =>
                new LicenseItemModel
                {
                    ActivationKey = l.ActivationKey,
                    ValidUntil = l.ValidUntil,
                    IsTrial = l.IsEvaluation,
                    IsSubscription = l.Advanced.IsSubscription,
                    Features = l.Advanced.AllFeatures().Select(f => f.Key)
                }
                );
        }
    }
}
