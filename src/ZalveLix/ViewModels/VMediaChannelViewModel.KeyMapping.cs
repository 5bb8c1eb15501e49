/*
 * Editor for on-screen key mapping in the media channel view model. Turning IsButtonConfig on or
 * off empties KeyMappingItems and creates or drops the editor view. LoadKeyMappingItems then
 * rebuilds the controls from key_mapping.json, scaled to the editor size. Add methods give each
 * control a unique id and centre it on a point. SaveKeyMapping reads each control's coordinates
 * from its view, rewrites the file, leaves edit mode and, if mapping is active, rebuilds it from
 * the new file.
 */
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Windows.Input;
using ZalveLix.Foundation;
using ZalveLix.Models;
using ZalveLix.ViewModels.Controls;
using ZalveLix.Views.Controls;
using WPoint = System.Windows.Point;

namespace ZalveLix.ViewModels;

/// <summary>
/// 按键设置：在画面上摆放按键和摇杆，保存为 key_mapping.json
/// </summary>
public partial class VMediaChannelViewModel
{
    // 与 KeyControlView / JoystickControlView 的宽高一致
    private const double KeyControlSize = 48;
    /// <summary>
    /// Half of each size is subtracted from the centre when the margin is set, so a wrong size
    /// would shift controls off their saved points.
    /// </summary>
    private const double JoystickControlSize = 120;

    public ObservableCollection<VirtualKeyMappingViewModel> KeyMappingItems { get; } = [];

    /// <summary>
    /// Ids are released before the list is cleared, both when entering and when leaving edit mode.
    /// Each session therefore starts empty until LoadKeyMappingItems runs.
    /// </summary>
    partial void OnIsButtonConfigChanged(bool value)
    {
        foreach (var item in KeyMappingItems)
            item.Id.Dispose();
        KeyMappingItems.Clear();
        KeyMappingContentControl = value ? new VirtualKeyMappingView(this) : null;
    }

    /// <summary>
    /// 编辑区大小已知时放入已保存的按键
    /// </summary>
    public void LoadKeyMappingItems(double aw, double ah)
    {
        // With no saved file the editor stays empty.
        if (!File.Exists(keyFileMapping))
            return;

        // Unreadable JSON that yields null is treated as an empty list.
        var models = File.ReadAllText(keyFileMapping).Json<List<KeyMappingModel>>() ?? [];
        // Entries without a centre are skipped because they cannot be placed.
        foreach (var model in models.Where(x => x.CenterPosition != null))
        {
            // Saved points are scaled from the size stored at save time to the current editor
            // size.
            model.ScaleToNewSize(aw, ah);
            var center = new WPoint(model.CenterPosition.X, model.CenterPosition.Y);
            // Type 2 is a joystick and any other type is a single key. A joystick with no stored
            // keys gets a default JoystickKeyConfig.
            if (model.Type == 2)
                AddJoystickControl(center).SetKeys(model.JoystickKeys ?? new JoystickKeyConfig());
            else
                AddKeyControl(center).SetKey(model.MappedKey);
        }
    }

    public KeyControlViewModel AddKeyControl(WPoint center)
    {
        // The margin centres the control on the point. A key at (100, 80) gets a left of 76 and a
        // top of 56; a joystick there gets 40 and 20.
        var item = new KeyControlViewModel
        {
            Id = V.UniqueId.GetId(),
            RemoveChild = RemoveKeyMappingItem,
            GetAndroidPoint = GetKeyMappingPoint,
            Margin = new Thickness(center.X - KeyControlSize / 2, center.Y - KeyControlSize / 2, 0, 0)
        };
        KeyMappingItems.Add(item);
        return item;
    }

    public JoystickControlViewModel AddJoystickControl(WPoint center)
    {
        var item = new JoystickControlViewModel
        {
            Id = V.UniqueId.GetId(),
            RemoveChild = RemoveKeyMappingItem,
            GetAndroidPoint = GetKeyMappingPoint,
            Margin = new Thickness(center.X - JoystickControlSize / 2, center.Y - JoystickControlSize / 2, 0, 0)
        };
        KeyMappingItems.Add(item);
        return item;
    }

    /// <summary>
    /// An id that is not in the list is ignored. The id is released only after its item has been
    /// removed.
    /// </summary>
    private void RemoveKeyMappingItem(VUniqueId id)
    {
        var item = KeyMappingItems.FirstOrDefault(x => x.Id.Equals(id));
        if (item == null)
            return;

        KeyMappingItems.Remove(item);
        id.Dispose();
    }

    /// <summary>
    /// 触控按画面坐标和画面宽高发送（同鼠标的 SendMultiTouchGroupControl），画面内的点即触控点
    /// </summary>
    private static WPoint GetKeyMappingPoint(WPoint point, double aw, double ah) => point;

    /// <summary>
    /// 保存按键映射；已开启按键时立即按新映射建立
    /// </summary>
    public void SaveKeyMapping(FrameworkElement area)
    {
        // The area size is read once and stored in every entry, so loading can scale points
        // against it.
        double aw = area.ActualWidth, ah = area.ActualHeight;
        var models = new List<KeyMappingModel>();
        foreach (var item in KeyMappingItems)
        {
            // Items without a view are skipped, since their coordinates cannot be computed.
            if (item.View == null)
                continue;

            item.CalculateCoordinates(item.View, area);
            // A key with Key.None is not saved. Joysticks are saved whatever their keys are.
            if (item is KeyControlViewModel key && key.Key != Key.None)
            {
                models.Add(new KeyMappingModel
                {
                    Type = 1,
                    MappedKey = key.Key,
                    Width = aw,
                    Height = ah,
                    CenterPosition = ToPointEx(key.AndroidPoint)
                });
            }
            else if (item is JoystickControlViewModel joystick)
            {
                models.Add(new KeyMappingModel
                {
                    Type = 2,
                    Width = aw,
                    Height = ah,
                    CenterPosition = ToPointEx(joystick.CenterPoint),
                    TopPosition = ToPointEx(joystick.UpAndroidPoint),
                    BottomPosition = ToPointEx(joystick.DownAndroidPoint),
                    LeftPosition = ToPointEx(joystick.LeftAndroidPoint),
                    RightPosition = ToPointEx(joystick.RightAndroidPoint),
                    TopLeftPosition = ToPointEx(joystick.LeftTopAndroidPoint),
                    TopRightPosition = ToPointEx(joystick.RightTopAndroidPoint),
                    BottomLeftPosition = ToPointEx(joystick.LeftBottomAndroidPoint),
                    BottomRightPosition = ToPointEx(joystick.RightBottomAndroidPoint),
                    JoystickKeys = new JoystickKeyConfig
                    {
                        UpKey = joystick.UpKey,
                        DownKey = joystick.DownKey,
                        LeftKey = joystick.LeftKey,
                        RightKey = joystick.RightKey
                    }
                });
            }
        }

        // The whole file is overwritten, so items that were skipped above are lost from it.
        File.WriteAllText(keyFileMapping, models.Json());
        // Leaving edit mode clears and disposes the items through OnIsButtonConfigChanged.
        IsButtonConfig = false;
        // Calling the handler again rebuilds the active mapping from the file just written.
        if (IsVirtualKeyMapping)
            OnIsVirtualKeyMappingChanged(true);
    }

    private static PointEx ToPointEx(WPoint point) => new(point.X, point.Y);
}
