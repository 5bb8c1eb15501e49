using System.CodeDom.Compiler;
using System.Windows.Controls;
using ZalveLix.Models;
using ZalveLix.Services;

namespace ZalveLix.Views.Notify;

/// <summary>
/// AnnounceAndMessageView.xaml 的交互逻辑
/// </summary>
public partial class AnnounceAndMessageView : UserControl
{
    public AnnounceAndMessageView()
    {
        InitializeComponent();

    }
}
