/*
 * Activates the product from a key typed or pasted into the activation text box. Each edit, and
 * each press of Enter, maps dash-like characters to hyphens and checks that the key is well
 * formed. When it is, the ActivationModel is read from DataContext into a static field and
 * activation runs. If client info has no errors, it is persisted and the model's ActivationCommand
 * is executed; otherwise the manual activation form is shown.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;
using Ixvira.SmartRevit.Models.Activation;
using Ixvira.SmartRevit.Utils;
using Sp.Agent;

namespace Ixvira.SmartRevit.Views.Activation
{
    /// <summary>
    /// Interaction logic for ActivationTextBox.xaml
    /// </summary>
    public partial class ActivationTextBox
    {
        /// <summary>
        /// Static, so it is shared by every instance and holds the model taken at the most recent
        /// well-formed key; ActivateApplication does nothing while it is null.
        /// </summary>
        private static ActivationModel _activationModel { get; set; }
        public ActivationTextBox()
        {
            // Each instance gets its own model, which CheckEnteredKeyAndActivate later reads back
            // from DataContext.
            DataContext = new ActivationModel();
            InitializeComponent();
        }

        /// <summary>
        /// Runs on every edit, so activation starts as soon as the text becomes a well-formed key,
        /// without pressing Enter; any exception is dropped.
        /// </summary>
        private void activationTextBox_TextChanged_1(object sender, TextChangedEventArgs e)
        {
            try
            {
                CheckEnteredKeyAndActivate();
            }
            catch
            {

            }
        }

        private void CheckEnteredKeyAndActivate()
        {
            string enteredKey = activationTextBox.Text;
            try
            {
                // Maps em dash, en dash, Unicode hyphen and macron to an ASCII hyphen, so a key
                // pasted from formatted text still passes the check; for example "AB–CD" becomes
                // "AB-CD".
                enteredKey = enteredKey.Replace("—", "-");
                enteredKey = enteredKey.Replace("–", "-");
                enteredKey = enteredKey.Replace("‐", "-");
                enteredKey = enteredKey.Replace("¯", "-");
            }
            catch
            {

            }
            if (SpAgent.Product.Activation.IsWellFormedKey(enteredKey))
            {
                _activationModel = DataContext as ActivationModel;
                if (_activationModel != null)
                {
                    ActivateToolAndSendInformation();
                }
            }
        }
        private static void ActivateToolAndSendInformation()
        {
            try
            {
                if (_activationModel != null)
                {
                    if (!ClientInfoSingleton.HasErrors())
                    {
                        ActivateApplication();
                    }
                    else
                    {
                        ModalContentMessageBoxUtils.ShowManualActivationFormTemplate();
                    }
                }
            }
            catch (Exception ex)
            {
                ModalContentMessageBoxUtils.ShowMessage(ex.Message);
            }
        }

        /// <summary>
        /// Internal static and reads only the static field, so it acts only after a well-formed key
        /// has stored a model; failures are shown as a message.
        /// </summary>
        internal static void ActivateApplication()
        {
            try
            {
                if (_activationModel != null)
                {
                    if (!ClientInfoSingleton.HasErrors())
                    {
                        ClientInfoSingleton.Persist();
                    }
                    if (_activationModel.ActivationCommand.CanExecute(null))
                    {
                        _activationModel.ActivationCommand.Execute(null);
                    }
                }
            }
            catch (Exception ex)
            {
                ModalContentMessageBoxUtils.ShowMessage(ex.Message);
            }
        }

        private void activationTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.Key == Key.Return)
                {
                    CheckEnteredKeyAndActivate();
                }
            }
            catch
            {

            }
        }
    }
}
