using System;
using System.Diagnostics;
using System.IO;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ERPluginProxy.Tests
{
    public class DropTests
    {
        /// <summary>
        /// The last segment of fileUrl names the placeholder file that marks where the user dropped
        /// the download.
        /// </summary>
        private static object Download(string placeholder)
        {
            return new { server = "http://srv", facility = "fac", page = "page", objId = "obj", fileUrl = "http://srv/eRoom/dl/" + placeholder };
        }

        /// <summary>
        /// Creates the folder if needed, writes an empty file in it and returns that file's full
        /// path.
        /// </summary>
        private static string Placeholder(string folder, string name)
        {
            string path = Path.Combine(Directory.CreateDirectory(folder).FullName, name);
            File.WriteAllText(path, "");
            return path;
        }

        [Fact]
        public void LaunchDownload_OnAnExplorerFolder_HandsThePluginThatFolderOrTheSubfolderHoldingThePlaceholder_AndNoOldFolderOnceItIsGone()
        {
            using (var proxy = new Proxy())
            {
                string docs = Path.Combine(proxy.Root, "docs");
                string atTop = Placeholder(docs, "top.bin");
                string inSub = Placeholder(Path.Combine(docs, "sub"), "inner.bin");
                int explorer = proxy.StartExplorer();
                proxy.ShellWindow(explorer, docs);
                // Makes the started explorer the foreground window that the proxy treats as the
                // drop target.
                proxy.Environment["FOREGROUND_HWND"] = explorer.ToString();

                Assert.Equal("void", (string)proxy.Call("LaunchDownload", Download("top.bin"))["value"]);
                Assert.Equal("void", (string)proxy.Call("LaunchDownload", Download("inner.bin"))["value"]);
                // Each placeholder is deleted once its folder has been handed to the plugin.
                Assert.False(File.Exists(atTop));
                Assert.False(File.Exists(inSub));
                Directory.Delete(docs, true);
                // No gone.bin exists anywhere, so the proxy must answer with an error rather than
                // reuse docs or sub.
                Assert.Equal("Invalid drop target", (string)proxy.Call("LaunchDownload", Download("gone.bin"))["value"]);
                // Close returns the stub's lines in call order: only the two valid downloads
                // reached the plugin.
                Assert.Equal(new[]
                {
                    "LaunchDownload(http://srv, fac, page, obj, http://srv/eRoom/dl/top.bin, " + docs + ")",
                    "LaunchDownload(http://srv, fac, page, obj, http://srv/eRoom/dl/inner.bin, " + Path.Combine(docs, "sub") + ")",
                }, proxy.Close());
            }
        }

        [Fact]
        public void LaunchDownload_OnTheDesktop_HandsThePluginTheDesktop()
        {
            using (var proxy = new Proxy())
            {
                string placeholder = Placeholder(proxy.Desktop, "file.bin");
                int explorer = proxy.StartExplorer();
                // The only shell window is another window showing another folder, so the match
                // must come from the desktop placeholder.
                proxy.ShellWindow(explorer + 1, Directory.CreateDirectory(Path.Combine(proxy.Root, "elsewhere")).FullName);
                proxy.Environment["FOREGROUND_HWND"] = explorer.ToString();

                Assert.Equal("void", (string)proxy.Call("LaunchDownload", Download("file.bin"))["value"]);
                Assert.Equal(new[] { "LaunchDownload(http://srv, fac, page, obj, http://srv/eRoom/dl/file.bin, " + proxy.Desktop + ")" }, proxy.Close());
                Assert.False(File.Exists(placeholder));
            }
        }

        [Fact]
        public void LaunchDownload_OnAWindowNotExplorers_IsAnInvalidDropTarget()
        {
            using (var proxy = new Proxy())
            {
                string docs = Path.Combine(proxy.Root, "docs");
                string placeholder = Placeholder(docs, "file.bin");
                // The window belongs to this test process, not an explorer, so it is rejected even
                // though docs holds a matching placeholder.
                proxy.ShellWindow(Process.GetCurrentProcess().Id, docs);
                proxy.Environment["FOREGROUND_HWND"] = Process.GetCurrentProcess().Id.ToString();

                JObject answer = proxy.Call("LaunchDownload", Download("file.bin"));
                Assert.True((bool)answer["type"]);
                Assert.Equal("Invalid drop target", (string)answer["value"]);
                Assert.Empty(proxy.Close());
                // A rejected drop leaves its placeholder in place.
                Assert.True(File.Exists(placeholder));
            }
        }

        /// <summary>
        /// "1234_report.txt" lands as report.txt. On the desktop an existing report.txt keeps its
        /// text and the dropped file becomes report(1).txt.
        /// </summary>
        [Theory]
        [InlineData("DESKTOP", new[] { "report.txt", "report(1).txt" }, new[] { "on the target", "dropped" })]
        [InlineData("explorer", new[] { "report.txt" }, new[] { "dropped" })]
        public void HandleDrop_PlacesTheDroppedFiles_RenamingOnAClash_AndEmptiesTheSource(string type, string[] names, string[] texts)
        {
            string root = Path.Combine(Path.GetTempPath(), "erdrop-" + Guid.NewGuid().ToString("N"));
            string target = Directory.CreateDirectory(Path.Combine(root, "target")).FullName;
            string source = Directory.CreateDirectory(Path.Combine(root, "source")).FullName;
            try
            {
                // Only the clash case creates the target file beforehand.
                if (names.Length > 1)
                    File.WriteAllText(Path.Combine(target, names[0]), texts[0]);
                File.WriteAllText(Path.Combine(source, "1234_report.txt"), "dropped");

                Assert.Equal("DONE", WdkFileInfo.handleDrop(type, target, source));
                for (int i = 0; i < names.Length; i++)
                    Assert.Equal(texts[i], File.ReadAllText(Path.Combine(target, names[i])));
                Assert.Equal(names.Length, Directory.GetFiles(target).Length);
                Assert.Empty(Directory.GetFileSystemEntries(source));
            }
            finally
            {
                // Removes the temporary tree even when an assertion fails.
                Directory.Delete(root, true);
            }
        }
    }
}
