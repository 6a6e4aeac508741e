// Stand-in for Benjamin Gale's ModalContentPresenter (assembly ModalContentPresenter): a control that
// holds its normal content and a modal content, and shows or hides the modal one. Plain properties
// and a flag; it draws nothing itself.
using System.Windows;
using System.Windows.Markup;

namespace BenjaminGale.Controls
{
    [ContentProperty("Content")]
    public class ModalContentPresenter : FrameworkElement
    {
        public object Content { get; set; }

        public object ModalContent { get; set; }

        /// <summary>
        /// True while the modal content is shown.
        /// </summary>
        public bool IsModal { get; private set; }

        public void ShowModalContent()
        {
            IsModal = true;
        }

        public void HideModalContent()
        {
            IsModal = false;
        }
    }
}
