using Interop.ERAddinLib;

namespace ERPluginProxy
{
    partial class Program
    {
        /// <summary>
        /// Main and Initialize both call this; the lock keeps one instance.
        /// </summary>
        static void CreatePluginInstance()
        {
            lock (thisLock)
            {
                if (eRoomAddin == null)
                    eRoomAddin = new ERPageAddinClass();
            }
        }
    }
}
