using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using Ac.Dock.Api.Model.Apps;
using Ixvira.SmartRevit.Utils;
using Ixvira.SmartRevit.Views.WPF;
using Sp.Agent;
using Localization = Ac.Mui.Localization;

namespace Ixvira.SmartRevit.Models.Activation
{
    /// <summary>
    /// Activates an activation key through the licensing library and sends requests (trial,
    /// client details) to the licence server. The activation box binds its text to
    /// ActivationKey and runs ActivationCommand once the key is well-formed. Nothing here
    /// grants a licence by itself: only a licence the library reports afterwards counts.
    /// </summary>
    public class ActivationModel : INotifyPropertyChanged
    {
        private string activationKey = String.Empty;
        private ICommand activationCommand;
        private bool isActivating;

        public ActivationModel()
        {
        }

        /// <summary>
        /// The key as typed in the activation box.
        /// </summary>
        public string ActivationKey
        {
            get { return activationKey; }
            set
            {
                activationKey = value ?? String.Empty;
                OnPropertyChanged("ActivationKey");
            }
        }

        /// <summary>
        /// Activates ActivationKey online. The call to the licence server runs in the
        /// background; the result is handled on the thread that ran the command (the UI thread).
        /// A second run while one is under way is ignored.
        /// </summary>
        public ICommand ActivationCommand
        {
            get
            {
                if (activationCommand == null)
                {
                    activationCommand = new RelayCommand(param => this.Activate());
                }
                return activationCommand;
            }
        }

        private void Activate()
        {
            string key = NormalizeKey(ActivationKey);
            if (String.IsNullOrWhiteSpace(key))
            {
                ShowMessage(Localization.GetString("messageEnterActivationKey", "Please enter an activation key."));
                return;
            }
            if (isActivating)
            {
                return;
            }
            isActivating = true;

            TaskScheduler uiContext = GetUiScheduler();
            try
            {
                ModalContentMessageBoxUtils.ShowProgressWaiting();
            }
            catch
            {
            }

            Task.Factory.StartNew(() => SpAgent.Product.Activation.OnlineActivate(key))
                .ContinueWith(task => ActivationFinished(task, key, uiContext), uiContext);
        }

        private void ActivationFinished(Task activation, string key, TaskScheduler uiContext)
        {
            isActivating = false;
            try
            {
                if (activation.IsFaulted)
                {
                    Exception error = activation.Exception.GetBaseException();
                    ShowMessage(String.Format(Localization.GetString("messageActivationFailed", "Activation failed.\n{0}"), error.Message));
                    return;
                }

                // Re-read the licences and bring the shop and My Tools up to date.
                ApplicationControllers.ActivationCompleted(uiContext);
                ApplicationControllers.RefreshActivationInShop();

                LicenseItemModel licence = ActivatedAppsController.ValidLicencesSingleton.GetLicenceByActivationKey(key);
                List<string> features = licence != null && licence.Features != null ? licence.Features.ToList() : new List<string>();

                if (licence != null)
                {
                    SendClientInfo(features, GetLicenceType(licence), licence);
                }

                ShowMessage(Localization.GetString("messageActivationSucceeded", "Activation completed successfully."));

                if (ApplicationControllers.CheckIfAnyAppCouldBeInstalledAfterActivation(features))
                {
                    ApplicationControllers.InstallAllAfterActivation(features);
                }
            }
            catch (Exception ex)
            {
                ShowMessage(ex.Message);
            }
        }

        /// <summary>
        /// Asks the licence server for a trial of ApplicationControllers.AppForTrial, sending the
        /// client details with it. Incomplete details are shown on the form and nothing is
        /// sent.
        /// </summary>
        public static void SendTrialRequest()
        {
            try
            {
                AppDescription app = ApplicationControllers.AppForTrial;
                if (app == null)
                {
                    return;
                }

                ClientInfoSingleton.SupressErrors = false;
                ClientInfoSingleton.OnPropertyChanged(String.Empty);
                if (ClientInfoSingleton.HasErrors())
                {
                    return;
                }
                ClientInfoSingleton.Persist();

                string subject = String.Format("Trial request: {0}", app.AppName);
                StringBuilder details = new StringBuilder();
                details.AppendLine("Request: trial");
                details.AppendLine("Tool: " + app.AppName);
                details.AppendLine("Feature: " + (String.IsNullOrWhiteSpace(app.AppShortName) ? app.AppName : app.AppShortName));
                details.AppendLine("Tool id: " + app.AppGUID);
                details.AppendLine("Tool version: " + app.Version);
                AppendClientDetails(details);

                SpAgent.Product.Activation.SendRequest(subject, details.ToString());

                try
                {
                    ModalContentMessageBoxUtils.ShowTrialSubmitForm(String.Format(Localization.GetString("messageTrialRequestSent", "Your trial request for \"{0}\" was sent.\nThe trial code will be sent to {1}."), app.AppName, ClientInfoSingleton.Email));
                }
                catch
                {
                }
            }
            catch (Exception ex)
            {
                ShowMessage(String.Format(Localization.GetString("messageTrialRequestFailed", "The trial request could not be sent.\n{0}"), ex.Message));
            }
        }

        /// <summary>
        /// Sends the client details together with the licence they were given for (features,
        /// licence type such as "Free", "Trial" or "Subscription", and the licence's terms).
        /// </summary>
        public static void SendClientInfo(List<string> features, string licenceType, LicenseItemModel licence)
        {
            try
            {
                string subject = String.Format("Client information: {0}", licenceType);
                StringBuilder details = new StringBuilder();
                details.AppendLine("Request: client information");
                details.AppendLine("Licence type: " + licenceType);
                details.AppendLine("Features: " + (features != null ? String.Join(", ", features) : String.Empty));
                if (licence != null)
                {
                    details.AppendLine("Activation key: " + licence.ActivationKey);
                    details.AppendLine("Valid until: " + licence.ValidUntil.ToString("yyyy-MM-dd"));
                    details.AppendLine("Trial: " + licence.IsTrial);
                    details.AppendLine("Subscription: " + licence.IsSubscription);
                    details.AppendLine("Network licence: " + licence.IsNetworkLicence);
                }
                AppendClientDetails(details);

                SpAgent.Product.Activation.SendRequest(subject, details.ToString());
            }
            catch (Exception ex)
            {
                ShowMessage(String.Format(Localization.GetString("messageClientInfoSendFailed", "The client information could not be sent.\n{0}"), ex.Message));
            }
        }

        private static void AppendClientDetails(StringBuilder details)
        {
            details.AppendLine("Name: " + ClientInfoSingleton.Name);
            details.AppendLine("Company: " + ClientInfoSingleton.Company);
            details.AppendLine("E-mail: " + ClientInfoSingleton.Email);
            details.AppendLine("Phone: " + ClientInfoSingleton.Phone);
            details.AppendLine("Country: " + ClientInfoSingleton.Country);
            details.AppendLine("Dock version: " + AssemblyAttributeUtils.AssemblyVersion);
            details.AppendLine("Revit version: " + ApplicationControllers.CurrentRevitVersion);
        }

        private static string GetLicenceType(LicenseItemModel licence)
        {
            if (licence.IsNetworkLicence)
            {
                return "Network";
            }
            if (licence.IsTrial)
            {
                return "Trial";
            }
            if (licence.IsSubscription)
            {
                return "Subscription";
            }
            return "Perpetual";
        }

        /// <summary>
        /// Typographic dashes from pasted text become ASCII hyphens, as the activation box does
        /// before its own check.
        /// </summary>
        private static string NormalizeKey(string key)
        {
            if (key == null)
            {
                return String.Empty;
            }
            return key.Trim().Replace("—", "-").Replace("–", "-").Replace("‐", "-").Replace("¯", "-");
        }

        private static TaskScheduler GetUiScheduler()
        {
            try
            {
                return TaskScheduler.FromCurrentSynchronizationContext();
            }
            catch
            {
                // No synchronization context (not on a UI thread).
                return TaskScheduler.Default;
            }
        }

        private static void ShowMessage(string message)
        {
            try
            {
                ModalContentMessageBoxUtils.ShowMessage(message);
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
