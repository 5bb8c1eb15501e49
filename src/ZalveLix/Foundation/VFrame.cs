/*
 * Mutable value type holding one video frame's width, height, data length and raw bytes.
 */
namespace ZalveLix.Foundation;

public struct VFrame
{
    public VFrame(int w, int h, int l, byte[] d)
    {
        this.width = w;
        this.height = h;
        this.length = l;
        this.data = d;
    }
    public int width;///<视频宽度
    public int height;///<视频高度
    public int length;///<视频数据长度
    public byte[] data;///<视频数据
};
