// Stand-in for the Extended WPF Toolkit 1.x RichTextBox (WPFToolkit.Extended.dll,
// Microsoft.Windows.Controls): the add-in only creates one to load the assembly.
namespace Microsoft.Windows.Controls
{
    public class RichTextBox : System.Windows.Controls.RichTextBox
    {
        public RichTextBox()
        {
        }
    }
}
