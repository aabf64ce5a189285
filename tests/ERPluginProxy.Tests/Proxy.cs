using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ERPluginProxy.Tests
{
    // ERPluginProxy.exe started under Mono as a browser starts it, in a folder of its own:
    // HOME (so the Desktop), TEMP and the shell and desktop stand-ins' variables point there.
    sealed class Proxy : IDisposable
    {
        /// <summary>
        /// This folder is unique to the instance and is removed in Dispose.
        /// </summary>
        public readonly string Root = Path.Combine(Path.GetTempPath(), "erproxy-" + Guid.NewGuid().ToString("N"));
        public string Desktop => Path.Combine(Root, "home", "Desktop");
        public readonly Dictionary<string, string> Environment = new Dictionary<string, string>();
        private Process process;
        private Task<string> stderr;
        private Process explorer;

        public Proxy()
        {
            Directory.CreateDirectory(Desktop);
            Environment["HOME"] = Path.Combine(Root, "home");
            Environment["TEMP"] = Root;
            // Mono's IO mapping resolves Windows-style paths (backslashes, any letter case) on
            // this file system.
            Environment["MONO_IOMAP"] = "all";
            // One line per window: handle, folder, then the selected paths, all separated by tabs.
            Environment["SHELL_WINDOWS"] = Path.Combine(Root, "shell-windows");
        }

        // An Explorer on this machine: a process whose executable is named explorer; its id is its window's handle.
        public int StartExplorer()
        {
            string exe = Path.Combine(Root, "explorer");
            // File.Copy throws if the target exists, so this works once per Proxy. The copy sleeps
            // 60 s unless Dispose kills it first.
            File.Copy("/bin/sleep", exe);
            explorer = Process.Start(new ProcessStartInfo(exe, "60") { UseShellExecute = false });
            return explorer.Id;
        }

        public void ShellWindow(long handle, string folder, params string[] selected)
        {
            File.AppendAllText(Environment["SHELL_WINDOWS"], handle + "\t" + folder + (selected.Length > 0 ? "\t" + string.Join("\t", selected) : "") + "\n");
        }

        public JObject Call(string rpcName, object rpcParams, int tabId = 1, bool inTwoWrites = false)
        {
            // The process starts at the first Call, so Environment changes after that have no
            // effect.
            if (process == null)
                Start();
            var message = new JObject { { "rpc_name", rpcName }, { "rpc_params", JToken.FromObject(rpcParams) }, { "tabId", tabId } };
            Send(Encoding.UTF8.GetBytes(message.ToString()), inTwoWrites);
            Stream stdout = process.StandardOutput.BaseStream;
            // Each answer begins with a 4-byte length in this machine's byte order, followed by
            // that many bytes of UTF-8 JSON.
            int length = BitConverter.ToInt32(ReadExactly(stdout, 4), 0);
            JObject answer = JObject.Parse(Encoding.UTF8.GetString(ReadExactly(stdout, length)));
            Assert.Equal(tabId, (int)answer["tabId"]);
            Assert.Equal("dispatchEvent", (string)answer["action"]);
            Assert.Equal("messagefromnative", (string)answer["eventID"]);
            Assert.Equal("test", (string)answer["data"]["targetelementname"]);
            // rpcResponse is a JSON string inside the answer and is parsed a second time.
            JObject response = JObject.Parse((string)answer["data"]["rpcResponse"]);
            Assert.Equal(rpcName, (string)response["rpc_name"]);
            return response;
        }

        // Sends the zero length that ends the program; returns the plug-in stand-in's lines.
        public string[] Close()
        {
            // A zero length with no body ends the message loop.
            Send(new byte[0]);
            Assert.True(process.WaitForExit(20000), "ERPluginProxy did not end on a zero length");
            // Mono's WinForms sometimes writes this line of its own there too
            return stderr.Result.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).Where(line => line != "Could not set X locale modifiers").ToArray();
        }

        private void Start()
        {
            // The path is quoted so that a base folder containing spaces stays one argument.
            var start = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ERPluginProxy.exe") + "\"")
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            foreach (var variable in Environment)
                start.EnvironmentVariables[variable.Key] = variable.Value;
            process = Process.Start(start);
            // Reading stderr from the start keeps a full pipe from blocking the process. The text
            // is complete once it has exited.
            stderr = process.StandardError.ReadToEndAsync();
        }

        // inTwoWrites: the first half of the message, a pause, then the rest, as a pipe may hand a larger message on
        private void Send(byte[] payload, bool inTwoWrites = false)
        {
            Stream stdin = process.StandardInput.BaseStream;
            stdin.Write(BitConverter.GetBytes(payload.Length), 0, 4);
            // An odd length puts the extra byte in the second part: 75 bytes are sent as 37, then
            // 38.
            int first = inTwoWrites ? payload.Length / 2 : payload.Length;
            stdin.Write(payload, 0, first);
            // The first part is flushed so it reaches the pipe before the pause.
            stdin.Flush();
            if (inTwoWrites)
                Thread.Sleep(500);
            // This writes nothing unless inTwoWrites is set.
            stdin.Write(payload, first, payload.Length - first);
            stdin.Flush();
        }

        private static byte[] ReadExactly(Stream stream, int count)
        {
            var buffer = new byte[count];
            for (int read = 0, n; read < count; read += n)
                if ((n = stream.Read(buffer, read, count - read)) == 0)
                    throw new EndOfStreamException("ERPluginProxy closed its output");
            return buffer;
        }

        public void Dispose()
        {
            // Processes still running after a failed assertion are killed before their folder is
            // deleted.
            foreach (var child in new[] { process, explorer })
                if (child != null && !child.HasExited)
                    child.Kill();
            Directory.Delete(Root, true);
        }
    }
}
