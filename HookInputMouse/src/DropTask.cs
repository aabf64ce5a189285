/*
 * Waits for a drag from a browser window to end, then works out which Explorer folder or Desktop
 * folder received a file, and later delivers files into that folder. getTargetPath installs a
 * system-wide low-level mouse hook (MouseInput) and blocks in a WinForms message loop. The first
 * left-button release unhooks and calls GetHandle.TargetApp, which exits that loop. getTargetPath
 * then inspects the foreground window and deletes the file named after the URL's last segment
 * wherever it landed. It records the type, the target folder and a fresh hidden temp folder in the
 * static Variables and returns them as a JSON-like string. handleDrop takes those values back and
 * copies or moves the files from the temp folder into the target, while fileInfo reports the items
 * selected in open Explorer windows.
 */
using HookInput.Mouse;
using NLog;
using SHDocVw;
using Shell32;
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Text;
using System.Threading;
using System.Web;
using System.Windows.Forms;


namespace HookInput.Mouse
{
    /// <summary>
    /// Owns one low-level mouse hook whose only job is to notice the next left-button release and
    /// hand control to the GetHandle it was built with.
    /// </summary>
    public class MouseInput
    {

        // Windows API constants
        private const int WM_LBUTTONUP = 514;
        /// <summary>
        /// Low-level mouse hook id: the callback sees mouse input for the whole desktop, and is
        /// delivered through the message loop of the thread that installed it.
        /// </summary>
        private const int WH_MOUSE_LL = 14;
        /// <summary>
        /// True only while a hook handle is installed, so setHook(true) or setHook(false) repeated
        /// with the same value does nothing.
        /// </summary>
        private bool hooked = false;
        private API.WindowsHookAPI.HookDelegate mouseDelegate;
        /// <summary>
        /// Handle returned by SetWindowsHookEx; later passed to CallNextHookEx and
        /// UnhookWindowsHookEx.
        /// </summary>
        private IntPtr mouseHandle;
        // Data structures
        [StructLayout(LayoutKind.Sequential)]
        private struct POINT
        {
            public int x, y;
        }

        /// <summary>
        /// Field order and sizes must match the native low-level mouse structure, because lParam is
        /// read with Marshal.PtrToStructure.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct MSLLHOOKSTRUCT
        {
            public POINT pt;
            public uint mouseData;
            public uint flags;
            public uint time;
            public IntPtr dwExtraInfo;
        }

        /// <summary>
        /// Notified once when the release is seen; for getTargetPath this ends its message loop.
        /// </summary>
        readonly GetHandle GetHandle;
        public MouseInput(GetHandle getHandle)
        {
            this.GetHandle = getHandle;
        }

        /// <summary>
        /// When turning on, a zero handle from SetWindowsHookEx leaves hooked false, so a later
        /// setHook(true) tries again. Turning off clears the flag whatever UnhookWindowsHookEx
        /// returns.
        /// </summary>
        public void setHook(bool on)
        {
            if (hooked == on)
                return;

            if (on)
            {
                // Store a reference to the delegate to prevent garbage collection
                mouseDelegate = MouseHookDelegate;
                mouseHandle = API.WindowsHookAPI.SetWindowsHookEx(WH_MOUSE_LL, mouseDelegate, IntPtr.Zero, 0);
                if (mouseHandle != IntPtr.Zero)
                    hooked = true;
            }
            else
            {
                API.WindowsHookAPI.UnhookWindowsHookEx(mouseHandle);
                hooked = false;
            }
        }
        /// <summary>
        /// Runs on the installing thread's message loop for every mouse event, not only clicks.
        /// Moves, presses and other buttons are just forwarded.
        /// </summary>
        private IntPtr MouseHookDelegate(int Code, IntPtr wParam, IntPtr lParam)
        {
            MSLLHOOKSTRUCT mouseInfo;
            mouseInfo = (MSLLHOOKSTRUCT)Marshal.PtrToStructure(
                           lParam, typeof(MSLLHOOKSTRUCT));

            int intMsgType = (int)wParam;
            if (intMsgType == WM_LBUTTONUP)
            {
                // The hook is removed before the loop is ended, so no further events arrive.
                // Because hooked becomes false, setHook(true) can install a fresh hook for the
                // next drag.
                this.setHook(false);
                this.GetHandle.TargetApp();
            }
            // The event is still passed on, so other hooks and the window under the cursor receive
            // the release.
            return API.WindowsHookAPI.CallNextHookEx(mouseHandle, Code, wParam, lParam);
        }
        ~MouseInput()
        {
        }
    }

}
namespace RENRILIO.Webtop
{
    /// <summary>
    /// Lazily created single instance: the first getLogger call builds it, and later calls return
    /// the same object.
    /// </summary>
    class DnDLogger
    {
        private static DnDLogger _instance = null;
        private NLog.Logger _logger;
        public static DnDLogger getLogger()
        {
            if (_instance == null)
            {
                _instance = new DnDLogger();
            }
            return _instance;
        }

        /// <summary>
        /// Assigning NLog.LogManager.Configuration replaces the process-wide NLog configuration, so
        /// every NLog logger in the process writes only to this file afterwards.
        /// </summary>
        private DnDLogger()
        {
            var config = new NLog.Config.LoggingConfiguration();
            var logfile = new NLog.Targets.FileTarget();
            // When the log passes about 1,000,000 bytes it is archived, and at most 5 archived
            // files are kept.
            logfile.ArchiveAboveSize = 1000000; // about 1MB
            logfile.MaxArchiveFiles = 5; // 5 files max
            logfile.AutoFlush = true;  // auto flush
            logfile.FileName = System.IO.Path.GetTempPath() + "\\" + "WebtopChromeDnd.log";
            logfile.Layout = "${date:format=yyyy-MM-dd HH\\:mm\\:ss.fff} ${logger} ${message} ${exception:format=tostring}";
            config.AddTarget("file", logfile);
            // The "*" rule at Debug level means that debug, info and error calls from every logger
            // name all reach the file.
            var rule = new NLog.Config.LoggingRule("*", NLog.LogLevel.Debug, logfile);
            config.LoggingRules.Add(rule);

            NLog.LogManager.Configuration = config;
            // The name given here is what ${logger} prints in each line of the layout.
            _logger = NLog.LogManager.GetLogger("WdkFileInfo");
        }

        /// <summary>
        /// The exception goes to NLog separately, so the layout's ${exception:format=tostring} part
        /// renders its full text.
        /// </summary>
        public void error(string msg, Exception e)
        {
            _logger.Error(msg, e);
        }

        public void info(string msg)
        {
            _logger.Info(msg);
        }

        public void debug(string msg)
        {
            _logger.Debug(msg);
        }
    }
}
/// <summary>
/// Process-wide state shared by getTargetPath and its response. All three values start empty. On
/// success, WindowHandle holds the target folder path rather than a window handle, and
/// DropTargetPath holds the temp folder made by createTempDropDir. On failure all three hold
/// "NOTAVALIDWDKDROP".
/// </summary>
public class Variables
{
    private static string _DropTargetPath = "";
    public static string DropTargetPath
    {
        get { return _DropTargetPath; }
        set { _DropTargetPath = value; }
    }

    private static string _WindowHandle = "";
    public static string WindowHandle
    {
        get { return _WindowHandle; }
        set { _WindowHandle = value; }
    }
    private static string _ProcessType = "";
    public static string ProcessType
    {
        get { return _ProcessType; }
        set { _ProcessType = value; }
    }
}
public class WdkFileInfo
{

    /// <summary>
    /// Held statically so the MouseInput, and with it the hook delegate, stays reachable while
    /// Application.Run blocks.
    /// </summary>
    private static MouseInput mouseInputHook;

    [DllImport("user32.dll")]
    static extern IntPtr GetForegroundWindow();

    [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
    static extern int GetWindowThreadProcessId(IntPtr handle, out uint processId);


    [DllImport("user32.dll")]
    static extern bool SetCursorPos(int x, int y);

    /// <summary>
    /// System.Drawing.Point is two ints, the same layout as the native POINT, so it can be passed
    /// by value.
    /// </summary>
    [DllImport("user32.dll")]
    public static extern IntPtr WindowFromPoint(Point pt);

    [DllImport("Shell32.dll")]
    private static extern int SHChangeNotify(int eventId, int flags, IntPtr item1, IntPtr item2);

    [DllImport("user32.dll")]
    static extern bool SetForegroundWindow(IntPtr hWnd);

    /// <summary>
    /// Walks every shell window and keeps only those whose host executable is explorer. Their
    /// selected items are gathered into one JSON array. The counter i is shared across windows, so
    /// a comma goes before every item except the first overall. With nothing selected the result is
    /// "[", a newline, another newline and "]".
    /// </summary>
    public static string fileInfo()
    {
        SHDocVw.ShellWindows windows = new SHDocVw.ShellWindows();
        String fileName = "";
        Shell32.FolderItems selectedFileItems;
        int i = 0;
        System.Text.StringBuilder sbf = new System.Text.StringBuilder();
        sbf.Append("[");
        sbf.Append(Environment.NewLine);
        foreach (IWebBrowser2 window in windows)
        {
            //process url
            String sFile = System.IO.Path.GetFileNameWithoutExtension(window.FullName).ToLower();

            //if explorer
            if (sFile.ToLowerInvariant() == "explorer")
            {
                // Reads the current selection from the window's folder view.
                selectedFileItems = ((Shell32.IShellFolderViewDual2)window.Document).SelectedItems();

                //get the details of every selected file
                foreach (FolderItem selectedItem in selectedFileItems)
                {
                    if (i > 0)
                    {
                        sbf.Append(",");
                        sbf.Append(Environment.NewLine);
                    }
                    fileName = System.IO.Path.GetFileName(selectedItem.Path);
                    DateTime modificationDate = System.IO.File.GetLastWriteTimeUtc(selectedItem.Path);
                    sbf.Append("{");
                    sbf.Append(Environment.NewLine);
                    // Both values are URL-encoded, so quotes and backslashes cannot break the
                    // JSON. The path's backslashes are first turned into slashes, which encoding
                    // then escapes. For example, C:\a b\x.txt becomes C:/a b/x.txt and then
                    // C%3a%2fa+b%2fx.txt.
                    sbf.Append("\"name\" : \"" + HttpUtility.UrlEncode(fileName) + "\",");
                    sbf.Append(Environment.NewLine);
                    sbf.Append("\"path\" : \"" + HttpUtility.UrlEncode(selectedItem.Path.Replace('\\', '/')) + "\"");
                    sbf.Append(Environment.NewLine);
                    sbf.Append("}");
                    i++;
                }
            }
        }
        sbf.Append(Environment.NewLine);
        sbf.Append("]");
        RENRILIO.Webtop.DnDLogger.getLogger().info("fileInfo() : Returning the details to Native" + sbf.ToString());
        return sbf.ToString();
    }
    /// <summary>
    /// Blocks the calling thread until the next left-button release anywhere, then resolves the
    /// drop target. The result is written to Variables and returned as a JSON-like object with
    /// type, handle and path. The URL is used only for its last segment.
    /// </summary>
    public static string getTargetPath(string URL)
    {
        //------------ SETTING HOOK-------------------
        GetHandle AppInput = new GetHandle();
        mouseInputHook = new MouseInput(AppInput);
        mouseInputHook.setHook(true);
        // The hook callback runs inside this loop. Run returns only after GetHandle.TargetApp
        // calls Application.Exit.
        Application.Run(new ApplicationContext());
        //------------SETTING HOOK END----------------

        RENRILIO.Webtop.DnDLogger.getLogger().info("getTargetPath() :" + URL);
        // The text after the last '/', e.g. "a/b/report.pdf" gives "report.pdf". With no '/' in
        // it, LastIndexOf gives -1, so the whole URL is used.
        string tempFile = URL.Substring(URL.LastIndexOf("/") + 1);
        RENRILIO.Webtop.DnDLogger.getLogger().info("TempFile name :" + tempFile);
        RENRILIO.Webtop.DnDLogger.getLogger().info("URL :" + URL);
        RENRILIO.Webtop.DnDLogger.getLogger().info("Drop action identified.Hook de-activated");
        string desktopPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
        int i = 0;
        IntPtr handle = IntPtr.Zero;
        IntPtr temphandle;
        temphandle = IntPtr.Zero;
        uint procId = 0;
        System.Diagnostics.Process procObj = new System.Diagnostics.Process();
        System.Windows.Forms.Cursor cursor = new Cursor(Cursor.Current.Handle);

        Point oldpos = Cursor.Position;

        // Sets the cursor to the position it already has, so the point examined is where the
        // cursor sits once the loop has ended.
        SetCursorPos(oldpos.X, Cursor.Position.Y);
        Point pos = Cursor.Position;
        // The window under the cursor is looked up only to read its owning process, which seeds
        // ProcessType before the foreground check.
        temphandle = WindowFromPoint(new Point(pos.X, Cursor.Position.Y));

        procId = 0;
        GetWindowThreadProcessId(temphandle, out procId);
        procObj = System.Diagnostics.Process.GetProcessById((int)procId);

        if (procObj != null)
        {
            Variables.ProcessType = procObj.ProcessName;
            RENRILIO.Webtop.DnDLogger.getLogger().info("Process is not null :" + procObj.ProcessName);
            RENRILIO.Webtop.DnDLogger.getLogger().info("Drop target is Not Outlook");
            // Samples the foreground window up to 5 times, 100 ms apart. It stops as soon as the
            // foreground process has neither of the two browser names checked. If the browser
            // stays in front for all 5 samples, handle and procObj keep the last sample and the
            // drop is judged invalid below.
            do
            {
                i = i + 1;
                handle = GetForegroundWindow();
                procId = 0;
                GetWindowThreadProcessId(handle, out procId);
                procObj = System.Diagnostics.Process.GetProcessById((int)procId);
                Thread.Sleep(100);
                if (procObj.ProcessName != "chrome" && procObj.ProcessName != "firefox")
                    break;   
            } while (i < 5);

            RENRILIO.Webtop.DnDLogger.getLogger().info("foreground handle ID : " + handle);
            RENRILIO.Webtop.DnDLogger.getLogger().info("proc name :" + procObj.ProcessName);
            // Only a foreground process named explorer (any case) is handled. That covers both
            // folder windows and the desktop, which explorer also owns. Anything else is reported
            // as invalid.
            if (procObj.ProcessName.ToUpper().Equals("EXPLORER"))
            {
                RENRILIO.Webtop.DnDLogger.getLogger().info("Drop target is an Explorer");
                try
                {
                    string proposedPath = null;
                    ShellWindows openedWindows = new ShellWindows();
                    Boolean isExist = false;
                    foreach (InternetExplorer window in openedWindows)
                    {
                        if (window.HWND == (long)handle)
                        {
                            proposedPath = new Uri(window.LocationURL).LocalPath;
                        }
                    }
                    // The file is looked for directly in that folder, then one level down in its
                    // immediate subfolders. The first hit is deleted, and its folder becomes
                    // proposedPath.
                    if (proposedPath != null && proposedPath != "")
                    {

                        if (File.Exists(proposedPath + "\\" + tempFile))
                        {
                            File.Delete(proposedPath + "\\" + tempFile);
                            RENRILIO.Webtop.DnDLogger.getLogger().info("File Exists in Explorer : (break) " + proposedPath + "\\" + tempFile);
                            isExist = true;
                        }
                        else
                        {
                            foreach (var dir in Directory.GetDirectories(proposedPath))
                            {
                                if (File.Exists(dir + "\\" + tempFile))
                                {
                                    File.Delete(dir + "\\" + tempFile);
                                    proposedPath = dir;
                                    isExist = true;
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        // The foreground window matched no shell window, so every open explorer
                        // window's folder is searched in turn, using the same
                        // direct-then-subfolder check.
                        RENRILIO.Webtop.DnDLogger.getLogger().info("Finding Drop location");
                        foreach (InternetExplorer window in openedWindows)
                        {
                            String sFile = System.IO.Path.GetFileNameWithoutExtension(window.FullName).ToLower();

                            RENRILIO.Webtop.DnDLogger.getLogger().info("Window name : " + sFile);
                            if (sFile.ToLowerInvariant() == "explorer")
                            {

                                if (window.LocationURL != null && window.LocationURL != "")
                                {
                                    proposedPath = new Uri(window.LocationURL).LocalPath;
                                    RENRILIO.Webtop.DnDLogger.getLogger().info("LocationURL not null" + proposedPath);
                                    if (File.Exists(proposedPath + "\\" + tempFile))
                                    {
                                        File.Delete(proposedPath + "\\" + tempFile);
                                        RENRILIO.Webtop.DnDLogger.getLogger().info("File Exists in path : (break) " + proposedPath + "\\" + tempFile);
                                        isExist = true;
                                        break;
                                    }
                                    else
                                    {
                                        foreach (var dir in Directory.GetDirectories(proposedPath))
                                        {
                                            if (File.Exists(dir + "\\" + tempFile))
                                            {
                                                File.Delete(dir + "\\" + tempFile);
                                                proposedPath = dir;
                                                isExist = true;
                                                break;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    RENRILIO.Webtop.DnDLogger.getLogger().info("window.LocationURL is null");
                                }
                            }
                            // Stops at the first window whose folder held the file, so later
                            // windows are not searched.
                            if (isExist)
                                break;
                        }
                    }
                    // ProcessType keeps the process name as reported, e.g. "explorer", which
                    // handleDrop upper-cases to choose its Explorer branch.
                    if (isExist)
                    {
                        RENRILIO.Webtop.DnDLogger.getLogger().info("Drop target path :" + proposedPath);
                        Variables.ProcessType = procObj.ProcessName;
                        Variables.DropTargetPath = createTempDropDir(Variables.ProcessType, handle);
                        Variables.WindowHandle = proposedPath;
                    }
                    else
                    {
                        // No folder window held the file, so the user's Desktop folder and its
                        // immediate subfolders are checked next.
                        RENRILIO.Webtop.DnDLogger.getLogger().info("Drop target path is Desktop");
                        if (File.Exists(desktopPath + "\\" + tempFile))
                        {
                            File.Delete(desktopPath + "\\" + tempFile);
                            // Sends SHCNE_ASSOCCHANGED with SHCNF_FLUSH, making the shell refresh
                            // its views after the file was deleted from the Desktop.
                            SHChangeNotify(0x08000000, 0x1000, IntPtr.Zero, IntPtr.Zero);
                            Variables.ProcessType = "DESKTOP";
                            Variables.DropTargetPath = createTempDropDir(Variables.ProcessType, handle);
                            // WindowHandle gets the Desktop folder itself, which handleDrop later
                            // uses as the copy destination.
                            Variables.WindowHandle = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                        }
                        else
                        {
                            isExist = false;
                            foreach (var dir in Directory.GetDirectories(desktopPath))
                            {
                                if (File.Exists(dir + "\\" + tempFile))
                                {
                                    File.Delete(dir + "\\" + tempFile);
                                    isExist = true;
                                    SHChangeNotify(0x08000000, 0x1000, IntPtr.Zero, IntPtr.Zero);
                                    Variables.ProcessType = "DESKTOP";
                                    Variables.DropTargetPath = createTempDropDir(Variables.ProcessType, handle);
                                    Variables.WindowHandle = dir;
                                    break;
                                }
                            }
                            // No match found
                            if (!isExist)
                            {
                                RENRILIO.Webtop.DnDLogger.getLogger().info("NOT A VALID WDK DROP, clearing the temp directory");
                                //Clearing up to avoid other drop into the temp drop dir
                                ClearTempDir();
                                Variables.DropTargetPath = "NOTAVALIDWDKDROP";
                                Variables.WindowHandle = "NOTAVALIDWDKDROP";
                                Variables.ProcessType = "NOTAVALIDWDKDROP";
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    RENRILIO.Webtop.DnDLogger.getLogger().error("Exception dropping to Explorer " + ex, ex);
                    Variables.DropTargetPath = "NOTAVALIDWDKDROP";
                    Variables.WindowHandle = "NOTAVALIDWDKDROP";
                    Variables.ProcessType = "NOTAVALIDWDKDROP";
                }
            }
            else
            {
                RENRILIO.Webtop.DnDLogger.getLogger().info("NOT A VALID WDK DROP");
                Variables.DropTargetPath = "NOTAVALIDWDKDROP";
                Variables.WindowHandle = "NOTAVALIDWDKDROP";
                Variables.ProcessType = "NOTAVALIDWDKDROP";
            }
        }
        else
        {
            RENRILIO.Webtop.DnDLogger.getLogger().info("Process is NUll");
            Variables.DropTargetPath = "NOTAVALIDWDKDROP";
            Variables.WindowHandle = "NOTAVALIDWDKDROP";
            Variables.ProcessType = "NOTAVALIDWDKDROP";
        }
        //Making response
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        sb.Append("{");
        sb.Append(Environment.NewLine);
        sb.Append("\"type\" : \"" + Variables.ProcessType + "\",");
        sb.Append(Environment.NewLine);
        sb.Append("\"handle\" : \"" + Variables.WindowHandle.Replace('\\', '/') + "\",");
        sb.Append(Environment.NewLine);
        sb.Append("\"path\" : \"" + Variables.DropTargetPath.Replace('\\', '/') + "\"");
        sb.Append(Environment.NewLine);
        sb.Append("}");
        RENRILIO.Webtop.DnDLogger.getLogger().info("Returning the details to Native" + sb.ToString());
        return sb.ToString();
    }

    /// <summary>
    /// Recursively deletes every directory directly under %TEMP% whose name starts with
    /// "chrome_drag". If TEMP is unset or missing, Directory.Exists is false and nothing happens.
    /// </summary>
    private static void ClearTempDir()
    {
        string tempPath = Environment.GetEnvironmentVariable("TEMP");
        if (Directory.Exists(tempPath))
        {
            DirectoryInfo directory = new DirectoryInfo(tempPath);
            foreach (var dir in directory.GetDirectories())
            {
                if (dir.Name.StartsWith("chrome_drag"))
                {
                    dir.Delete(true);
                }
            }
        }
    }

    /// <summary>
    /// Keeps a single hidden staging folder, %TEMP%\.wdkDropTemp, and empties it on each call, so
    /// only the latest drop's subfolder survives. The subfolder name is Type, '_' and the handle in
    /// decimal, e.g. "DESKTOP_6699". Its full path is returned.
    /// </summary>
    public static string createTempDropDir(string Type, IntPtr HandleID)
    {
        RENRILIO.Webtop.DnDLogger.getLogger().info("createTempDropDir()");
        string folderName = Environment.GetEnvironmentVariable("TEMP") + "\\" + ".wdkDropTemp";
        if (Directory.Exists(folderName))
        {
            RENRILIO.Webtop.DnDLogger.getLogger().info("TempDropDir Exist, clearing the files and Sub Folders");
            DirectoryInfo directory = new DirectoryInfo(folderName);
            foreach (FileInfo file in directory.GetFiles())
            {
                file.Delete();
            }
            foreach (DirectoryInfo subDirectory in directory.GetDirectories())
            {
                subDirectory.Delete(true);
            }
        }
        // After emptying, the folder still exists, so this runs only on first use. The Hidden
        // attribute is set only at creation.
        if (!Directory.Exists(folderName))
        {
            RENRILIO.Webtop.DnDLogger.getLogger().info("creating the temp Directory");
            DirectoryInfo directory = Directory.CreateDirectory(folderName);
            directory.Attributes = FileAttributes.Hidden | FileAttributes.Directory;
        }
        // CreateDirectory returns the existing folder if one of that name is already there.
        DirectoryInfo sub = Directory.CreateDirectory(folderName + "\\" + Type + "_" + HandleID);
        return sub.FullName;
    }
    /// <summary>
    /// Takes back the type and handle values from getTargetPath. handleId is a folder path, and
    /// sourcePath is the staging folder holding the files. Each file name loses everything up to
    /// and including its first '_'; a name with no '_' is kept whole. DESKTOP copies, EXPLORER
    /// moves, and any other type only empties sourcePath. Returns "DONE" when it finishes;
    /// exceptions propagate.
    /// </summary>
    public static string handleDrop(String processType, string handleId, String sourcePath)
    {
        RENRILIO.Webtop.DnDLogger.getLogger().info("handleDrop()");
        if (processType.ToUpper().Equals("DESKTOP"))
        {
            RENRILIO.Webtop.DnDLogger.getLogger().info("handleDrop()_Drop target is Desktop");
            string desktopPath = handleId;
            DirectoryInfo directory = new DirectoryInfo(sourcePath);
            foreach (FileInfo file in directory.GetFiles())
            {
                string fileName = file.Name;
                fileName = fileName.Substring(fileName.IndexOf('_') + 1);
                string[] filePaths = Directory.GetFiles(desktopPath);
                string extn = "";
                if(file.Extension != null && file.Extension != "")
                {
                    extn = file.Extension;
                }
                int i = 1;
                string filePath = desktopPath + "\\" + fileName;
                // Picks a free name by adding a counter. If report.pdf exists, it tries
                // report(1).pdf, then report(2).pdf, and so on.
                while (File.Exists(filePath))
                {
                    string correctedFileName = string.Format("{0}({1})", System.IO.Path.GetFileNameWithoutExtension(fileName), i++);
                    filePath = desktopPath + "\\" + correctedFileName + extn;
                }
                RENRILIO.Webtop.DnDLogger.getLogger().info("handleDrop()_Copying file " + fileName + " to Desktop");
                // Copies rather than moves; the staging copies are removed by the cleanup at the
                // end.
                File.Copy(sourcePath + "\\" + file.Name, filePath);
            }
            // Same shell refresh notification as in getTargetPath, so the new Desktop files show
            // up.
            SHChangeNotify(0x08000000, 0x1000, IntPtr.Zero, IntPtr.Zero);
        }
        else if (processType.ToUpper().Equals("EXPLORER"))
        {
            RENRILIO.Webtop.DnDLogger.getLogger().info("handleDrop()_Drop target is an Explorer");
            string droptargetpath = handleId;
            // An empty or null target folder moves nothing, but sourcePath is still emptied below.
            if (droptargetpath != null && droptargetpath != ""){
                RENRILIO.Webtop.DnDLogger.getLogger().info("handleDrop()_Drop target path" + droptargetpath);
                DirectoryInfo directory = new DirectoryInfo(sourcePath);
                foreach (FileInfo file in directory.GetFiles())
                {
                    string fileName = file.Name;
                    fileName = fileName.Substring(fileName.IndexOf('_') + 1);
                    string[] filePaths = Directory.GetFiles(droptargetpath);
                    string extn = "";
                    if (file.Extension != null && file.Extension != "")
                    {
                        extn = file.Extension;
                    }
                    int i = 1;
                    string filePath = droptargetpath + "\\" + fileName;
                    while (File.Exists(filePath))
                    {
                        string correctedFileName = string.Format("{0}({1})", System.IO.Path.GetFileNameWithoutExtension(fileName), i++);
                        filePath = droptargetpath + "\\" + correctedFileName + extn;
                    }
                    RENRILIO.Webtop.DnDLogger.getLogger().info("moving the file to " + filePath);
                    // Moving the file out of the staging folder leaves nothing there for the
                    // cleanup to delete.
                    file.MoveTo(filePath);
                }
            }
        }
        // Empties the staging folder but keeps the folder itself, removing subfolders recursively.
        if (Directory.Exists(sourcePath))
        {
            RENRILIO.Webtop.DnDLogger.getLogger().info("handleDrop()_Clearing the Source path");
            DirectoryInfo directory = new DirectoryInfo(sourcePath);
            foreach (FileInfo file in directory.GetFiles())
            {
                file.Delete();
            }
            foreach (DirectoryInfo subDirectory in directory.GetDirectories())
            {
                subDirectory.Delete(true);
            }
        }
        return "DONE";
    }
}
/// <summary>
/// Application.Exit tells every message loop in the process to end, which is what makes
/// getTargetPath's Application.Run return.
/// </summary>
public class GetHandle{
    public void TargetApp()
    {
        System.Windows.Forms.Application.Exit();
    }
}
namespace HookInput.API
{
    /// <summary>
    /// Native hook entry points used by MouseInput.
    /// </summary>
    public class WindowsHookAPI
    {
        [DllImport("User32.dll")]
        public static extern IntPtr CallNextHookEx(IntPtr hHook, int nCode, IntPtr wParam, IntPtr lParam);
        [DllImport("User32.dll")]
        public static extern IntPtr UnhookWindowsHookEx(IntPtr hHook);
        [DllImport("User32.dll")]
        public static extern IntPtr SetWindowsHookEx(int idHook, HookDelegate lpfn, IntPtr hmod, int dwThreadId);
        [DllImport("user32.dll")]
        public static extern IntPtr SendMessageW(IntPtr hWnd, int Msg, IntPtr wParam, IntPtr lParam);
        /// <summary>
        /// Must match the native hook procedure. For a low-level mouse hook, wParam carries the
        /// message id and lParam points to the MSLLHOOKSTRUCT.
        /// </summary>
        public delegate IntPtr HookDelegate(int Code, IntPtr wParam, IntPtr lParam);
    }
}
