/*
 * View-model for a modal message dialog: it holds the dialog's kind, its message, the user's
 * yes/no answer and an install progress value for binding. Its commands are created lazily as
 * RelayCommands. A yes/no click, or a successful send-info click, stores the answer taken from the
 * command parameter, closes the window through ModalContentMessageBoxUtils and then raises Closed,
 * so subscribers can read YesNoResult. InstalProgress is the only property that raises
 * PropertyChanged.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using Ixvira.SmartRevit.Models.Activation;
using Ixvira.SmartRevit.Utils;
using Ixvira.SmartRevit.Views.WPF;


namespace Ixvira.SmartRevit.Models
{
    public class ModalContentModel : INotifyPropertyChanged
    {
        private ModalContentWindowType code = ModalContentWindowType.Message;
        private bool yesNoResult = false;
        private string message = "";
        private int instalProgress = 0;

        public ModalContentModel()
        { }

        /// <summary>
        /// Each set raises PropertyChanged, even when the value is unchanged, so a bound progress
        /// bar follows updates.
        /// </summary>
        public int InstalProgress
        {
            get
            {
                return instalProgress;
            }
            set
            {
                instalProgress = value;
                OnPropertyChanged("InstalProgress");
            }
        }


        #region properties
        public bool YesNoResult
        {
            get
            {
                return yesNoResult;
            }
            set { yesNoResult = value; }
        }

        public ModalContentWindowType Code
        {
            get
            {
                return code;
            }
            set { code = value; }
        }

        public string Message
        {
            get
            {
                return message;
            }
            set { message = value; }
        }
        #endregion properties

        #region events

        public event System.Action Closed;

        #endregion events


        #region commands
        private ICommand yesNoCommand;

        /// <summary>
        /// Created on first read; the setter can replace it with another command.
        /// </summary>
        public ICommand YesNoCommand
        {
            get
            {
                if (yesNoCommand == null)
                    yesNoCommand = new RelayCommand((param) => this.YesNoClicked(param));

                return yesNoCommand;
            }
            set { yesNoCommand = value; }
        }

        private ICommand sendInfoCommand;

        public ICommand SendInfoCommand
        {
            get
            {
                if (sendInfoCommand == null)
                    sendInfoCommand = new RelayCommand((param) => this.SendInfoClicked(param));

                return sendInfoCommand;
            }
            set { sendInfoCommand = value; }
        }

        private ICommand closeWindowCommand;

        public ICommand CloseWindowCommand
        {
            get
            {
                if (closeWindowCommand == null)
                    closeWindowCommand = new RelayCommand((param) => this.CloseWindow());

                return closeWindowCommand;
            }
            set { closeWindowCommand = value; }
        }


        /// <summary>
        /// The parameter's string form must parse as a bool ("True" or "false"), otherwise
        /// bool.Parse throws. The result is stored before Closed is raised, so handlers see the
        /// answer.
        /// </summary>
        private void YesNoClicked(object param)
        {
            YesNoResult = bool.Parse(param.ToString());
            CloseWindow();
            Closed();
        }

        /// <summary>
        /// Turning off error suppression and raising a change with an empty property name refreshes
        /// every binding, so validation errors appear. While HasErrors is true, the dialog stays
        /// open and nothing is sent.
        /// </summary>
        private void SendInfoClicked(object param)
        {
            ClientInfoSingleton.SupressErrors = false;
            ClientInfoSingleton.OnPropertyChanged(string.Empty);
            if (!ClientInfoSingleton.HasErrors())
            {
                ClientInfoSingleton.Persist();

                // The info is sent as a "Free Tool" with a non-trial, non-subscription,
                // non-network license that never expires (DateTime.MaxValue).
                var licenseObj = new LicenseItemModel()
                {
                    ValidUntil = DateTime.MaxValue,
                    IsTrial = false,
                    IsSubscription = false,
                    IsNetworkLicence = false
                };
                ActivationModel.SendClientInfo(new System.Collections.Generic.List<string>() { "Free Tool" }, "Free", licenseObj);

                YesNoResult = bool.Parse(param.ToString());
                CloseWindow();
                Closed();
            }
        }

        private void CloseWindow()
        {
            ModalContentMessageBoxUtils.CloseWindow();
        }
        #endregion commands


        #region INotifyPropertyChanged event and methods

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// A null or empty propertyName tells WPF that all properties changed.
        /// </summary>
        protected void OnPropertyChanged(string propertyName = null)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion INotifyPropertyChanged event and methods
    }
}
