/*
 * Turns the numeric result of UploadDiskIM into a final Completed or Errored state, then refreshes
 * ChuanShuPage and DiskMain whenever VWindow returns them.
 */
using ZalveLix.Foundation;
using ZalveLix.Pages;
using ZalveLix.Pages.CloudDisk;

namespace ZalveLix.Common
{
    /// <summary>
    /// 文件服务器传输文件：刷新传输列表与云盘页
    /// </summary>
    public partial class HttpFileTransfer
    {
        /// <summary>
        /// c selects the tab: 0 checks the upload radio button and any other value checks download.
        /// A page that GetCurrentUserControl does not return is skipped.
        /// </summary>
        void UIRefresh2(int c=0)
        {
            var chu = VWindow.GetCurrentUserControl<ChuanShuPage>();
            if (chu != null)
            {
                if (c == 0)
                {
                    chu.RdoChecked(chu.rdoUpload);
                }
                else
                {
                    chu.RdoChecked(chu.rdoDownload);
                }
            }
            
            var dm = VWindow.GetCurrentUserControl<DiskMain>();
            if (dm != null)
            {
                dm.SetChuanShuImg();
            }
            var chu2 = VWindow.GetCurrentUserControl<ChuanShuPage>();
            if (chu2 != null)
            {
                if (c == 0)
                {
                    chu2.RdoChecked(chu2.rdoUpload);
                }
                else
                {
                    chu2.RdoChecked(chu2.rdoDownload);
                }
            }
        }

        /// <summary>
        /// 上传
        /// </summary>
        public async Task<bool> LocalUploadIM(HttpFileInfo info)
        {
            // Only a result of 0 counts as success; any other value marks the entry Errored and
            // returns false.
            var state =  await UploadDiskIM(info);
            if (state == 0)
            {
                info.State = HttpFileState.Completed;
                UIRefresh2(0);
                return true;
            }
            info.State = HttpFileState.Errored;
            UIRefresh2(0);
            return false;
        }
    }
}
