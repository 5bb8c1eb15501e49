using System.Windows;
using ZalveLix.Models;

namespace ZalveLix.Pages.CloudPhone
{
    /// <summary>BuyMP 的机型点选事件</summary>
    public partial class BuyMP
    {
        private void MealType_Click(object sender, RoutedEventArgs e)
        {
            // Clicks whose element has no PhoneMealConfigure DataContext are ignored.
            if ((sender as FrameworkElement)?.DataContext is PhoneMealConfigure mealInfo)
            {
                MealInfo_Checked(mealInfo);
            }
        }
    }
}
