using System;
using System.IO;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ERPluginProxy.Tests
{
    /// <summary>
    /// Each test starts its own ERPluginProxy process in its own folder, so no two tests share
    /// files, environment or a message stream.
    /// </summary>
    public class PluginCallTests
    {
        [Fact]
        public void MessageLoop_AnswersEachFrameForItsTab_EvenOneReadInParts_AndEndsOnZeroLength()
        {
            using (var proxy = new Proxy())
            {
                // An unknown rpc name is still answered for its tab (42), with type false and the
                // value Undefined.
                JObject unknown = proxy.Call("NoSuchCall", new { }, 42);
                Assert.False((bool)unknown["type"]);
                Assert.Equal("Undefined", (string)unknown["value"]);

                // An empty uploadPropsList makes the call throw IndexOutOfRangeException; the
                // answer carries type false and that exception's message.
                JObject failing = proxy.Call("LaunchUpload", new { uploadPropsList = new object[0] }, 43);
                Assert.False((bool)failing["type"]);
                Assert.Equal(new IndexOutOfRangeException().Message, (string)failing["value"]);

                // The message arrives in two halves with a pause between them, so the proxy must
                // keep reading up to the announced length before it parses.
                JObject inParts = proxy.Call("SetCookieDomain", new { cookieDomain = ".example.com" }, 44, inTwoWrites: true);
                Assert.True((bool)inParts["type"]);

                // Only the third call reached the plug-in: the unknown call and the failed upload
                // leave no line.
                Assert.Equal(new[] { "SetCookieDomain(.example.com)" }, proxy.Close());
            }
        }

        [Fact]
        public void Initialize_PreloadsThePlugin_ThenHandsItThePageParameters()
        {
            using (var proxy = new Proxy())
            {
                // Initialize must first call Preload and then pass every page parameter, in this
                // order.
                JObject answer = proxy.Call("Initialize", new
                {
                    pageURL = "http://srv/eRoom/fac/room", siteGUID = "site", facilityGUID = "fac", eRoomGUID = "room", userID = 7,
                    userAgent = "Chrome", serverURL = "http://srv", bUnread = true, fBrowserOffline = false, cookies = "a=b",
                    authenticateUsingBrowser = true, proxyCookie = "pc",
                });
                Assert.True((bool)answer["type"]);
                Assert.Equal("0", (string)answer["value"]);
                Assert.Equal(new[] { "Preload()", "Initialize(http://srv/eRoom/fac/room, site, fac, room, 7, Chrome, http://srv, True, False, a=b, True, pc)" }, proxy.Close());
            }
        }

        /// <summary>
        /// The third value is a regular expression. Calls that return nothing answer the text void.
        /// An encoded file name is 32 hex digits followed by the given extension.
        /// </summary>
        [Theory]
        [InlineData("ExecuteVerb", "{bsVerb:'open', bsServerPath:'http://srv/eRoom', bsFacility:'fac', bsMenuObjId:'obj', bsPath:'/p', fBrowserOffline:false}", "^0$", "ExecuteVerb(open, http://srv/eRoom, fac, obj, /p, False)")]
        [InlineData("BeginDrag", "{bsServerPath:'http://srv/eRoom', bsFacility:'fac', bsPage:'page', bsMenuObjId:'obj'}", "^void$", "BeginDrag(http://srv/eRoom, fac, page, obj)")]
        [InlineData("AuthCachePassword", "{siteGuid:'site', userID:7, username:'ann', password:'secret'}", "^void$", "AuthCachePassword(site, 7, ann, secret)")]
        [InlineData("AuthCachePasswordChange", "{siteGuid:'site', userID:7, password:'newer'}", "^void$", "AuthCachePasswordChange(site, 7, newer)")]
        [InlineData("AuthCacheCrypt", "{siteGuid:'site', userID:7, username:'ann', password:'secret'}", "^void$", "AuthCacheCrypt(site, 7, ann, secret)")]
        [InlineData("GetVersion", "{bTestRTE:true}", "^1$", "GetVersion(True)")]
        [InlineData("Logout", "{context:3}", "^0$", "Logout(3)")]
        [InlineData("SetCookieDomain", "{cookieDomain:'.example.com'}", "^void$", "SetCookieDomain(.example.com)")]
        [InlineData("NewFileTypesForClient", "{}", @"^\.txt,\.docx,\.xlsx,\.pptx$", "NewFileTypesForClient()")]
        [InlineData("NewEncodedFileFromExt", "{fileExt:'.docx'}", @"^[0-9a-f]{32}\.docx$", "NewEncodedFileFromExt(.docx)")]
        public void Call_HandsItsParametersToThePlugin_AndAnswersItsResult(string rpcName, string rpcParams, string value, string pluginLine)
        {
            using (var proxy = new Proxy())
            {
                // No tabId is given here, so tab 1 is used.
                JObject answer = proxy.Call(rpcName, JObject.Parse(rpcParams));
                Assert.True((bool)answer["type"]);
                Assert.Matches(value, (string)answer["value"]);
                Assert.Equal(new[] { pluginLine }, proxy.Close());
            }
        }

        [Fact]
        public void LaunchUpload_FindsTheItemSelectedInExplorer_ByNameSizeAndDate()
        {
            using (var proxy = new Proxy())
            {
                // Both report.txt files hold "quarterly" (9 bytes) and differ only in date, so
                // only name, size and date together pick docs/report.txt.
                string docs = Directory.CreateDirectory(Path.Combine(proxy.Root, "docs")).FullName;
                string older = File(Path.Combine(docs, "old", "report.txt"), "quarterly", 1000000);
                string report = File(Path.Combine(docs, "report.txt"), "quarterly", 2000000);
                string notes = File(Path.Combine(docs, "notes.txt"), "minutes", 3000000);
                // Window 4242 shows docs with all three files selected. The answer must list only
                // the two that match an upload item.
                proxy.ShellWindow(4242, docs, report, older, notes);

                // Dates are milliseconds after 1970 UTC. For example, 2000000 is 00:33:20 on 1
                // January 1970.
                JObject answer = proxy.Call("LaunchUpload", new
                {
                    uploadPropsList = new[]
                    {
                        new { name = "report.txt", size = 9, date = 2000000, dest = "room/folder" },
                        new { name = "notes.txt", size = 7, date = 3000000, dest = "other" },
                    },
                });
                Assert.Equal("void", (string)answer["value"]);
                // The matched paths are joined by commas. The dest is the first item's
                // (room/folder), not other.
                Assert.Equal(new[] { "LaunchUpload(" + report + "," + notes + ", room/folder)" }, proxy.Close());
            }
        }

        [Fact]
        public void LaunchUpload_FallsBackToTheDesktop()
        {
            using (var proxy = new Proxy())
            {
                // No shell window is written, so only the Desktop under HOME can hold the file.
                // "jpeg bytes" is 10 bytes, which matches size 10.
                string photo = File(Path.Combine(proxy.Desktop, "photo.jpg"), "jpeg bytes", 5000000);

                JObject answer = proxy.Call("LaunchUpload", new { uploadPropsList = new[] { new { name = "photo.jpg", size = 10, date = 5000000, dest = "room" } } });
                Assert.Equal("void", (string)answer["value"]);
                Assert.Equal(new[] { "LaunchUpload(" + photo + ", room)" }, proxy.Close());
            }
        }

        // A file with the given text, last written the given ms after 1970 (UTC), as an upload's date gives it.
        private static string File(string path, string text, long date)
        {
            // Creates missing parent folders, such as docs/old.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            System.IO.File.WriteAllText(path, text);
            System.IO.File.SetLastWriteTimeUtc(path, new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(date));
            return path;
        }
    }
}
