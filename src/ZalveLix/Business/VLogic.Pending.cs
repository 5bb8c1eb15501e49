/*
 * Sends each phone view model's id with its ReDiskName as a list of id/diskName pairs, so a single
 * request renames several phones.
 */
using ZalveLix.ViewModels.CloudPhone;

namespace ZalveLix.Business
{
    /// <summary>以视图模型为参数的接口</summary>
    public static partial class VLogic
    {
        public static Task<ApiResult> UpdateDiskNameList(List<PhoneItemViewModel> phones) =>
            Post(ApiUri.UpdateDiskNameList, phones.Select(x => new { id = x.Phone.id, diskName = x.ReDiskName }).ToList());
    }
}
