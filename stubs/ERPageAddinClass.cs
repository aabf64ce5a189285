// Stand-in for the eRoom plug-in (ERPageAddinClass, the COM server that the eRoom client installs).
// Each call writes one line to standard error (standard output is the browser's channel):
// its name and its arguments.
using System;

namespace Interop.ERAddinLib
{
    public class ERPageAddinClass : ERPageAddin
    {
        private const int Version = 1;
        private static readonly string[] FileTypes = { ".txt", ".docx", ".xlsx", ".pptx" };

        private static void Called(string name, params object[] args)
        {
            Console.Error.WriteLine(name + "(" + string.Join(", ", args) + ")");
        }

        public void Preload()
        {
            Called("Preload");
        }

        public int Initialize(string pageURL, string siteGUID, string facilityGUID, string eRoomGUID, uint userID, string userAgent, string serverURL, bool bUnread, bool fBrowserOffline, string cookies, bool authenticateUsingBrowser, string proxyCookie)
        {
            Called("Initialize", pageURL, siteGUID, facilityGUID, eRoomGUID, userID, userAgent, serverURL, bUnread, fBrowserOffline, cookies, authenticateUsingBrowser, proxyCookie);
            return 0;
        }

        public int ExecuteVerb(string bsVerb, string bsServerPath, string bsFacility, string bsMenuObjId, string bsPath, bool fBrowserOffline)
        {
            Called("ExecuteVerb", bsVerb, bsServerPath, bsFacility, bsMenuObjId, bsPath, fBrowserOffline);
            return 0;
        }

        public void BeginDrag(string bsServerPath, string bsFacility, string bsPage, string bsMenuObjId)
        {
            Called("BeginDrag", bsServerPath, bsFacility, bsPage, bsMenuObjId);
        }

        public void AuthCachePassword(string siteGuid, uint userID, string username, string password)
        {
            Called("AuthCachePassword", siteGuid, userID, username, password);
        }

        public void AuthCachePasswordChange(string siteGuid, uint userID, string password)
        {
            Called("AuthCachePasswordChange", siteGuid, userID, password);
        }

        public int GetVersion(bool bTestRTE)
        {
            Called("GetVersion", bTestRTE);
            return Version;
        }

        public void AuthCacheCrypt(string siteGuid, uint userID, string username, string password)
        {
            Called("AuthCacheCrypt", siteGuid, userID, username, password);
        }

        public int Logout(uint context)
        {
            Called("Logout", context);
            return 0;
        }

        public void SetCookieDomain(string cookieDomain)
        {
            Called("SetCookieDomain", cookieDomain);
        }

        public void LaunchUpload(string bsFilenames, string bsDest)
        {
            Called("LaunchUpload", bsFilenames, bsDest);
        }

        public void LaunchDownload(string bsServer, string bsFacility, string bsPage, string bsObjId, string bsFile, string bsFolderPath)
        {
            Called("LaunchDownload", bsServer, bsFacility, bsPage, bsObjId, bsFile, bsFolderPath);
        }

        public string NewFileTypesForClient()
        {
            Called("NewFileTypesForClient");
            return string.Join(",", FileTypes);
        }

        public string NewEncodedFileFromExt(string bsFileExt)
        {
            Called("NewEncodedFileFromExt", bsFileExt);
            return Guid.NewGuid().ToString("N") + bsFileExt;
        }
    }
}
