// Stand-in for the licensing agent's entry class (the SpAgent class the vendor generates into a
// project, over Sp.Agent.dll). There is no licence server here: it holds no licence, refuses every
// activation, request and network checkout with a message, and reaches no distributor. Only the
// shape of an activation key is checked for real, and the distributor address is kept in a small
// settings file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using Sp.Agent.Distributor;
using Sp.Agent.Licensing;

namespace Sp.Agent
{
    public static class SpAgent
    {
        internal const string RefusalMessage = "The licence server refused the request: there is no licence server here.";

        private static readonly IProductContext product = new RefusingProductContext();

        private static readonly IDistributorsContext distributors = new UnreachableDistributors();

        private static readonly IDistributedContext distributed = new RefusingDistributedContext();

        public static IProductContext Product
        {
            get { return product; }
        }

        public static IDistributorsContext Distributors
        {
            get { return distributors; }
        }

        public static IDistributedContext Distributed
        {
            get { return distributed; }
        }

        /// <summary>
        /// DistributorBaseUri is kept in %APPDATA%\Sp.Agent\distributor.txt, one line holding the
        /// address as it was set. No file, an empty line or a line that is no URI reads as null;
        /// setting null deletes the file.
        /// </summary>
        public static class Configuration
        {
            private static string SettingsFile
            {
                get
                {
                    string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Sp.Agent");
                    return Path.Combine(folder, "distributor.txt");
                }
            }

            public static Uri DistributorBaseUri
            {
                get
                {
                    string file = SettingsFile;
                    if (!File.Exists(file))
                    {
                        return null;
                    }
                    string line = File.ReadAllText(file).Trim();
                    Uri uri;
                    if (line.Length == 0 || !Uri.TryCreate(line, UriKind.RelativeOrAbsolute, out uri))
                    {
                        return null;
                    }
                    return uri;
                }
                set
                {
                    string file = SettingsFile;
                    if (value == null)
                    {
                        if (File.Exists(file))
                        {
                            File.Delete(file);
                        }
                        return;
                    }
                    Directory.CreateDirectory(Path.GetDirectoryName(file));
                    File.WriteAllText(file, value.OriginalString + Environment.NewLine);
                }
            }
        }
    }

    internal class RefusingProductContext : IProductContext
    {
        private readonly IProductLicenses licenses = new NoLicenses();

        private readonly IActivationContext activation = new RefusingActivation();

        public IProductLicenses Licenses
        {
            get { return licenses; }
        }

        public IActivationContext Activation
        {
            get { return activation; }
        }
    }

    internal class NoLicenses : IProductLicenses
    {
        public IEnumerable<ILicense> Valid()
        {
            return new ILicense[0];
        }

        public IEnumerable<ILicense> All()
        {
            return new ILicense[0];
        }
    }

    internal class RefusingActivation : IActivationContext
    {
        // Five groups of five ASCII letters or digits joined by hyphens, e.g.
        // AAAAA-BBBBB-CCCCC-DDDDD-EEEEE; both letter cases are allowed.
        private static readonly Regex KeyShape = new Regex(@"^[A-Za-z0-9]{5}(-[A-Za-z0-9]{5}){4}\z", RegexOptions.CultureInvariant);

        /// <summary>
        /// Checks the shape only, after trimming surrounding whitespace; null is not well formed.
        /// </summary>
        public bool IsWellFormedKey(string activationKey)
        {
            if (activationKey == null)
            {
                return false;
            }
            return KeyShape.IsMatch(activationKey.Trim());
        }

        public void OnlineActivate(string activationKey)
        {
            throw new InvalidOperationException(SpAgent.RefusalMessage);
        }

        public void SendRequest(string subject, string details)
        {
            throw new InvalidOperationException(SpAgent.RefusalMessage);
        }
    }

    internal class UnreachableDistributors : IDistributorsContext
    {
        public bool CanConnect(Uri distributorBaseUri)
        {
            return false;
        }

        public string ServiceVersion(Uri distributorBaseUri)
        {
            throw new WebException("The licence distributor at " + distributorBaseUri + " could not be reached: there is no licence server here.", WebExceptionStatus.ConnectFailure);
        }
    }

    /// <summary>
    /// Acquire never calls back: it throws the refusal at once, so nothing is checked out.
    /// </summary>
    internal class RefusingDistributedContext : IDistributedContext
    {
        public void Acquire(Func<ISet<string>[], IEnumerable<string>> selectFeatures)
        {
            throw new InvalidOperationException(SpAgent.RefusalMessage);
        }
    }
}
