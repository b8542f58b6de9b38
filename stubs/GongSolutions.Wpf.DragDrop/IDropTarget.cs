// Stand-in for GongSolutions.Wpf.DragDrop.IDropTarget (gong-wpf-dragdrop): the handler that
// DragDrop.DropHandler names and that receives the drag events of a drop target.
namespace GongSolutions.Wpf.DragDrop
{
    public interface IDropTarget
    {
        /// <summary>
        /// The drag has come into the drop target.
        /// </summary>
        void DragEnter(IDropInfo dropInfo);

        /// <summary>
        /// The drag moves over the drop target; the handler sets Effects (and, if it likes,
        /// DropTargetAdorner) to accept it.
        /// </summary>
        void DragOver(IDropInfo dropInfo);

        /// <summary>
        /// The drag has left the drop target.
        /// </summary>
        void DragLeave(IDropInfo dropInfo);

        /// <summary>
        /// The data has been dropped on the drop target.
        /// </summary>
        void Drop(IDropInfo dropInfo);
    }
}
