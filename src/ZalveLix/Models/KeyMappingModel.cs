/*
 * Game key-mapping data. Each virtual key stores its positions as mutable PointEx objects tied to
 * the render size recorded in Width and Height, and ScaleToNewSize rescales those positions in
 * place when the size changes. Joystick movement keys default to W, A, S and D.
 */
using System.Windows.Input;

namespace ZalveLix.Models
{
    /// <summary>游戏按键映射的一个虚拟键：按键（Type 1）或摇杆（Type 2），位置基于 Width x Height 的渲染区域</summary>
    public class KeyMappingModel
    {
        public int Type { get; set; }

        public Key MappedKey { get; set; }

        public double Width { get; set; }

        public double Height { get; set; }

        public PointEx CenterPosition { get; set; }

        public PointEx TopPosition { get; set; }

        public PointEx BottomPosition { get; set; }

        public PointEx LeftPosition { get; set; }

        public PointEx RightPosition { get; set; }

        public PointEx TopLeftPosition { get; set; }

        public PointEx TopRightPosition { get; set; }

        public PointEx BottomLeftPosition { get; set; }

        public PointEx BottomRightPosition { get; set; }

        public JoystickKeyConfig JoystickKeys { get; set; }

        /// <summary>把所有位置按比例移到新尺寸渲染区域的相同位置</summary>
        public void ScaleToNewSize(double newWidth, double newHeight)
        {
            // A zero or negative stored size would mean dividing by zero, so the points are left
            // unchanged.
            if (Width <= 0 || Height <= 0) return;
            // For example, going from 1280x720 to 1920x1080 gives sx = sy = 1.5, so a centre at
            // (640, 360) moves to (960, 540).
            double sx = newWidth / Width, sy = newHeight / Height;
            foreach (var point in new[] { CenterPosition, TopPosition, BottomPosition, LeftPosition, RightPosition, TopLeftPosition, TopRightPosition, BottomLeftPosition, BottomRightPosition })
            {
                // Positions that were never set are skipped.
                if (point == null) continue;
                // PointEx is a class, so this edits the stored object itself, and any other holder
                // of the same point sees the change.
                point.X *= sx;
                point.Y *= sy;
            }
            // Recording the new size lets a later call scale from this size rather than from the
            // first one.
            Width = newWidth;
            Height = newHeight;
        }
    }

    /// <summary>控制摇杆移动的按键</summary>
    public class JoystickKeyConfig
    {
        public Key UpKey { get; set; } = Key.W;

        public Key DownKey { get; set; } = Key.S;

        public Key LeftKey { get; set; } = Key.A;

        public Key RightKey { get; set; } = Key.D;

        public bool IsJoystickKey(Key key) => key == UpKey || key == DownKey || key == LeftKey || key == RightKey;
    }

    public class PointEx
    {
        public PointEx(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; set; }

        public double Y { get; set; }
    }

    public record struct ResolutionRatio(int x, int width, int heigh, int y);
}
