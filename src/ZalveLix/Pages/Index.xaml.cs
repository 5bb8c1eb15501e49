/*
 * Code-behind for the Index user control, which holds no logic of its own: the constructor only
 * calls InitializeComponent to build the visual tree declared in the matching XAML.
 */
using Serilog;
using System;
using System.Net.Http.Headers;
using System.Runtime.InteropServices.ComTypes;
using System.Windows;
using System.Windows.Controls;
using ZalveLix.Common;
using ZalveLix.Foundation.Extensions;
using ZalveLix.Models;
using ZalveLix.Services;
using ZalveLix.WindowViews;
using ZalveLix.Views;
using ZalveLix.Business;
using ZalveLix.Foundation;

namespace ZalveLix.Pages
{
    /// <summary>
    /// Index.xaml 的交互逻辑
    /// </summary>
    public partial class Index : UserControl
    {
        public Index()
        {
            InitializeComponent();
        }
    }
}
