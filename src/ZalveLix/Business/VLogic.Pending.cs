using ZalveLix.ViewModels.CloudPhone;

namespace ZalveLix.Business
{
    /// <summary>The calls that take view models: they build with those view models.</summary>
    public static partial class VLogic
    {
        public static Task<ApiResult> UpdateDiskNameList(List<PhoneItemViewModel> phones) =>
            Post(ApiUri.UpdateDiskNameList, phones.Select(x => new { id = x.Phone.id, diskName = x.ReDiskName }).ToList());
    }
}
