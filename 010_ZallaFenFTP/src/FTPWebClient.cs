using System;
using System.Collections.Generic;
using System.IO;
using System.Net;

namespace ZallaFen.FTP
{
    public class FTPWebClient
    {
        #region Prop 

        WebClient _WebClient;
        string _Username = "";
        string _Password = "";
        string _FtpPath = "";
        int _Port = -1;
        /// <summary>
        /// Prefix that DownloadFile puts before a bare remote file name and that
        /// CheckCorrectDirectory compares against; starts empty.
        /// </summary>
        string _currentDirectory = "";

        /// <summary>
        /// Most recent entry of the exception list, or null if nothing has failed yet; entries are
        /// only ever added, so an older error stays visible until a newer one is recorded.
        /// </summary>
        public Exception LastError => _lstExceptions.Count > 0 ? _lstExceptions[_lstExceptions.Count - 1] : null;

        List<Exception> _lstExceptions = new List<Exception>();

        #endregion

        #region Init

        /// <summary>
        /// connection FTP
        /// </summary>
        /// <param name="path">path without user and password</param>
        public FTPWebClient(string path, string user, string password)
        {
            // The path is used unchanged, so a port must already be part of it, as in "host:2121";
            // without one, the standard FTP port of an ftp URI applies.
            _Username = user;
            _Password = password;
            _FtpPath = path;
            InitWebClient();
        }

        public FTPWebClient(string path, int port, string user, string password)
        {
            _Username = user;
            _Password = password;
            _Port = port;
            // A port of 0 or less is left out: "host" with port 2121 gives "host:2121", and with
            // port 0 just "host".
            _FtpPath = path + (port > 0 ? ":" + port : "");
            InitWebClient();
        }

        public FTPWebClient(FtpConnectionParams ftpParams)
        {
            _Username = ftpParams.Username;
            _Password = ftpParams.Password;
            _Port = ftpParams.Port;
            _FtpPath = ftpParams.HostName + (ftpParams.Port > 0 ? ":" + ftpParams.Port : "");
            InitWebClient();
        }

        public FTPWebClient(string path)
        {
            // Username and password stay empty strings, so each request still carries a
            // NetworkCredential, only with empty values.
            _FtpPath = path;
            InitWebClient();
        }
        #endregion

        #region Misc

        bool InitWebClient()
        {
            bool bRet = false;

            try
            {
                _WebClient = new WebClient();
                _WebClient.Credentials = GetCredentials();
                bRet = true;
            }
            catch (Exception ex)
            {
                _lstExceptions.Add(ex);
                throw ex;
            }

            return bRet;
        }

        /// <summary>
        /// A new credential object from the stored fields, set on each request, since requests made
        /// by WebRequest.Create do not take credentials from the WebClient.
        /// </summary>
        NetworkCredential GetCredentials()
        {
            return new NetworkCredential(_Username, _Password);
        }

        /// <summary>
        /// After this, each command skips its request because the null check fails; a second call
        /// does nothing because the field is already null.
        /// </summary>
        public void Disconnect()
        {
            try
            {
                if (_WebClient != null)
                {
                    _WebClient.Dispose();
                    _WebClient = null;
                }
            }
            catch (Exception ex)
            {
                _lstExceptions.Add(ex);
                throw ex;
            }
        }

        #endregion

        #region CMDs

        public bool DeleteFile(string file)
        {
            bool bRet = false;

            try
            {
                if (_WebClient!=null)
                {
                    FtpWebRequest request = GetRequest("ftp://" + _FtpPath + "/" + CorrectServerPath(file));
                    request.Method = "DELE";
                    request.Credentials = GetCredentials();

                    using (FtpWebResponse response = (FtpWebResponse)request.GetResponse())
                    {
                        // 250 is the FTP reply for a completed file action.
                        bRet = DataHandler.CInt(response.StatusCode) == 250;
                    }
                }
                
                bRet = true;
            }
            catch (Exception ex)
            {
                _lstExceptions.Add(ex);
                throw ex;
            }
            return bRet;
        }

        public bool RenameFile(string oldPath, string newPath)
        {
            bool bRet = false;

            try
            {
                if (_WebClient != null)
                {
                    FtpWebRequest request = GetRequest("ftp://" + _FtpPath + "/" + CorrectServerPath(oldPath));
                    // RenameTo below is the new name's server path; the server reads it from the old file's folder.
                    request.Method = "RENAME";
                    request.Credentials = GetCredentials();
                    request.RenameTo = CorrectServerPath(newPath);

                    using (FtpWebResponse response = (FtpWebResponse)request.GetResponse())
                    {
                        bRet = DataHandler.CInt(response.StatusCode) == 250;
                    }
                }

                bRet = true;
            }
            catch (Exception ex)
            {
                _lstExceptions.Add(ex);
                throw ex;
            }
            return bRet;
        }

        /// <summary>
        /// The local path is resolved against the current working directory first; the upload is
        /// completed when the request stream is disposed at the end of the using block.
        /// </summary>
        public bool UploadFile(string localfilePath, string serverfilePath = "", bool overwrite = false)
        {
            bool bRet = false;

            try
            {
                string fileName = Path.GetFileName(serverfilePath);
                string tmpServerFileName = fileName + ".tmp";
                localfilePath = Path.GetFullPath(localfilePath);

                if (_WebClient != null)
                {
                    FtpWebRequest request = GetRequest("ftp://" + _FtpPath + "/" + CorrectServerPath(serverfilePath));
                    request.Method = "STOR";
                    request.Credentials = GetCredentials();

                    using (Stream fileStream = File.OpenRead(localfilePath))
                    using (Stream ftpStream = request.GetRequestStream())
                    {
                        byte[] buffer = new byte[10240];
                        int read;
                        // Read returns 0 at end of file; only the bytes actually read are written,
                        // so the last partial chunk is not padded.
                        while ((read = fileStream.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            ftpStream.Write(buffer, 0, read);
                        }
                    }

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

        /// <summary>
        /// Uses local path rules, so on Windows "/old/file" gives "\old" with a backslash rather
        /// than "/old".
        /// </summary>
        string GetDirectoryFromPath(string file)
        {
            //file "/old/file"
            return Path.GetDirectoryName(file);
        }

        /// <summary>
        /// Drops one leading slash because the URL already has "/" after the host: "/in/a.txt"
        /// becomes "in/a.txt", "//x" becomes "/x", and null or empty comes back unchanged.
        /// </summary>
        string CorrectServerPath(string serverPath)
        {
            string retVal = serverPath;
            if (!string.IsNullOrEmpty(retVal) && retVal.StartsWith("/"))
            {
                retVal = retVal.Substring(1);
            }
            return retVal;
        }

        /// <summary>
        /// True only on an exact match with the current directory minus its leading slash: current
        /// "/in" matches "in" but not "/in" or "in/"; null or empty input gives false.
        /// </summary>
        bool CheckCorrectDirectory(string filePath)
        {
            bool bRet = false;

            if (!string.IsNullOrEmpty(filePath))
            {
                string tmp = CorrectServerPath(_currentDirectory);
                if (tmp == filePath)
                {
                    bRet = true;
                }
            }

            return bRet;
        }

        /// <summary>
        /// Binary mode transfers bytes unchanged, passive mode (the default here) has the client
        /// open the data connection, and KeepAlive leaves the control connection open so later
        /// requests can reuse it.
        /// </summary>
        FtpWebRequest GetRequest(string fullPath, bool usePassive = true)
        {
            FtpWebRequest request = (FtpWebRequest)WebRequest.Create(fullPath);
            request.UseBinary = true;
            request.UsePassive = usePassive;
            request.KeepAlive = true;

            return request;
        }

        /// <summary>
        /// Downloads a remote file with RETR and writes it directly to the final local path; an
        /// existing local file is replaced only with overwrite, else the download throws.
        /// </summary>
        public bool DownloadFile(string pathRemoteFile, string pathLocalFile, bool overwrite = false)
        {
            bool bRet = false;

            try
            {
                string fileName = Path.GetFileName(pathRemoteFile);

                // A remote path ending in "/" has an empty file name and is rejected before any
                // connection is made.
                if (fileName == "")
                {
                    throw new System.ArgumentException("Index is out of range: ", fileName);
                }

                if (fileName == pathRemoteFile)
                {
                    // Joined without a separator, so _currentDirectory must end in "/" to form a
                    // valid path.
                    pathRemoteFile = _currentDirectory + fileName;
                }

                string fileNameLocal = Path.GetFileName(pathLocalFile);

                //local
                if (fileNameLocal=="")
                {
                    // Reached when the local path is empty or ends in a separator: the file goes
                    // into that folder if it exists, else onto the Desktop, under the remote name,
                    // so "C:\dl\" with "/in/a.txt" gives "C:\dl\a.txt"; "C:\dl" without the
                    // trailing separator is taken as a file name.
                    System.Environment.SpecialFolder tmp = System.Environment.SpecialFolder.Desktop;
                    string desktopPath = System.Environment.GetFolderPath(tmp);
                    if (System.IO.Directory.Exists(pathLocalFile))
                    {
                        desktopPath = pathLocalFile;
                    }

                    pathLocalFile = System.IO.Path.Combine(desktopPath, fileName);
                }
                string tmpLocalFileName = pathLocalFile + ".tmp";
                
                if (_WebClient != null)
                {
                    FtpWebRequest request = GetRequest("ftp://" + _FtpPath + "/" + CorrectServerPath(pathRemoteFile));
                    request.Method = "RETR";
                    request.Credentials = GetCredentials();

                    using (FtpWebResponse response = (FtpWebResponse)request.GetResponse())
                    {
                        Stream responseStream = response.GetResponseStream();

                        // The local file is opened only after the server has answered RETR, so an
                        // existing-file error comes after the transfer has started.
                        using (Stream fileStream = new FileStream(pathLocalFile, overwrite ? FileMode.Create : FileMode.CreateNew))
                        {
                            responseStream.CopyTo(fileStream);
                        }
                        responseStream.Close();
                    }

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


        /// <summary>
        /// Returns an empty list while disconnected and null on any error, which is recorded but
        /// not rethrown, so callers must check for null.
        /// </summary>
        public List<string> ListFiles(string remoteDirectory)
        {
            List<string> lstRet = new List<string>();

            try
            {
                if (_WebClient!=null)
                {
                    FtpWebRequest request = GetRequest("ftp://" + _FtpPath + "/" + CorrectServerPath(remoteDirectory));
                    request.Method = "NLST";
                    request.Credentials = GetCredentials();

                    using (FtpWebResponse response = (FtpWebResponse)request.GetResponse())
                    {
                        Stream responseStream = response.GetResponseStream();
                        StreamReader reader = new StreamReader(responseStream);
                        string list = reader.ReadToEnd();
                        responseStream.Close();
                        reader.Close();

                        // Splitting on CR and LF separately leaves an empty string for each CRLF
                        // pair, and those are dropped; names ending in "." are dropped too, which
                        // removes "." and ".." as well as any other name ending in a dot.
                        foreach (string aux in list.Split(new[] { '\r', '\n' }))
                        {
                            if (!aux.EndsWith(".") && !String.IsNullOrEmpty(aux))
                                lstRet.Add(aux);
                        }
                    }
                }
                return lstRet;
            }
            catch (Exception ex)
            {
                _lstExceptions.Add(ex);
                return null;
            }
        }

        #endregion
    }
}
