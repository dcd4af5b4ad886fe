/*
 * Wraps a WinSCP Session for one server. The constructors only store host, port, credentials and
 * protocol, and nothing connects until InitClient opens a session with either caller-set Options
 * or defaults built from those fields. Changing Protocol or Options closes an open session and
 * reopens it with the new settings. The file commands run only while a session exists. They report
 * failure as false, or null for listings, instead of throwing, and record each exception for
 * LastError. Uploads and downloads first go to a ".tmp" name and are then moved to the final name.
 */
using System;
using System.Collections.Generic;
using WinSCP;
using System.IO;

namespace ZallaFen.FTP
{
    public class WinSCPClient
    {
        #region Prop and Init

        string _Username = "";
        string _Password = "";
        string _FtpPath = "";
        string _TLSFingerprint = "";
        /// <summary>
        /// 0 lets WinSCP use the protocol's default port when the default options are built.
        /// </summary>
        int _Port = 0;

        /// <summary>
        /// Stays FTP for the string-based constructors; only the parameter constructor and the
        /// Protocol setter change it.
        /// </summary>
        WinSCP.Protocol protocol = WinSCP.Protocol.Ftp;
        /// <summary>
        /// Null means InitClient builds defaults from the fields; once built or set, the object is
        /// reused until ResetOptions clears it.
        /// </summary>
        SessionOptions options;
        Session session;

        /// <summary>
        /// get or set a session protocol
        /// </summary>
        public ConnectionProtocol Protocol
        {
            get
            {
                // Converted by numeric value, relying on ConnectionProtocol listing its members in
                // the same order as WinSCP.Protocol.
                return (ConnectionProtocol)protocol;
            }
            set
            {
                protocol = (WinSCP.Protocol)value;

                // Custom options are dropped because they carry the old protocol; Reconnect then
                // rebuilds defaults with the new one, but only if a session was open.
                ResetOptions();
                Reconnect();
            }
        }

        /// <summary>
        /// get or set a custom sessionoptions
        /// </summary>
        public SessionOptions Options
        {
            get
            {
                return options;
            }
            set
            {
                options = value;
                // The new options take effect at once only when a session is open; otherwise they
                // wait for the next InitClient.
                Reconnect();
            }
        }

        /// <summary>
        /// Most recent recorded exception or null; because commands return false or null instead of
        /// throwing, this is where the cause of a failure is found.
        /// </summary>
        public Exception LastError => _lstExceptions.Count > 0 ? _lstExceptions[_lstExceptions.Count - 1] : null;

        List<Exception> _lstExceptions = new List<Exception>();

        public bool IsConnected
        {
            get
            {
                bool bRet = false;
                if (session!=null)
                {
                    bRet = session.Opened;
                }

                return bRet;
            }
        }

        /// <summary>
        /// get original WinSCPnet Session
        /// </summary>
        public Session Session
        {
            get
            {
                // Null before InitClient and after Disconnect.
                return session;
            }
        }

        /// <summary>
        /// construct default client
        /// </summary>
        public WinSCPClient(string path, string user, string password)
        {
            _Username = user;
            _Password = password;
            _FtpPath = path;
        }

        /// <summary>
        /// construct default client
        /// </summary>
        public WinSCPClient(string path, int port, string user, string password)
        {
            _Username = user;
            _Password = password;
            _Port = port;
            _FtpPath = path;
        }

        /// <summary>
        /// construct client with connection params
        /// </summary>
        public WinSCPClient(FtpConnectionParams ftpParams)
        {
            _Username = ftpParams.Username;
            _Password = ftpParams.Password;
            _Port = ftpParams.Port;
            _FtpPath = ftpParams.HostName;
            // The TLS fingerprint and protocol are set only here; the other constructors keep an
            // empty fingerprint and FTP.
            _TLSFingerprint = ftpParams.TLSCertificateFingerPrint;
            this.protocol = (WinSCP.Protocol)ftpParams.Protocol;
        }

        /// <summary>
        /// ini winscp client
        /// </summary>
        public bool InitClient()
        {
            bool bRet = false;

            try
            {
                // Each call creates a new Session; Session.Open throws on a connection or login
                // failure, which is recorded and rethrown, so a returned true means the session is
                // open.
                session = new Session();

                if (options == null)
                {
                    options = GetDefaultOptions();
                }

                session.Open(options);
                if (session.Opened)
                {
                    bRet = true;
                }
            }
            catch (Exception ex)
            {
                _lstExceptions.Add(ex);
                throw ex;
            }

            return bRet;
        }

        void Reconnect()
        {
            // Remembers whether a session was open, tears it down and reopens only in that case,
            // so a client that was never connected stays disconnected after a settings change.
            bool connectAfter = false;
            if (session != null)
            {
                connectAfter = session.Opened;
            }
            Disconnect();
            if (connectAfter)
            {
                InitClient();
            }
        }

        /// <summary>
        /// inner use
        /// </summary>
        SessionOptions GetDefaultOptions()
        {
            SessionOptions retVal = new SessionOptions
            {
                HostName = _FtpPath,
                PortNumber = _Port,
                UserName = _Username,
                Password = _Password
            };

            // A port of 0, as left by the constructors without a port, makes WinSCP use the
            // protocol's default port.
            retVal.Protocol = protocol;
            switch (retVal.Protocol)
            {
                case WinSCP.Protocol.Ftp:
                    // With a fingerprint, FTP uses explicit TLS and accepts only a server
                    // certificate matching it; without one the connection is plain FTP.
                    if (!string.IsNullOrEmpty(_TLSFingerprint))
                    {
                        retVal.FtpSecure = FtpSecure.Explicit;
                        retVal.TlsHostCertificateFingerprint = _TLSFingerprint;
                    }
                    
                    break;
                case WinSCP.Protocol.Sftp:
                case WinSCP.Protocol.Scp:
                    // No host key fingerprint is set, so the SSH protocols depend on AcceptNew,
                    // which accepts the key of a host not seen before.
                    retVal.SshHostKeyPolicy = SshHostKeyPolicy.AcceptNew;
                    break;
                // WebDAV and S3 use only host, port and credentials.
                case WinSCP.Protocol.Webdav:
                    break;
                case WinSCP.Protocol.S3:
                    break;
                default:
                    break;
            }


            return retVal;
        }

        /// <summary>
        /// clear custom session options
        /// </summary>
        public void ResetOptions()
        {
            // The next InitClient builds fresh defaults from the stored fields.
            options = null;
        }
        #endregion

        #region Misc

        /// <summary>
        /// Errors are recorded but not rethrown, unlike in InitClient, so Reconnect carries on to
        /// reopen.
        /// </summary>
        public void Disconnect()
        {
            try
            {
                if (session != null)
                {
                    if (session.Opened)
                    {
                        session.Close();
                    }

                    session.Dispose();
                    session = null;
                }
            }
            catch (Exception ex)
            {
                _lstExceptions.Add(ex);
            }
        }

        #endregion

        #region CMDs

        /// <summary>
        /// test file if exists
        /// </summary>
        public bool FileExists(string file)
        {
            // False covers both a missing file and a failure such as having no session or losing
            // the connection; LastError tells the failure case apart.
            bool bRet = false;

            try
            {
                if (session != null)
                {
                    if (session.FileExists(file))
                    {
                        bRet = true;
                    }
                }
            }
            catch (Exception ex)
            {
                _lstExceptions.Add(ex);
            }
            return bRet;
        }

        public bool DeleteFile(string file)
        {
            bool bRet = false;

            try
            {
                if (session!=null)
                {
                    // Checking first makes a missing file return false without an exception, at
                    // the cost of an extra round trip.
                    if (session.FileExists(file))
                    {
                        session.RemoveFile(file);
                        bRet = true;
                    }
                }
                
            }
            catch (Exception ex)
            {
                _lstExceptions.Add(ex);
            }
            return bRet;
        }

        public bool RenameFile(string oldPath, string newPath)
        {
            bool bRet = false;
            try
            {
                if (session != null)
                {
                    if (session.FileExists(oldPath))
                    {
                        session.MoveFile(oldPath, newPath);
                        bRet = true;
                    }
                }

            }
            catch (Exception ex)
            {
                _lstExceptions.Add(ex);
            }
            return bRet;
        }

        public bool UploadFile(string localfilePath, string serverfilePath, bool overwrite = false)
        {
            bool bRet = false;

            try
            {
                string fileName = Path.GetFileName(serverfilePath);
                // Keeps the remote directory part as given, so "/in/a.txt" gives "/in/a.txt.tmp"
                // and "a.txt" gives "a.txt.tmp".
                string path = serverfilePath.Substring(0, serverfilePath.LastIndexOf('/') + 1) + fileName + ".tmp";
                localfilePath = Path.GetFullPath(localfilePath);

                if (session != null)
                {

                    // The true argument deletes the local file after a successful upload; without
                    // overwrite, Resume mode continues an existing partial .tmp file instead of
                    // replacing it.
                    TransferOperationResult result = session.PutFiles(localfilePath, path, true, GetDefaultTransferOptions(overwrite));

                    // If PutFiles reports failure, nothing is moved and false is returned; if a
                    // move throws, the .tmp file stays on the server.
                    if (result.IsSuccess)
                    {
                        // An existing target is never replaced: the upload moves to the target
                        // name only when no file has that name, and otherwise to a new timestamped
                        // name beside it.
                        if (!session.FileExists(serverfilePath))
                        {
                            session.MoveFile(path, serverfilePath);
                        }else
                        {
                            // With local "C:\data\a.txt", server "/in/a.txt" and extension "txt",
                            // the stamp is "_YYYY_MM_DD_hhmmss_N.txt" with N from 1 to 99, and the
                            // result is "/in/a_YYYY_MM_DD_hhmmss_N.txt"; the base name comes from
                            // the local file, not from serverfilePath.
                            string fileExt = Routines.FileExtension(serverfilePath);
                            DateTime d = DateTime.Now;
                            Random rnd = new Random();

                            string timestamp = "_" + d.Year + "_" +
                                d.Month.ToString("00") + "_" + d.Day.ToString("00") +
                                "_" + d.Hour.ToString("00") + d.Minute.ToString("00") + d.Second.ToString("00") +
                                "_" + rnd.Next(1, 100) + "." + fileExt;

                            // Replace acts on every occurrence of "." plus the extension in the
                            // full local path; only the file-name part is kept on the next line.
                            string fileNewName = localfilePath.Replace("." + fileExt, timestamp);
                            fileNewName = serverfilePath.Substring(0, serverfilePath.LastIndexOf('/') + 1) + Path.GetFileName(fileNewName);
                            session.MoveFile(path, fileNewName);
                        }
                        
                        bRet = true;
                    }
                }
            }
            catch (Exception ex)
            {
                _lstExceptions.Add(ex);
            }

            return bRet;
        }

        /// <summary>
        /// Overwrite replaces an existing target, while Resume continues an existing target file;
        /// both transfer in binary so the bytes are not changed.
        /// </summary>
        TransferOptions GetDefaultTransferOptions(bool overwrite)
        {
            TransferOptions retVal = new TransferOptions
            {
                OverwriteMode = (overwrite == true ? OverwriteMode.Overwrite : OverwriteMode.Resume),
                TransferMode = TransferMode.Binary,
            };
            return retVal;
        }

        public bool DownloadFile(string pathRemoteFile, string pathLocalFile, bool overwrite = false, bool deleteRemote = true)
        {
            bool bRet = false;

            try
            {
                string fileName = Path.GetFileName(pathRemoteFile);

                if (fileName == "")
                {
                    throw new System.ArgumentException("Index is out of range: ", fileName);
                }

                string fileNameLocal = Path.GetFileName(pathLocalFile);

                // Same rule as the other client: an empty path, or one ending in a separator,
                // selects that folder if it exists, else the Desktop, and uses the remote file
                // name.
                if (fileNameLocal == "")
                {
                    Environment.SpecialFolder tmp = Environment.SpecialFolder.Desktop;
                    string desktopPath = Environment.GetFolderPath(tmp);
                    if (Directory.Exists(pathLocalFile))
                    {
                        desktopPath = pathLocalFile;
                    }
                    
                    pathLocalFile = Path.Combine(desktopPath, fileName);
                }

                string tmpLocalFileName = pathLocalFile + ".tmp";

                if (session != null)
                {
                    // deleteRemote defaults to true, so by default the remote file is deleted once
                    // the download succeeds; the data lands in "<local>.tmp" first.
                    TransferOperationResult result = session.GetFiles(pathRemoteFile, tmpLocalFileName, deleteRemote, GetDefaultTransferOptions(overwrite));

                    if (result.IsSuccess)
                    {
                        // Without overwrite, File.Move throws when the target exists: the
                        // exception is recorded, false is returned, and the data stays in the .tmp
                        // file, with the remote copy already removed if deleteRemote is set.
                        if (overwrite)
                        {
                            File.Delete(pathLocalFile);
                        }

                        File.Move(tmpLocalFileName, pathLocalFile);
                        bRet = true;
                    }
                }

            }
            catch (Exception ex)
            {
                _lstExceptions.Add(ex);
            }

            return bRet;
        }

        public List<string> ListFiles(string remoteDirectory)
        {
            List<string> lstRet = new List<string>();

            try
            {
                if (session != null)
                {
                    RemoteDirectoryInfo tmp = null;
                    // An empty argument lists the root.
                    if (string.IsNullOrEmpty(remoteDirectory))
                    {
                        tmp = session.ListDirectory("/");
                    }
                    else
                    {
                        tmp = session.ListDirectory(remoteDirectory);
                    }


                    foreach (RemoteFileInfo item in tmp.Files)
                    {
                        // Only non-directory entries are returned, as full remote paths, so the
                        // parent entry and subfolders are skipped.
                        if (!item.IsDirectory)
                        {
                            lstRet.Add(item.FullName);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _lstExceptions.Add(ex);
                return null;
            }

            return lstRet;
        }

        public List<ParamString> ListFilesDetails(string remoteDirectory, bool filesOnly = true)
        {
            List<ParamString> lstRet = new List<ParamString>();

            try
            {
                if (session != null)
                {
                    RemoteDirectoryInfo tmp = null;
                    if (string.IsNullOrEmpty(remoteDirectory))
                    {
                        tmp = session.ListDirectory("/");
                    }
                    else
                    {
                        tmp = session.ListDirectory(remoteDirectory);
                    }


                    foreach (RemoteFileInfo item in tmp.Files)
                    {
                        // Each entry gets the keys Path, Size, IsDirectory and IsFile; the two
                        // flags are stored as "True" or "False" text.
                        ParamString retVal = new ParamString("");

                        retVal.SetValue("Path", item.FullName);
                        retVal.SetValue("Size", item.Length);
                        retVal.SetValue("IsDirectory", item.IsDirectory.ToString());
                        retVal.SetValue("IsFile", (!item.IsDirectory).ToString());

                        // With filesOnly false, directories are included as well, among them the
                        // parent ".." entry that WinSCP reports.
                        if (filesOnly)
                        {
                            if (!item.IsDirectory)
                            {
                                lstRet.Add(retVal);
                            }
                        }
                        else
                        {
                            lstRet.Add(retVal);
                        }
                        
                    }
                }
            }
            catch (Exception ex)
            {
                _lstExceptions.Add(ex);
                return null;
            }

            return lstRet;
        }

        #endregion
    }
}
