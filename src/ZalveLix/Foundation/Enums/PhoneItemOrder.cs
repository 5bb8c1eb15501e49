/*
 * Cloud phone list sort orders: name, time or creation time, ascending or descending.
 */
namespace ZalveLix.Foundation.Enums;

/// <summary>云机列表排序方式（与 UserSettings.PhoneListOrder 的 0-5 对应）</summary>
public enum PhoneItemOrder
{
    NameAsc,
    NameDesc,
    TimeAsc,
    TimeDesc,
    CreateTimeAsc,
    CreateTimeDesc
}
