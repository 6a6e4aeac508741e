// Stand-in for gong-wpf-dragdrop's DefaultDropHandler (GongSolutions.Wpf.DragDrop): the add-in only
// creates one to load the assembly.
namespace GongSolutions.Wpf.DragDrop
{
    public class DefaultDropHandler
    {
        public DefaultDropHandler()
        {
        }
    }
}
