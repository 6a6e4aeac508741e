using System;
using System.ComponentModel;

namespace Ixvira.SmartRevit.Models.NLM
{
    /// <summary>
    /// The network licence server (distributor) address as edited in the Options window, whose
    /// distributor panel gets new ConfigurationModel(DistributorConfigurationRepository.Load())
    /// as DataContext. DistributorConfigurationRepository.Save stores it.
    /// </summary>
    public class ConfigurationModel : INotifyPropertyChanged
    {
        private string distributorUrl;

        public ConfigurationModel(string distributorUrl)
        {
            this.distributorUrl = distributorUrl ?? String.Empty;
        }

        public string DistributorUrl
        {
            get { return distributorUrl; }
            set
            {
                distributorUrl = value ?? String.Empty;
                OnPropertyChanged("DistributorUrl");
            }
        }

        public bool HasValidDistributorUrl()
        {
            return IsValidDistributorUrl(DistributorUrl);
        }

        /// <summary>
        /// An absolute http address with an explicit, non-default port, e.g.
        /// "http://licences.local:8080/". Whether the server answers is not checked here.
        /// </summary>
        public static bool IsValidDistributorUrl(string url)
        {
            Uri uri;
            bool isValidUri = Uri.TryCreate(url ?? String.Empty, UriKind.Absolute, out uri);
            return isValidUri && uri.Scheme == Uri.UriSchemeHttp && !uri.IsDefaultPort;
        }

        /// <summary>
        /// Makes the address the configured distributor, as the installer's configuration file
        /// asks. True when the address was valid and is now the configured one. Problems are
        /// written to the installer's log when a Windows Installer session is given (it may be
        /// null).
        /// </summary>
        public static bool SetDefaultUri(string url, Microsoft.Deployment.WindowsInstaller.Session session)
        {
            try
            {
                if (!IsValidDistributorUrl(url))
                {
                    Log(session, String.Format("ERROR TOOlS4BIM DOCK : License server network path {0} is invalid", url));
                    return false;
                }

                DistributorConfigurationRepository.Save(url);

                bool saved = DistributorConfigurationRepository.Load() == new Uri(url).ToString();
                if (!saved)
                {
                    Log(session, String.Format("ERROR TOOlS4BIM DOCK : License server network path {0} could not be saved", url));
                }
                return saved;
            }
            catch (Exception ex)
            {
                Log(session, String.Format("ERROR TOOlS4BIM DOCK : License server network path set error:\n{0}.\nStack trace:\n{1}",
                    ex.Message, ex.StackTrace));
            }
            return false;
        }

        private static void Log(Microsoft.Deployment.WindowsInstaller.Session session, string message)
        {
            try
            {
                if (session != null)
                {
                    session.Log(message);
                }
            }
            catch
            {
            }
        }

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion INotifyPropertyChanged
    }
}
