/*
 * Acts as a GongSolutions drop target. It shows an insert marker with a move effect, lets the
 * library's default handler perform the drop, then raises OnDropChanged so the owner can react to
 * the new order.
 */
using GongSolutions.Wpf.DragDrop;

namespace ZalveLix.ViewModels
{
    public class DropHandler : GongSolutions.Wpf.DragDrop.IDropTarget
    {
        /// <summary>
        /// 拖动成功回调
        /// </summary>
        public Action OnDropChanged { get; set; }
        
        public void DragOver(IDropInfo dropInfo)
        {
            // 这里可以修改外观啊或者一些设置
            dropInfo.DropTargetAdorner = GongSolutions.Wpf.DragDrop.DropTargetAdorners.Insert;
            dropInfo.Effects = System.Windows.DragDropEffects.Move;
        }

        public void Drop(IDropInfo dropInfo)
        {
            // The default handler runs first, so the callback sees the collection already changed;
            // a null callback is skipped.
            GongSolutions.Wpf.DragDrop.DragDrop.DefaultDropHandler.Drop(dropInfo);
            
            // 拖动成功
            OnDropChanged?.Invoke();
        }
    }
}
