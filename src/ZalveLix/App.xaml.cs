using System.Windows;

namespace ZalveLix
{
    public partial class App : Application
    {
    }
}
