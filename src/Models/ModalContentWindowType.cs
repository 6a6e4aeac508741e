namespace Ixvira.SmartRevit.Models
{
    /// <summary>
    /// Which panel the dock's modal presenter shows for a ModalContentModel.
    /// </summary>
    public enum ModalContentWindowType
    {
        Message,
        YesNoMessage,
        ProgressBarWaiting,
        TrialForm,
        ManualActivationFormTemplate,
        FreeToolClientInfo,
        TrialMessage,
        DownloadProgress
    }
}
