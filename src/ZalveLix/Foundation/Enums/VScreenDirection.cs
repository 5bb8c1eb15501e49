/*
 * Screen orientation; Default and Portrait are aliases of Vertical.
 */
namespace ZalveLix.Foundation.Enums;

/// <summary>屏幕方向（竖屏为默认方向）</summary>
public enum VScreenDirection
{
    Vertical,
    Horizontal,
    Default = Vertical,
    Portrait = Vertical
}
