/*
 * Cloud disk entry that carries server fields together with UI state. IsSelected is a plain
 * property with no change notification, so a bound UI is not told when code changes it. The size
 * and quota fields are longs, so values beyond the int range fit.
 */
namespace ZalveLix.Models
{
    /// <summary>云盘中的文件或文件夹</summary>
    public class CloundDiskFileModel
    {
        public string name { get; set; }

        public string name2 { get; set; }

        public string icon { get; set; }

        public bool IsSelected { get; set; }

        public string location { get; set; }

        public int type { get; set; }

        public int mimetype { get; set; }

        public string getlastmodified { get; set; }

        public long getcontentlength { get; set; }

        public string getetag { get; set; }

        public string href { get; set; }

        public string father_href { get; set; }

        public int nodeid { get; set; }

        public int parentid { get; set; }

        public long quota_available_bytes { get; set; }

        public long quota_used_bytes { get; set; }

        public string bdbackground { get; set; }
    }
}
