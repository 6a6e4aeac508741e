/*
 * Options dialog for the dock. The constructor copies current SettingsModel values into bindable
 * properties. Save checks the network licence server address, asks for confirmation where needed,
 * and then writes the properties back to SettingsModel and the registry through OptionsController.
 * Other buttons open the local licence list, open the borrowing dialog when the server is
 * reachable, or check licences back in. However the window closes, OptionForm_Closed refreshes the
 * dock's Store button and reloads the app list.
 */
using Ixvira.SmartRevit.Controllers;
using Ixvira.SmartRevit.Models;
using Ixvira.SmartRevit.Models.NLM;
using Ixvira.SmartRevit.Utils;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Ixvira.SmartRevit.Views.Activation;

namespace Ixvira.SmartRevit.Views
{
    public partial class OptionsForm : Window
    {
        #region Properties


        /// <summary>
        /// True when OptionsController.GetDockSettingsKey returns a key for the LocalMachine hive.
        /// </summary>
        public bool LocalMachineRegistriesEnabled { get; set; }
        public UpdateAction UpdateSettingsValue { get; set; }
        public bool RunOnStartUp { get; set; }
        public bool UseNetworkLicences { get; set; }

        private bool _storeTabVisible;
        public bool StoreTabVisible { 
            get { return _storeTabVisible; }
            set { _storeTabVisible = value; } 
        }

         private bool _installAppsInProgramData;
        public bool InstallAppsInProgramData { 
            get { return _installAppsInProgramData; }
            set { _installAppsInProgramData = value; } 
        }

        #endregion

        #region Constructors

        public OptionsForm()
        {
            // These properties raise no change notification, so they are filled before
            // InitializeComponent and the DataContext assignment. The bindings then read the
            // stored values on first evaluation.
            RunOnStartUp = SettingsModel.RunDockOnRevitStartup;
            UseNetworkLicences = SettingsModel.UseNetworkLicences;
            _installAppsInProgramData = SettingsModel.InstallAppsInProgramData;

            LocalMachineRegistriesEnabled = OptionsController.GetDockSettingsKey(true, RegistryHive.LocalMachine) != null;
            UpdateSettingsValue = SettingsModel.UpdateActionSetting;     
            _storeTabVisible = SettingsModel.StoreTabVisible;

            InitializeComponent();

            // The check boxes, radio buttons and combo box bind to this window's properties, so Save
            // writes what the user chose; the distributor panel edits the network licence server's
            // address.
            DataContext = this;
            distributorConfigurationPanel.DataContext = new ConfigurationModel(DistributorConfigurationRepository.Load());
            // The user-based choice is not bound (only its machine-based partner is).
            radioButtonUserBased.IsChecked = !InstallAppsInProgramData;
        }

        #endregion

        #region Data binding

        public bool Warn(string message)
        {
            // Save uses this for every continue-anyway question; any answer other than Yes makes
            // Save skip writing.
            MessageBoxResult result = MessageBox.Show(message.ToString(), Ac.Mui.Localization.GetString("messagePleaseConfirm", "Please confirm"), MessageBoxButton.YesNo);
            if (result == MessageBoxResult.Yes)
            {
                return true;
            }
            return false;
        }

        private void buttonSave_Click(object sender, RoutedEventArgs e)
        {
            bool save = true;
            try
            {

             
                // Errors in the licence server block are swallowed, and Save continues with save
                // as it stood. An exception after a declined warning still leaves save false.
                try
                {
                    ConfigurationModel config = this.distributorConfigurationPanel.DataContext as ConfigurationModel;
                    // The check runs only when network licences are turned on; with them off, the
                    // server configuration is neither checked nor saved.
                    if (config != null && this.UseNetworkLicences)
                    {
                        // distributor connection validation
                        if (config.HasValidDistributorUrl())
                        {
                            // A well-formed address is diagnosed, any failed checks are listed,
                            // and the user may still save. A malformed address gets its own
                            // continue-anyway question.
                            DiagnosticsResult result = DistributorDiagnosticsHelper.GetDiagnosticsInformation(new Uri(config.DistributorUrl));
                            if (result.AllVerificationsPassed == false)
                            {
                                string errorMessages = result.GetAllMessagesAsString() +
                                       "\n\n" + Ac.Mui.Localization.GetString("messageDoYouWantToSaveConfigAnyway", "Do you want to save this configuration anyway?");

                                if (Warn(errorMessages)==false)
                                    save = false;

                            }
                        }
                        else
                        {
                           
                                if (Warn(Ac.Mui.Localization.GetString("messageNetworkLicenseAdressIsInvalid", "Network licence server adress is invalid.") + "\n\n" + Ac.Mui.Localization.GetString("messageDoYouWantToSaveConfigAnyway", "Do you want to save this configuration anyway?")) == false)
                                    save = false;
                        }

                        // The server configuration is saved here, before the ProgramData question
                        // below, so declining that question still keeps this configuration.
                        if(save)
                            DistributorConfigurationRepository.Save(config);
                    }

                }
                catch
                { }

                // Machine-wide installation needs one more confirmation, and a No here cancels the
                // whole settings write.
                if (save && InstallAppsInProgramData)
                {
                    save = MessageBoxUtils.ShowYesNoMessage(Ac.Mui.Localization.GetString("messageInstallingAppsForLocalMachineQuestion", "Please note that by choosing option:\nInstall applications for current computer,\nonly users with Administrator rights will be able to install/unistall applications\nand change this option back to default.\nAlso in order to properly install/uninstall applications - Revit must by run in Administrator mode"));
                }

                if (save)
                {
                    SettingsModel.RunDockOnRevitStartup = RunOnStartUp;
                    SettingsModel.UseNetworkLicences = this.UseNetworkLicences;
                    SettingsModel.InstallAppsInProgramData = InstallAppsInProgramData;
                    SettingsModel.UpdateActionSetting = UpdateSettingsValue;
                    SettingsModel.StoreTabVisible = StoreTabVisible;

                    // WriteOptionsToRegister takes no arguments, so the chosen values are put into
                    // SettingsModel before it runs.
                    OptionsController.WriteOptionsToRegister();
                }

                
            }
            catch (Exception ex)
            {
                // Any other error shows a message and makes the dialog result false.
                save = false;
                MessageBoxUtils.ShowErrorMessage(string.Format(Ac.Mui.Localization.GetString("messageUnexpectedError", "Unexpected error occurred:\n{0}"), ex.Message));
            }

            // DialogResult is true only when the settings were saved.
            DialogResult = save;

            // Close raises Closed, so OptionForm_Closed reloads the app list whether or not
            // anything was saved.
            Close();
        }

        public IEnumerable<string> Acquire(ISet<string>[] availableFeatures)
        {
            List<string> checkedOut = new List<string>();
            return checkedOut;
        }

        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void ButtonLocalLicences_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The licence list opens modally, so this dialog waits until it closes. Errors
                // opening it are ignored.
                LicenseListPage list = new LicenseListPage();
                list.ShowDialog(); 
            }
            catch { }

        }
    

        #endregion

        /// <summary>
        /// Closing the window by any path reloads the app list, so saved options take effect;
        /// assigning BtnStoreVisible makes the dock's Store button read its setting again.
        /// </summary>
        private void OptionForm_Closed(object sender, EventArgs e)
        {
            if (DockController.SmartRevitDock != null)
            {
                DockController.SmartRevitDock.BtnStoreVisible = SettingsModel.StoreTabVisible;
            }
            ApplicationControllers.ReloadMyAppsFull();
        }

        private void LicenceBorrowing_Click_1(object sender, RoutedEventArgs e)
        {
            try
            {


                bool canConect = false;
                try
                {
                    // A connection check that throws counts as no connection, so the user is asked
                    // to set the server address instead.
                    canConect = Sp.Agent.SpAgent.Distributors.CanConnect(Sp.Agent.SpAgent.Configuration.DistributorBaseUri);
                }
                catch
                { 
                }

                if(canConect)
                {
                    CheckoutDialog checkoutDlg = new CheckoutDialog();
                    checkoutDlg.ShowDialog();
                }
                else
                {
                    MessageBoxUtils.ShowInfoMessage(Ac.Mui.Localization.GetString("messageSetNLMAdressFirst","Set NLM adress first."));

                    
                }

            }
            catch  { }
           

        }

        private void buttonReleaseLicenses_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                CurrentCheckoutModel checkout = new CurrentCheckoutModel();
                // Check-in runs only when the current checkout lists at least one feature. The
                // window then closes whatever happened, which also triggers the app-list reload.
                if (checkout != null && checkout.Features != null && checkout.Features.Count > 0)
                {
                    checkout.JustCheckin();
                }

            }
            catch
            { }
            Close();
        }
    }

}
