/*
 * Shows one modal panel at a time in a host window through two shared static references, which
 * must be set before any call: modalPresenter toggles the overlay and modalContentPresenter holds
 * the model it displays. Each Show method builds a ModalContentModel whose Code picks the kind of
 * panel. It then hides whatever is open, swaps the content and shows the overlay again. The two
 * methods that return a Task let callers await the user's choice instead of polling.
 */
using System.Threading.Tasks;
using Ixvira.SmartRevit.Models;
using Ixvira.SmartRevit.Views.WPF;
using BenjaminGale.Controls;
using System.Windows.Controls;

namespace Ixvira.SmartRevit.Utils
{
    public static class ModalContentMessageBoxUtils
    {
        /// <summary>
        /// Shared overlay host; if it is unset, every Show method throws, while CloseWindow
        /// swallows the failure.
        /// </summary>
        public static ModalContentPresenter modalPresenter;
        /// <summary>
        /// Its Content is replaced on each Show call, so only the most recent model stays on
        /// screen.
        /// </summary>
        public static ContentControl modalContentPresenter;

        /// <summary>
        /// Clears ApplicationControllers.AppForTrial before hiding, and ignores any exception, such
        /// as one raised when modalPresenter is unset.
        /// </summary>
        public static void CloseWindow()
        {
            try
            {
                ApplicationControllers.AppForTrial = null;
                modalPresenter.HideModalContent();
            }
            catch { }
        }

        /// <summary>
        /// Returns a task that completes with mcm.YesNoResult once the model raises Closed; until
        /// then the task stays pending, so an awaiting caller waits for the user.
        /// </summary>
        public static Task<bool> ShowYesNoMessage(string message)
        {
            var tcs = new TaskCompletionSource<bool>();
            var mcm = new ModalContentModel
            {
                Message = message,
                Code = ModalContentWindowType.YesNoMessage,
            };
            // Hiding first means an already open panel is replaced rather than left beneath the
            // new one.
            modalPresenter.HideModalContent();
            modalContentPresenter.Content = mcm;
            mcm.Closed += () => tcs.SetResult(mcm.YesNoResult);
            modalPresenter.ShowModalContent();
            

            return tcs.Task;
        }
        /// <summary>
        /// Shows a waiting indicator with no message and no completion task; it stays until another
        /// Show call or CloseWindow replaces or hides it.
        /// </summary>
        public static void ShowProgressWaiting()
        {
            var mcm = new ModalContentModel
            {
                Code = ModalContentWindowType.ProgressBarWaiting,
            };
            modalPresenter.HideModalContent();
            modalContentPresenter.Content = mcm;
            modalPresenter.ShowModalContent();

        }
        public static void ShowMessage(string message)
        {
            var mcm = new ModalContentModel
            {
                Message = message,
                Code = ModalContentWindowType.Message,
            };
            modalPresenter.HideModalContent();
            modalContentPresenter.Content = mcm;
            modalPresenter.ShowModalContent();

        }

        public static void ShowTrialForm()
        {
            var mcm = new ModalContentModel
            {
                Code = ModalContentWindowType.TrialForm,
            };
            modalPresenter.HideModalContent();
            modalContentPresenter.Content = mcm;
            modalPresenter.ShowModalContent();
        }
        public static void ShowManualActivationFormTemplate()
        {
            var mcm = new ModalContentModel
            {
                Code = ModalContentWindowType.ManualActivationFormTemplate,
            };
            modalPresenter.HideModalContent();
            modalContentPresenter.Content = mcm;
            modalPresenter.ShowModalContent();
        }
        /// <summary>
        /// Same awaitable pattern as ShowYesNoMessage but with no message text; the result is read
        /// from YesNoResult at the moment Closed fires.
        /// </summary>
        public static Task<bool> ShowFreeToolClientInfo()
        {
            modalPresenter.HideModalContent();
            var tcs = new TaskCompletionSource<bool>();
            var mcm = new ModalContentModel
            {
                Code = ModalContentWindowType.FreeToolClientInfo,
            };
            modalContentPresenter.Content = mcm;
            mcm.Closed += () => tcs.SetResult(mcm.YesNoResult);
            modalPresenter.ShowModalContent();
            return tcs.Task;
        }
        /// <summary>
        /// Shows the TrialMessage panel with the given message and returns at once without waiting
        /// for the user.
        /// </summary>
        public static void ShowTrialSubmitForm(string message)
        {
            var mcm = new ModalContentModel()
            {
                Message = message,
                Code = ModalContentWindowType.TrialMessage,
            };
            modalPresenter.HideModalContent();
            modalContentPresenter.Content = mcm;
            modalPresenter.ShowModalContent();
        }
        public static void ShowDowloadProgressBar()
        {
            var mcm = new ModalContentModel
            {
                Code = ModalContentWindowType.DownloadProgress,
            };
            modalPresenter.HideModalContent();
            modalContentPresenter.Content = mcm;
            modalPresenter.ShowModalContent();
        }
    }
}
