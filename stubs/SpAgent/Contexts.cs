// Stand-in for the licensing agent's contracts (Sp.Agent.dll: Sp.Agent, Sp.Agent.Distributor,
// Sp.Agent.Licensing). Only the members the add-in calls.
using System;
using System.Collections.Generic;
using Sp.Agent.Licensing;

namespace Sp.Agent
{
    public interface IProductContext
    {
        IProductLicenses Licenses { get; }

        IActivationContext Activation { get; }
    }

    public interface IActivationContext
    {
        bool IsWellFormedKey(string activationKey);

        void OnlineActivate(string activationKey);

        void SendRequest(string subject, string details);
    }

    public interface IDistributorsContext
    {
        bool CanConnect(Uri distributorBaseUri);

        string ServiceVersion(Uri distributorBaseUri);
    }
}

namespace Sp.Agent.Distributor
{
    public interface IDistributedContext
    {
        void Acquire(Func<ISet<string>[], IEnumerable<string>> selectFeatures);
    }
}

namespace Sp.Agent.Licensing
{
    public interface IProductLicenses
    {
        IEnumerable<ILicense> Valid();

        IEnumerable<ILicense> All();
    }

    public interface ILicense
    {
        string ActivationKey { get; }

        DateTime ValidUntil { get; }

        bool IsEvaluation { get; }

        ILicenseAdvanced Advanced { get; }
    }

    public interface ILicenseAdvanced
    {
        bool IsSubscription { get; }

        IEnumerable<KeyValuePair<string, string>> AllFeatures();
    }
}
