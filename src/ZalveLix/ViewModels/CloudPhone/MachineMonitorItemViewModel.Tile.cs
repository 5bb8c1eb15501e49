/*
 * Holds the placeholder card used for adding a machine and the drawing of preview frames into a
 * WriteableBitmap. ImageRender draws only when the BGRA buffer holds at least width×height×4
 * bytes. It reallocates the bitmap and its dirty rectangle only when the frame size changes, then
 * copies the pixels. It updates the layout when the orientation has changed, and it recalculates
 * the rotation angle for every frame.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ZalveLix.Models;

namespace ZalveLix.ViewModels.CloudPhone;

/// <summary>监控台卡片：新增占位卡片与预览画面渲染</summary>
public partial class MachineMonitorItemViewModel
{
    /// <summary>
    /// 新增云机占位卡片
    /// </summary>
    public MachineMonitorItemViewModel()
    {
        PhoneVM = new PhoneItemViewModel(new CloudPhoneModel { id = -9999 });
        IsNewAdded = Visibility.Visible;
        IsNotNewAdded = Visibility.Collapsed;
    }

    /// <summary>
    /// 同步操作中的主控设备
    /// </summary>
    public bool IsDispatcher => MultiWinMonitorViewModel.Self?.MainMonitorSyncVM == this;

    /// <summary>
    /// 已挂载成功
    /// </summary>
    public bool MachineOpenSuccess => MountState == 0;

    /// <summary>
    /// 把 ImageBytes(BGRA) 画到 Writeable
    /// </summary>
    public void ImageRender(bool isPaaS)
    {
        // Example: a 720×1280 frame needs at least 3,686,400 bytes. A shorter buffer skips the
        // frame and keeps the last image on screen.
        if (ImageBytes.Array == null || ImageWidth <= 0 || ImageHeight <= 0 || ImageBytes.Count < ImageWidth * ImageHeight * 4)
            return;

        if (Writeable == null || Writeable.PixelWidth != ImageWidth || Writeable.PixelHeight != ImageHeight)
        {
            dirtyRect = new Int32Rect(0, 0, ImageWidth, ImageHeight);
            Writeable = new WriteableBitmap(ImageWidth, ImageHeight, 96, 96, PixelFormats.Bgra32, null);
        }

        // The stride is width×4 for Bgra32, and the copy starts at the segment's Offset within its
        // array.
        Writeable.WritePixels(dirtyRect, ImageBytes.Array, ImageWidth * 4, ImageBytes.Offset);
        if (ImagePreOrientation != ImageOrientation)
        {
            ImagePreOrientation = ImageOrientation;
            // SizeChanged runs only when the orientation differs from the previous frame's.
            SizeChanged();
        }
        CalculateAngle(isPaaS);
        IsRenderView = true;
    }
}
