using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using Flurl.Http.Testing;
using Xunit;
using ZalveLix.Business;
using ZalveLix.Models;

namespace ZalveLix.Tests
{
    public class DiskAndTransferJobsTests
    {
        /// <summary>
        /// nextCloudIp is set because disk calls read it from V.User, even though HttpTest
        /// intercepts them.
        /// </summary>
        public DiskAndTransferJobsTests() => V.User = new UserModel { token = "tk", username = "u1", nextCloudIp = "127.0.0.1:9" };

        [Fact]
        public async Task DiskListsAFolderThenCreatesRenamesMovesAndDeletes()
        {
            using var http = new HttpTest();
            http.RespondWith("""{"status":0,"data":[{"name":"a.txt","location":"/docs/a.txt","type":0,"getcontentlength":12},{"name":"sub","location":"/docs/sub","type":1}]}""")
                .RespondWith("""{"status":0}""").RespondWith("""{"status":0}""").RespondWith("""{"status":500,"msg":"目标已存在"}""").RespondWith("""{"status":0}""");

            var list = await VLogic.GetCloundFileList("/docs", 0);
            // The folder entry has no getcontentlength, so it reads as 0.
            Assert.Equal([("a.txt", 0, 12L), ("sub", 1, 0L)], list.Select(x => (x.name, x.type, x.getcontentlength)));
            Assert.True((await VLogic.CreateCloundDirectory("/docs", "new")).IsSuccess);
            Assert.True((await VLogic.RenameCloundFile("/docs/a.txt", "b.txt")).IsSuccess);
            // MoveCloundFile returns a bool. The 500 reply makes it false, and the delete after it
            // still gets its own reply.
            Assert.False(await VLogic.MoveCloundFile("/docs/b.txt", "/docs/sub"));
            Assert.True((await VLogic.DeleteCloundFile("/docs/sub")).IsSuccess);

            // The location is URL-encoded, so "/docs" becomes %2Fdocs.
            http.ShouldHaveCalled(ApiUri.GetCloundList + "?location=%2Fdocs&mediatypes=0").WithVerb(HttpMethod.Get).WithHeader("Authorization", "Bearer tk");
            http.ShouldHaveCalled(ApiUri.CloundDirectory).WithRequestJson(new { location = "/docs", name = "new" });
            http.ShouldHaveCalled(ApiUri.ModifyCloundFile).WithRequestJson(new { location = "/docs/a.txt", newName = "b.txt" });
            http.ShouldHaveCalled(ApiUri.MoveCloundFile).WithRequestJson(new { location = "/docs/b.txt", destination = "/docs/sub" });
            http.ShouldHaveCalled(ApiUri.DeleteCloundFile).WithRequestJson(new { location = "/docs/sub" });
        }

        [Fact]
        public async Task TransferSendsTheEncryptedSecondaryPasswordAndListsItsRecords()
        {
            using var rsa = RSA.Create(2048);
            using var http = new HttpTest();
            // The first reply hands GetRsaPassword a base64 SubjectPublicKeyInfo from a key the
            // test holds.
            http.RespondWith($$"""{"status":0,"data":"{{Convert.ToBase64String(rsa.ExportSubjectPublicKeyInfo())}}"}""")
                .RespondWith("""{"status":0}""")
                .RespondWith("""{"status":0,"data":{"list":[{"id":3,"phone":"b@x.cn","diskNames":"P1,P2","count":2,"isClear":1}]}}""");

            var pwd = await V.GetRsaPassword("123456");
            Assert.True((await VLogic.TransferOperate("b@x.cn", [1, 2], pwd, 1)).IsSuccess);
            var record = (await VLogic.GetTransferRecodeByClient(1, 20)).As().list[0];

            Assert.Equal(("b@x.cn", 2, 1), (record.phone, record.count, record.isClear));
            // The URL is matched exactly, so TransferOperate must not add a query string.
            var sent = http.CallLog.Single(x => x.Request.Url.ToString() == ApiUri.TransferOperate).RequestBody;
            // Decrypting with PKCS#1 padding must give back "123456". The password must be
            // encrypted with that padding and this key.
            Assert.Equal("123456", Encoding.UTF8.GetString(rsa.Decrypt(Convert.FromBase64String((string)Newtonsoft.Json.Linq.JObject.Parse(sent)["secondaryPassword"]), RSAEncryptionPadding.Pkcs1)));
            Assert.Contains("\"isClear\":1", sent);
            http.ShouldHaveCalled(ApiUri.GetTransferRecodeByClient + "?pageNum=1&pageSize=20").WithVerb(HttpMethod.Get);
        }
    }
}
