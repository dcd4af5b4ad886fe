using System;

namespace ZallaFen
{
    /// <summary>
    /// Reads Outlook items through Outlook Redemption (COM, ProgId Redemption.RDOSession). Where
    /// Redemption is not installed, as under Mono, every call throws and says so.
    /// </summary>
    public class RedemptionHelper : IDisposable
    {
        /// <summary>Outlook's default folders (olFolder…).</summary>
        public enum OlDefaultFolders
        {
        }

        private dynamic mSession;

        private dynamic Session
        {
            get
            {
                if (mSession == null)
                {
                    Type type = null;
                    try { type = Type.GetTypeFromProgID("Redemption.RDOSession"); }
                    catch (Exception) { }
                    if (type == null)
                        throw new InvalidOperationException("Outlook Redemption (Redemption.RDOSession) ist auf diesem Rechner nicht installiert.");
                    mSession = Activator.CreateInstance(type);
                }
                return mSession;
            }
        }

        /// <summary>The body of a .msg file.</summary>
        public string GetMessageBodyFromFile(string path)
        {
            dynamic mail = Session.GetMessageFromMsgFile(path, false);
            return (string)mail.Body;
        }

        public void Dispose()
        {
            if (mSession != null && System.Runtime.InteropServices.Marshal.IsComObject((object)mSession))
                System.Runtime.InteropServices.Marshal.ReleaseComObject((object)mSession);
            mSession = null;
        }
    }
}
