/*
 * Clipboard text entry whose IsDelete is kept as the inverse of IsLock; selecting an entry shows
 * its delete button, and deselecting hides it.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace ZalveLix.ViewModels;

public partial class ClipboardTextItemViewModel : ViewModelBase
{
    [ObservableProperty]
    private string text;

    [ObservableProperty]
    private bool isSelected;

    [ObservableProperty]
    private bool isLock;

    [ObservableProperty]
    private bool isDelete;

    [ObservableProperty]
    private bool isShowDeleteBtn;

    /// <summary>
    /// Sets IsDelete here as well, because the generated IsLock setter skips OnIsLockChanged when
    /// the value does not change.
    /// </summary>
    public void SetLock(bool isLock)
    {
        IsLock = isLock;
        if (isLock)
        {
            IsDelete = false;
        }
        else
        {
            IsDelete = true;
        }
    }

    partial void OnIsSelectedChanged(bool value)
    {
        IsShowDeleteBtn = value;
        if (IsLock)
        {
            IsDelete = false;
        }
        else
        {
            IsDelete = true;
        }
    }

    partial void OnIsLockChanged(bool value)
    {
        if (value)
        {
            IsDelete = false;
        }
        else
        {
            IsDelete = true;
        }
    }
}
