/*
 * Runs a native messaging host loop that reads length-prefixed JSON requests from standard input,
 * calls the matching method on a shared ERPageAddin COM object, and writes length-prefixed JSON
 * replies to standard output. Main reads each frame, pulls out rpc_name, rpc_params and tabId, and
 * hands them to HandleRequest. HandleRequest deserializes the parameter text into one of the
 * nested parameter classes, calls the add-in, and reports the outcome through SendRpcResponse.
 * SendRpcResponse and SendMessage nest the reply inside an envelope carrying the tab id, and
 * SendMessageToChrome writes it as one frame. Upload and download requests first resolve local
 * paths through the WdkFileInfo helpers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Runtime.Serialization.Json;
using Interop.ERAddinLib;
using static WdkFileInfo;
using System.Web;


namespace ERPluginProxy
{
    partial class Program
    {
        /// <summary>
        /// Shared add-in instance used by every case in HandleRequest. Main calls
        /// CreatePluginInstance before the first request and the Initialize case calls it again,
        /// while the other cases use this field as it stands.
        /// </summary>
        static ERPageAddin eRoomAddin;
        static object thisLock = new object();
        public class RpcType
        {
            public string RpcName
            {
                get;set;
            }
            public String Params
            {
                get; set;
            }
        }

        /// <summary>
        /// Json.NET fills these properties from the rpc_params keys by name. Any key that is absent
        /// leaves its default: null for strings, 0 for userID and false for the flags.
        /// </summary>
        public class InitializeParams
        {
            public string pageURL
            {
                get;set;
            }
            public string siteGUID
            {
                get;set;
            }
            public string facilityGUID
            {
                get;set;
            }
            public string eRoomGUID
            {
                get;set;
            }
            public uint userID
            {
                get;set;
            }
            public string userAgent
            {
                get;set;
            }
            public string serverURL
            {
                get;set;
            }
            public bool bUnread
            {
                get;set;
            }
            public bool fBrowserOffline
            {
                get;set;
            }
            public string cookies
            {
                get;set;
            }
            public bool authenticateUsingBrowser
            {
                get;set;
            }
            public string proxyCookie
            {
                get;set;
            }
        }

        public class ExecuteVerbParams
        {
            public string bsVerb
            {
                get;set;
            }
            public string bsServerPath
            {
                get;set;
            }
            public string bsFacility
            {
                get;set;
            }
            public string bsMenuObjId
            {
                get;set;
            }
            public string bsPath
            {
                get;set;
            }
            public bool fBrowserOffline
            {
                get;set;
            }
        }

        public class BeginDragParams
        {
            public string bsServerPath
            {
                get;set;
            }
            public string bsFacility
            {
                get;set;
            }
            public string bsPage
            {
                get;set;
            }
            public string bsMenuObjId
            {
                get;set;
            }
        }

        public class AuthCachePasswordParams
        {
            public string siteGuid
            {
                get;set;
            }
            public uint userID
            {
                get;set;
            }
            public string username
            {
                get;set;
            }
            public string password
            {
                get;set;
            }
        }

        public class AuthCachePasswordChangeParams
        {
            public string siteGuid
            {
                get;set;
            }
            public uint userID
            {
                get;set;
            }
            public string password
            {
                get;set;
            }
        }

        public class GetVersionParams
        {
            public bool bTestRTE
            {
                get;
                set;
            }
        }

        public class AuthCacheCryptParams
        {
            public string siteGuid
            {
                get;set;
            }
            public uint userID
            {
                get;set;
            }
            public string username
            {
                get;set;
            }
            public string password
            {
                get;set;
            }
        }

        public class LogoutParams
        {
            public uint context
            {
                get;set;
            }
        }

        public class SetCookieDomainParams
        {
            public string cookieDomain
            {
                get;set;
            }
        }

        /// <summary>
        /// One entry per file the client asks to upload. name, size in bytes and date in
        /// milliseconds since the Unix epoch must all agree with a local file before its path is
        /// used, and only the first entry's dest is read.
        /// </summary>
        public class UploadProps
        {
            public string name
            {
                get; set;
            }

            public long date
            {
                get; set;
            }

            public long size
            {
                get; set;
            }
            public string dest
            {
                get; set;
            }
        }

        public class LaunchUploadParams
        {
            public UploadProps[] uploadPropsList
            {
                get; set;
            }
        }

        /// <summary>
        /// fileUrl is sent to WdkFileInfo.getTargetPath to find the target folder and is also
        /// passed unchanged to LaunchDownload.
        /// </summary>
        public class LaunchDownloadParams
        {
            public string server
            {
                get;set;
            }
            public string facility
            {
                get;set;
            }
            public string page
            {
                get;set;
            }
            public string objId
            {
                get;set;
            }
            public string fileUrl
            {
                get;set;
            }
        }

        public class NewEncodedFileFromExtParams
        {
            public string fileExt
            {
                get; set;
            }
        }

        /// <summary>
        /// Maps a client-side file description to a full local path and returns "" when nothing
        /// matches. Each entry from WdkFileInfo.fileInfo() is checked, and a later match overwrites
        /// an earlier one, so the last matching entry wins.
        /// </summary>
        public static String GetUploadFilePath(string filename, long size, long modifiedDate)
        {
            string fullName = "";
            string fileInfoJson = WdkFileInfo.fileInfo();
            List<fileInfo> deserializedFileInfo = JsonConvert.DeserializeObject<List<fileInfo>>(fileInfoJson);

            for (int j = 0; j < deserializedFileInfo.Count; j++)
            {
                // Entry paths arrive URL-encoded, so a "%20" in the JSON becomes a space before
                // the file system is asked about it.
                string path = HttpUtility.UrlDecode(deserializedFileInfo[j].path);
                FileInfo fileInfo = new FileInfo(path);
                if (fileInfo.Exists)
                {
                    // Files must match on name, byte length and write time, while directories
                    // further down match on name and time only.
                    if (fileInfo.Name == filename && fileInfo.Length == size)
                    {
                        TimeSpan span = (fileInfo.LastWriteTimeUtc - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc));
                        // The cast drops any fraction of a millisecond, so a write time of 1234.9
                        // ms after the epoch compares equal to a date of 1234.
                        if ((long)span.TotalMilliseconds == modifiedDate)
                            fullName = fileInfo.FullName;
                    }
                }
                else
                {
                    DirectoryInfo dirInfo = new DirectoryInfo(path);
                    if (dirInfo.Exists)
                    {
                        if (dirInfo.Name == filename)
                        {
                            TimeSpan span = (dirInfo.LastWriteTimeUtc - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc));
                            if ((long)span.TotalMilliseconds == modifiedDate)
                                fullName = dirInfo.FullName;
                        }
                    }
                }
            }

            // When no listed entry matched, the bare file name is tried on the user's Desktop. The
            // same size and time checks apply to a file there, and only the time check applies to
            // a directory there.
            if (fullName == "")
            {
                string strFolderPath = System.Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                string filePath = strFolderPath + @"\" + filename;
                // Rejects names that resolve outside the Desktop. For example, "..\x.txt" resolves
                // to the Desktop's parent, and an empty name resolves to the Desktop folder
                // itself.
                if (IsInsideFolder(strFolderPath, filePath))
                {
                    FileInfo fileInfo = new FileInfo(filePath);
                    if (fileInfo.Exists)
                    {
                        if (fileInfo.Length == size)
                        {
                            TimeSpan span = (fileInfo.LastWriteTimeUtc - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc));
                            if ((long)span.TotalMilliseconds == modifiedDate)
                                fullName = fileInfo.FullName;
                        }
                    }
                    else
                    {
                        DirectoryInfo dirInfo = new DirectoryInfo(filePath);
                        if (dirInfo.Exists)
                        {
                            TimeSpan span = (dirInfo.LastWriteTimeUtc - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc));
                            if ((long)span.TotalMilliseconds == modifiedDate)
                                fullName = dirInfo.FullName;
                        }
                    }
                }
            }
            return fullName;
        }

        /// <summary>
        /// Returns true only when filePath resolves to something strictly below folderPath,
        /// compared without regard to case.
        /// </summary>
        private static bool IsInsideFolder(string folderPath, string filePath)
        {
            // Forcing a trailing separator onto the base path makes "C:\D\" the prefix, so
            // "C:\D2\a.txt" fails the StartsWith test while "C:\D\a.txt" passes.
            string basePath = Path.GetFullPath(folderPath + @"\");
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
                basePath += @"\";
            // Trailing backslashes are trimmed so that the folder itself ("C:\D\" becomes "C:\D")
            // is not longer than the base and so counts as outside.
            string fullPath = Path.GetFullPath(filePath).TrimEnd('\\');
            return fullPath.Length > basePath.Length && fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Shape of each entry in the JSON from WdkFileInfo.fileInfo(). GetUploadFilePath reads
        /// only path.
        /// </summary>
        public class fileInfo
        {
            public string name
            {
                get; set;
            }

            public string path
            {
                get; set;
            }
        }
        /// <summary>
        /// Returns the handle field of the JSON that WdkFileInfo.getTargetPath gives for the URL.
        /// The LaunchDownload case treats the value "NOTAVALIDWDKDROP" as a rejected drop target.
        /// </summary>
        public static String GetDownloadFolderPath(string url)
        {
            string downloadPath = "";

            string targetPath = WdkFileInfo.getTargetPath(url);
            getTargetPath deserializedTargetPath = JsonConvert.DeserializeObject<getTargetPath>(targetPath);

            downloadPath = deserializedTargetPath.handle;            
            return downloadPath;
        }
        public class getTargetPath
        {
            public string type
            {
                get; set;
            }

            public string handle
            {
                get; set;
            }

            public string path
            {
                get; set;
            }
        }

        /// <summary>
        /// Its body is empty, so every logging call in this class produces no output, and
        /// exceptions that are only logged are in effect discarded.
        /// </summary>
        public static void AppendLog(string logMessage)
        {
        }

        /// <summary>
        /// Reads exactly count bytes from standard input unless the stream ends first, then decodes
        /// only the bytes actually read. count is a byte length, so the returned string may hold
        /// fewer characters when the text has multi-byte UTF-8 sequences.
        /// </summary>
        public static string ReadInputBuffer(int count)
        {
            Stream inputstream = Console.OpenStandardInput();
            byte[] tempbuffer = new byte[count];
            int len = 0, read;
            while (len < count && (read = inputstream.Read(tempbuffer, len, count - len)) > 0)
                len += read;
            return UTF8Encoding.UTF8.GetString(tempbuffer, 0, len);
        }
        /// <summary>
        /// Builds {"rpc_name", "type", "value"}, where type is the success flag, and passes it on
        /// as text. SendMessage then embeds that text as a string, so the receiver must parse the
        /// JSON twice.
        /// </summary>
        public static void SendRpcResponse(string rpcName, bool success, string retVal, int tabId)
        {
            JObject jsonResponse = new JObject();

            jsonResponse.Add("rpc_name", rpcName);
            jsonResponse.Add("type", success);
            jsonResponse.Add("value", retVal);


            SendMessage(jsonResponse.ToString(), tabId);
        }
        /// <summary>
        /// Dispatches one request by name. Each known case catches its own exceptions and replies
        /// with success false and the exception message. A method returning int replies with that
        /// number as text, a void method replies "void", and an unknown name replies "Undefined".
        /// </summary>
        public static void HandleRequest(string rpcName, string rpcParams, int tabId)
        {
            // rpcParams must parse as a JSON object even for requests without parameters. This
            // parse is outside every case's try, so a failure here reaches the catch in Main and
            // no reply is sent.
            JObject jsonRpcArgs = JObject.Parse(rpcParams);
            switch (rpcName)
            {
                case "Initialize":
                    try
                    {
                        // The instance is set up again and preloaded before Initialize is called,
                        // so this request is the one that prepares the add-in for a page.
                        CreatePluginInstance();
                        eRoomAddin.Preload();
                        InitializeParams deserializedParams = JsonConvert.DeserializeObject<InitializeParams>(rpcParams);
                        int result = eRoomAddin.Initialize(deserializedParams.pageURL, deserializedParams.siteGUID, deserializedParams.facilityGUID, deserializedParams.eRoomGUID, deserializedParams.userID,
                            deserializedParams.userAgent, deserializedParams.serverURL, deserializedParams.bUnread, deserializedParams.fBrowserOffline, deserializedParams.cookies,
                            deserializedParams.authenticateUsingBrowser, deserializedParams.proxyCookie);
                        SendRpcResponse(rpcName, true, result.ToString(), tabId);
                    }
                    catch (Exception e)
                    {
                        SendRpcResponse(rpcName, false, e.Message, tabId);
                    }
                    break;
                case "ExecuteVerb":
                    try
                    {
                        ExecuteVerbParams deserializedParams = JsonConvert.DeserializeObject<ExecuteVerbParams>(rpcParams);
                        int result = eRoomAddin.ExecuteVerb(deserializedParams.bsVerb, deserializedParams.bsServerPath, deserializedParams.bsFacility, deserializedParams.bsMenuObjId,
                            deserializedParams.bsPath, deserializedParams.fBrowserOffline);
                        SendRpcResponse(rpcName, true, result.ToString(), tabId);
                    }
                    catch (Exception e)
                    {
                        SendRpcResponse(rpcName, false, e.Message, tabId);
                    }
                    break;
                case "BeginDrag":
                    try
                    {
                        BeginDragParams deserializedParams = JsonConvert.DeserializeObject<BeginDragParams>(rpcParams);
                        eRoomAddin.BeginDrag(deserializedParams.bsServerPath, deserializedParams.bsFacility, deserializedParams.bsPage, deserializedParams.bsMenuObjId);
                        SendRpcResponse(rpcName, true, "void", tabId);
                    }
                    catch (Exception e)
                    {
                        SendRpcResponse(rpcName, false, e.Message, tabId);
                    }
                    break;
                case "AuthCachePassword":
                    try
                    {
                        AuthCachePasswordParams deserializedParams = JsonConvert.DeserializeObject<AuthCachePasswordParams>(rpcParams);
                        eRoomAddin.AuthCachePassword(deserializedParams.siteGuid, deserializedParams.userID, deserializedParams.username, deserializedParams.password);
                        SendRpcResponse(rpcName, true, "void", tabId);
                    }
                    catch (Exception e)
                    {
                        SendRpcResponse(rpcName, false, e.Message, tabId);
                    }
                    break;
                case "AuthCachePasswordChange":
                    try
                    {
                        AuthCachePasswordChangeParams deserializedParams = JsonConvert.DeserializeObject<AuthCachePasswordChangeParams>(rpcParams);
                        eRoomAddin.AuthCachePasswordChange(deserializedParams.siteGuid, deserializedParams.userID, deserializedParams.password);
                        SendRpcResponse(rpcName, true, "void", tabId);
                    }
                    catch (Exception e)
                    {
                        SendRpcResponse(rpcName, false, e.Message, tabId);
                    }
                    break;
                case "GetVersion":
                    try
                    {
                        GetVersionParams deserializedParams = JsonConvert.DeserializeObject<GetVersionParams>(rpcParams);
                        int result = eRoomAddin.GetVersion(deserializedParams.bTestRTE);
                        SendRpcResponse(rpcName, true, result.ToString(), tabId);
                    }
                    catch (Exception e)
                    {
                        SendRpcResponse(rpcName, false, e.Message, tabId);
                    }
                    break;
                case "AuthCacheCrypt":
                    try
                    {
                        AuthCacheCryptParams deserializedParams = JsonConvert.DeserializeObject<AuthCacheCryptParams>(rpcParams);
                        eRoomAddin.AuthCacheCrypt(deserializedParams.siteGuid, deserializedParams.userID, deserializedParams.username, deserializedParams.password);
                        SendRpcResponse(rpcName, true, "void", tabId);
                    }
                    catch (Exception e)
                    {
                        SendRpcResponse(rpcName, false, e.Message, tabId);
                    }
                    break;
                case "Logout":
                    try
                    {
                        LogoutParams deserializedParams = JsonConvert.DeserializeObject<LogoutParams>(rpcParams);
                        int result = eRoomAddin.Logout(deserializedParams.context);
                        SendRpcResponse(rpcName, true, result.ToString(), tabId);
                    }
                    catch (Exception e)
                    {
                        SendRpcResponse(rpcName, false, e.Message, tabId);
                    }
                    break;
                case "SetCookieDomain":
                    try
                    {
                        SetCookieDomainParams deserializedParams = JsonConvert.DeserializeObject<SetCookieDomainParams>(rpcParams);
                        eRoomAddin.SetCookieDomain(deserializedParams.cookieDomain);
                        SendRpcResponse(rpcName, true, "void", tabId);
                    }
                    catch (Exception e)
                    {
                        SendRpcResponse(rpcName, false, e.Message, tabId);
                    }
                    break;
                case "LaunchUpload":
                    try
                    {
                        LaunchUploadParams deserializedParams = JsonConvert.DeserializeObject<LaunchUploadParams>(rpcParams);
                        // A missing or empty list makes the indexing below throw, and the catch
                        // turns that into an error reply.
                        UploadProps[] uploadPropsList = deserializedParams.uploadPropsList;

                        string bsFilenames = "";
                        string sDelimitter = ",";
                        string bsDest = uploadPropsList[0].dest;

                        // Resolved paths are joined with commas in request order. An entry that
                        // resolves to "" still takes its slot, so three files where only the
                        // middle one fails give "C:\a.txt,,C:\c.txt".
                        for (int j = 0; j < uploadPropsList.Length; j++)
                        {
                            if (j == 0)
                                bsFilenames = GetUploadFilePath(uploadPropsList[j].name, uploadPropsList[j].size, uploadPropsList[j].date);
                            else
                                bsFilenames = bsFilenames + sDelimitter + GetUploadFilePath(uploadPropsList[j].name, uploadPropsList[j].size, uploadPropsList[j].date);
                        }
                        
                        eRoomAddin.LaunchUpload(bsFilenames, bsDest);
                        SendRpcResponse(rpcName, true, "void", tabId);
                    }
                    catch (Exception e)
                    {
                        SendRpcResponse(rpcName, false, e.Message, tabId);
                    }
                    break;
                case "LaunchDownload":
                    try
                    {
                        LaunchDownloadParams deserializedParams = JsonConvert.DeserializeObject<LaunchDownloadParams>(rpcParams);
                        string bsServer = deserializedParams.server;
                        string bsFacility = deserializedParams.facility;
                        string bsPage = deserializedParams.page;
                        string bsObjId = deserializedParams.objId;
                        string bsFile = deserializedParams.fileUrl;
                        string bsFolderPath = GetDownloadFolderPath(bsFile);
                        // A rejected drop target is reported with success true and a message text,
                        // and the add-in is not called.
                        if (bsFolderPath == "NOTAVALIDWDKDROP")
                            SendRpcResponse(rpcName, true, "Invalid drop target", tabId);
                        else
                        {
                            eRoomAddin.LaunchDownload(bsServer, bsFacility, bsPage, bsObjId, bsFile, bsFolderPath);
                            SendRpcResponse(rpcName, true, "void", tabId);

                        }                     
                    }
                    catch (Exception e)
                    {
                        SendRpcResponse(rpcName, false, e.Message, tabId);
                    }
                    break;
                // Takes no parameters, but the parameter text still has to pass the parse above.
                case "NewFileTypesForClient":
                    try
                    {
                        string fileTypes = eRoomAddin.NewFileTypesForClient();
                        SendRpcResponse(rpcName, true, fileTypes, tabId);                        
                    }
                    catch (Exception e)
                    {
                        SendRpcResponse(rpcName, false, e.Message, tabId);
                    }
                    break;
                case "NewEncodedFileFromExt":
                    try
                    {
                        NewEncodedFileFromExtParams deserializedParams = JsonConvert.DeserializeObject<NewEncodedFileFromExtParams>(rpcParams);
                        string bsFileExt = deserializedParams.fileExt;
                        string bsEncFileName = eRoomAddin.NewEncodedFileFromExt(bsFileExt);
                        SendRpcResponse(rpcName, true, bsEncFileName, tabId);
                    }
                    catch (Exception e)
                    {
                        SendRpcResponse(rpcName, false, e.Message, tabId);
                    }
                    break;
                default:
                    SendRpcResponse(rpcName, false, "Undefined", tabId);
                    break;
            }
        }
            /// <summary>
            /// Encodes the length as 4 bytes, least significant first, which is the frame header
            /// format. For example, 300 becomes 0x2C, 0x01, 0x00, 0x00.
            /// </summary>
            static byte[] getBytes(int length)//sendinf message in bytes
            {
                byte[] bytes = new byte[4];
                bytes[0] = (byte)(length & 0xFF);
                bytes[1] = (byte)((length >> 8) & 0xFF);
                bytes[2] = (byte)((length >> 16) & 0xFF);
                bytes[3] = (byte)((length >> 24) & 0xFF);

                return bytes;
            }

            /// <summary>
            /// Writes one reply frame to standard output. isChrome is a local set to false, so the
            /// branch with the length header is the one that runs.
            /// </summary>
            public static void SendMessageToChrome(string message)
            {
                AppendLog("SendMessageToChrome");
                bool isChrome = false;
                if (isChrome)
                {
                    Console.Write(message);
                }
                else
                {
                    AppendLog("firefox false: " + message);
                    try
                    {
                        Stream stdout = Console.OpenStandardOutput();

                        // The header counts UTF-8 bytes, not characters, so a reply containing "é"
                        // is one byte longer than its string length.
                        byte[] payloadBytes = UTF8Encoding.UTF8.GetBytes(message);
                        byte[] messageBytes = getBytes(payloadBytes.Length);
                        // The 4-byte header has to go out before the payload because the receiving
                        // side reads the length first and then exactly that many bytes. Flush
                        // pushes both out at once.
                        stdout.Write(messageBytes, 0, 4);
                        stdout.Write(payloadBytes, 0, payloadBytes.Length);
                        stdout.Flush();
                    }
                    catch (Exception e)
                    {
                        AppendLog("Exception occurred while sending message: " + e.ToString());
                    }
                }
            }

            /// <summary>
            /// Wraps a reply in the envelope expected by the browser side: the tab id, action
            /// dispatchEvent, eventID messagefromnative, and the reply text under data.rpcResponse.
            /// Failures are only logged, so the caller gets no signal that a reply was lost.
            /// </summary>
            public static void SendMessage(string message, int tabId)
            {
                try
                {
                    JObject jsonMsg = new JObject();
                    jsonMsg.Add("rpcResponse", message);
                    jsonMsg.Add("targetelementname", "test");
                    JObject jsonWrapperMsg = new JObject();

                    jsonWrapperMsg.Add("tabId", tabId);
                    jsonWrapperMsg.Add("action", "dispatchEvent"); //important
                    jsonWrapperMsg.Add("eventID", "messagefromnative");
                    jsonWrapperMsg.Add("data", jsonMsg);

                    AppendLog("Sending freeze message to browser: " + jsonWrapperMsg);
                    SendMessageToChrome(jsonWrapperMsg.ToString());
                }
                catch (Exception ex)
                {
                    AppendLog("Exception occurred: " + ex.ToString());
                }
            }
            /// <summary>
            /// Creates the add-in once and then handles one request per frame until a zero length
            /// is read. Requests are processed one after another on this thread.
            /// </summary>
            static void Main(string[] args)
            {
                AppendLog("App started");
                CreatePluginInstance();
                while (true)
                {
                    Stream stdin = Console.OpenStandardInput();
                    byte[] lengthBytes = new byte[4];
                    // If the stream has ended, Read fills nothing, so the fresh array stays
                    // zeroed, the length is 0 and the loop exits. BitConverter uses the machine's
                    // byte order, which matches getBytes on a little-endian host.
                    stdin.Read(lengthBytes, 0, 4);
                    int length = BitConverter.ToInt32(lengthBytes, 0);
                    AppendLog("Obtained length from browser: " + length.ToString());
                    // Only lengths from 1 to 99999 lead to a read and dispatch. Zero ends the
                    // host, and any other value skips to the next header read.
                    if (length > 0 && length < 100000)
                    {
                        string message = ReadInputBuffer(length);
                        AppendLog("Final message length: " + message.Length.ToString());
                        AppendLog("Message: " + message);                       
                        JObject jsonMsg = JObject.Parse(message);

                        try
                        {
                            // GetValue returns null for a missing key, so a request lacking
                            // rpc_name, rpc_params or tabId throws at ToString and is only logged.
                            // rpc_params may be an object or a string, since either gives text
                            // that HandleRequest parses.
                            var rpcNameValue = jsonMsg.GetValue("rpc_name").ToString();
                            var rpcParams = jsonMsg.GetValue("rpc_params").ToString();

                            string tabIdStr = jsonMsg.GetValue("tabId").ToString();
                            // tabId must be integer text or an integer, because Int32.Parse throws
                            // on anything else. The value is echoed back so the reply reaches the
                            // right tab.
                            int tabId = Int32.Parse(tabIdStr);

                            // An empty rpc_name is logged and dropped without any reply.
                            if (rpcNameValue != "")
                            {
                                AppendLog("rpc_name is: " + rpcNameValue);
                                AppendLog("rpc_params are: " + rpcParams);
                                HandleRequest(rpcNameValue, rpcParams, tabId);

                            }
                            else
                            {
                                AppendLog("rpcname is null");
                            }
                        }
                        catch (Exception e)
                        {
                            AppendLog(e.ToString());
                        }
                    }
                    else if (length == 0)
                        break;
                }


            }
        }
    }
