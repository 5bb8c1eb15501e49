/*
 * Wraps a meal icon model for binding, copying its phone type name into an observable property and
 * adding a selection flag.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using ZalveLix.Models;

namespace ZalveLix.ViewModels.CloudPhone
{
    public partial class MealIconInfoViewModel: ViewModelBase
    {
        [ObservableProperty] MealIconInfoModel info;
        [ObservableProperty] string phoneTypeName;

        [ObservableProperty] bool isSelected;

        public MealIconInfoViewModel(MealIconInfoModel model)
        {
            Info = model;
            // The name is copied once here, so later changes to the model's field are not
            // reflected in PhoneTypeName.
            PhoneTypeName = model.phoneTypeName;
        }
    }
}
