// Stand-in for Benjamin Gale's ModalContentPresenter (assembly ModalContentPresenter): a control that
// always shows its Content and, between ShowModalContent and HideModalContent, shows its ModalContent
// over it on a dimmed layer while Content is disabled. Both stay logical children of the control, so
// the page's resources, names and DataContext reach them.
using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;

namespace BenjaminGale.Controls
{
    [ContentProperty("Content")]
    public class ModalContentPresenter : FrameworkElement
    {
        private readonly Grid layoutRoot = new Grid();
        private readonly ContentPresenter contentHost = new ContentPresenter();
        private readonly ContentPresenter modalContentHost = new ContentPresenter { VerticalAlignment = VerticalAlignment.Center };
        private readonly Border modalLayer = new Border { Background = new SolidColorBrush(Color.FromArgb(0x80, 0x80, 0x80, 0x80)), Visibility = Visibility.Collapsed };
        private object content;
        private object modalContent;

        public ModalContentPresenter()
        {
            modalLayer.Child = modalContentHost;
            layoutRoot.Children.Add(contentHost);
            layoutRoot.Children.Add(modalLayer);
            AddVisualChild(layoutRoot);
        }

        /// <summary>
        /// Content and ModalContent are plain properties in this stub, so XAML can set them but a
        /// binding cannot target them and no change is reported; the library declares both as
        /// dependency properties.
        /// </summary>
        public object Content
        {
            get { return content; }
            set { content = Replace(content, value, contentHost); }
        }

        public object ModalContent
        {
            get { return modalContent; }
            set { modalContent = Replace(modalContent, value, modalContentHost); }
        }

        public void ShowModalContent()
        {
            contentHost.IsEnabled = false;
            modalLayer.Visibility = Visibility.Visible;
        }

        public void HideModalContent()
        {
            modalLayer.Visibility = Visibility.Collapsed;
            contentHost.IsEnabled = true;
        }

        private object Replace(object oldValue, object newValue, ContentPresenter host)
        {
            RemoveLogicalChild(oldValue);
            host.Content = newValue;
            AddLogicalChild(newValue);
            return newValue;
        }

        protected override IEnumerator LogicalChildren
        {
            get { return new[] { content, modalContent }.Where(x => x != null).GetEnumerator(); }
        }

        protected override int VisualChildrenCount
        {
            get { return 1; }
        }

        protected override Visual GetVisualChild(int index)
        {
            return layoutRoot;
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            layoutRoot.Measure(availableSize);
            return layoutRoot.DesiredSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            layoutRoot.Arrange(new Rect(finalSize));
            return finalSize;
        }
    }
}
