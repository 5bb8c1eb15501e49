using System.Net.Http;
using Flurl.Http.Testing;
using Xunit;
using ZalveLix.Business;
using ZalveLix.Models;

namespace ZalveLix.Tests
{
    public class FileLibraryTests
    {
        public FileLibraryTests() => V.User = new UserModel { token = "tk" };

        [Fact]
        public async Task InstantUploadByMd5IsRecordedInTheUsersFileLibrary()
        {
            using var http = new HttpTest();
            http.RespondWith("""{"status":0,"data":{"id":5,"fileKey":"k","fileName":"a.apk","md5":"m"}}""")
                .RespondWith("""{"status":0,"data":{"id":9,"fileName":"a.apk"}}""");

            var cos = (await VLogic.FileGetByMd5("m", 1)).As();
            // The numeric id 5 is sent as the string "5". The glob on the body checks it.
            var api = await VLogic.UploadFileRecords(new CloudPhoneUploadFileModel { fileKey = cos.fileKey, md5 = cos.md5, cosFileId = $"{cos.id}", storageType = 1 });

            Assert.Equal(9, api.As<FileUploadInfoModel>("data").id);
            http.ShouldHaveCalled(ApiUri.FileGetByMd5 + "?md5=m&type=1").WithVerb(HttpMethod.Get);
            http.ShouldHaveCalled(ApiUri.UploadFileRecords).WithVerb(HttpMethod.Post).WithRequestBody("*\"cosFileId\":\"5\"*");
        }

        [Fact]
        public async Task PushSendsFilesToPhonesAndProgressIsReadForThoseFiles()
        {
            using var http = new HttpTest();
            http.RespondWith("""{"status":0}""")
                .RespondWith("""{"status":0,"data":{"list":[{"userFileId":9,"userCardId":7,"uploadStatus":1}]}}""");

            Assert.True((await VLogic.CardPushFile([9, 10], [7])).IsSuccess);
            // The progress query carries the same file ids, so only those files' records come
            // back.
            var record = (await VLogic.GetFilePushRecord([9, 10], 1, 100)).As().list[0];

            Assert.Equal((9L, 7L, 1), (record.userFileId, record.userCardId, record.uploadStatus));
            http.ShouldHaveCalled(ApiUri.CardPushFileBatch).WithVerb(HttpMethod.Post).WithRequestJson(new { userFileIds = new[] { 9, 10 }, userCardIds = new[] { 7 } });
            // The ids are joined with a comma, which is encoded as %2C.
            http.ShouldHaveCalled(ApiUri.GetFilePushRecord + "?userFileIds=9%2C10&pageNum=1&pageSize=100").WithVerb(HttpMethod.Get);
        }
    }
}
