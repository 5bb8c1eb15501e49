using Serilog;
using System;
using System.Net.Http.Headers;
using System.Runtime.InteropServices.ComTypes;
using System.Windows;
using System.Windows.Controls;
using ZalveLix.C;
using ZalveLix.Common;
using ZalveLix.Foundation.Extensions;
using ZalveLix.Models;
using ZalveLix.Storage;
using ZalveLix.Services;
using ZalveLix.Services.Arguments;
using ZalveLix.WindowViews;
using ZalveLix.Views;
using ZalveLix.Business;
using ZalveLix.Models.VCodes;
using ZalveLix.Foundation;
using ZalveLix.Models.CloudPhone;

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
