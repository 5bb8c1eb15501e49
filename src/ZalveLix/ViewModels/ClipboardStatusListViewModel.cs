/*
 * Clipboard copy status list: each item carries the copied text, a disk name, a task id and an
 * integer status. The list updates an item's status by task id, lets the user drag its window with
 * the left button, and closes that window.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using ZalveLix.Foundation.Extensions;
using ZalveLix.Views;

namespace ZalveLix.ViewModels;

public partial class ClipboardStatusListItemViewModel : ViewModelBase
{
    [ObservableProperty]
    private string copyText;

    [ObservableProperty]
    private string diskName;

    [ObservableProperty]
    private string taskId;

    [ObservableProperty]
    private int status;
}

/// <summary>
/// 复制状态提示
/// </summary>
public partial class ClipboardStatusListViewModel : ViewModelBase
{
    public ObservableCollection<ClipboardStatusListItemViewModel> Items { get; private set; }

    public ClipboardStatusListViewModel(IList<ClipboardStatusListItemViewModel> items)
    {
        Items = items.AddRange();
    }

    /// <summary>
    /// Looked up anew on every access, so each caller null-checks it and does nothing until a
    /// window is found.
    /// </summary>
    private Window Window => VDialogPageView.Get(View);

    public void WindowMove(MouseButtonEventArgs e)
    {
        if (Window is null || e.LeftButton != MouseButtonState.Pressed)
        {
            return;
        }

        Window.DragMove();
    }

    public void SetStatus(string taskId, int status)
    {
        // Only the first item with a matching task id is updated, and an unknown id is ignored.
        var state = Items.FirstOrDefault(x => x.TaskId == taskId);

        if (state is null)
        {
            return;
        }

        state.Status = status;
    }

    public void Close()
    {
        if (Window is null)
        {
            return;
        }

        Window.Close();
    }
}
