/*
 * Installed app entry; the Key attribute makes PackageName the primary key for any data mapping
 * that uses this type.
 */
namespace ZalveLix.Models
{
    /// <summary>手机上安装的应用</summary>
    public class AppPackageModel
    {
        [System.ComponentModel.DataAnnotations.Key]
        public string PackageName { get; set; }

        public string AppName { get; set; }

        public string Label { get; set; }

        public string PackageName2 { get; set; }
    }
}
