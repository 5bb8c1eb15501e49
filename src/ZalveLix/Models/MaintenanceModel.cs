/*
 * Maintenance flag with its notice text; maintenance defaults to false when the reply leaves it
 * out.
 */
namespace ZalveLix.Models
{
    /// <summary>服务器维护公告</summary>
    public class MaintenanceModel
    {
        public bool maintenance { get; set; }

        public string content { get; set; }
    }
}
