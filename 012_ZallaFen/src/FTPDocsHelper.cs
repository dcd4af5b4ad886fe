using System;
using System.Collections.Generic;
using ZallaFen.FTP;
using ZallaFen;

namespace ZallaFen
{
    /// <summary>
    /// Helper class to access Ftp Docs server
    /// </summary>
    public class FTPDocsHelper
    {
        FtpConnectionParams _params;
        WinSCPClient _client;
        List<Exception> lstErrors = new List<Exception>();
        /// <summary>
        /// Used without a leading dot when naming the archived copy; the requested file name itself
        /// is not changed.
        /// </summary>
        string _fileExtension = "xml";

        /// <summary>
        /// Initializes a new helper for the FTP Docs server
        /// </summary>
        /// <param name="conParams">Connection Params for FTP</param>
        public FTPDocsHelper(FtpConnectionParams conParams)
        {
            _params = conParams;

            // init ftp client
            InitDocsFtp();
        }

        /// <summary>
        /// Gets or sets the file extension on the ftp docs server.
        /// </summary>
        public string FileExtension
        {
            get { return _fileExtension; }
            set { _fileExtension = value; }
        }

        /// <summary>
        /// Gets the FTP client
        /// </summary>
        public WinSCPClient FtpClient
        {
            get { return _client; }
        }

        /// <summary>
        /// Gets, whether client is connected
        /// </summary>
        public bool IsConnected
        {
            get
            {
                bool bRes = false;
                if (_client != null)
                {
                    bRes = _client.IsConnected;
                }

                return bRes;
            }
        }

        /// <summary>
        /// Gets a list with all errors 
        /// </summary>
        public List<Exception> ErrorList
        {
            get { return lstErrors; }
        }

        /// <summary>
        /// Gets the error which occured as the last one
        /// </summary>
        public Exception LastError
        {
            get
            {
                if (lstErrors.Count > 0)
                {
                    return lstErrors[lstErrors.Count - 1];
                }

                return null;
            }
        }

        /// <summary>
        /// Initializes the FTP client with the required parameters
        /// </summary>
        private void InitDocsFtp()
        {
            try
            {
                _client = new WinSCPClient(_params);
                _client.InitClient();
            }
            catch (Exception ex)
            {
                lstErrors.Add(ex);
            }
        }

        /// <summary>
        /// Disconnects any FTP connections
        /// </summary>
        public void Disconnect()
        {
            try
            {
                if (_client != null)
                {
                    _client.Disconnect();
                }

            }
            catch (Exception ex)
            {
                lstErrors.Add(ex);
            }
        }

        /// <summary>
        /// Get a file from the FTP path (specified in _params) to a local folder. The filename is the name added with time an the given file end (default is *.xml) in the ftp root folder.
        /// </summary>
        /// <param name="sFileName">Filename - without any paths</param>
        /// <param name="sLocalPath">Full local path of file even with filename and extension</param>
        /// <param name="bDeleteRemoteFile">Whether the remote file should be deleted</param>
        /// <param name="bMoveInSubfolder">Whether the file shall be moved to a subfolder before being downloaded</param>
        /// <returns>True if success</returns>
        public bool GetFile(string sFileName, string sLocalPath, bool bDeleteRemoteFile, bool bMoveInSubfolder)
        {
            bool bRes = false;
            try
            {
                if (_client != null)
                {
                    string renamed = sFileName;
                    if (_client.IsConnected == false)
                    { _client.InitClient(); }

                    if (_client.IsConnected == true)
                    {
                        string sRemotePath = Routines.AddSlashToPath(_params.HostDefaultPath, false) + renamed;
                        if (_client.Session.FileExists(sRemotePath))
                        {
                            // move it optioinally in a subfolder
                            string sMovedFileName = "";
                            if (bMoveInSubfolder)
                            {
                                // If the archive folder cannot be created, the file is downloaded
                                // from its original place without being moved.
                                if (GenerateSaveFolder())
                                {
                                    // save file
                                    sMovedFileName = Routines.AddSlashToPath(Routines.AddSlashToPath(_params.HostDefaultPath, false) + "save", false) + AddFileTime(sFileName);
                                    
                                    // rename file
                                    _client.RenameFile(sRemotePath, sMovedFileName);

                                    // use new path
                                    sRemotePath = sMovedFileName;
                                }
                            }

                            bRes = DownloadFile(sLocalPath, sRemotePath);

                            // The deletion runs only when the download succeeded.
                            if (bDeleteRemoteFile && bRes)
                            {
                                _client.DeleteFile(sRemotePath);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                lstErrors.Add(ex);
            }

            return bRes;
        }

        # region HELPERS

        /// <summary>
        /// Add a date time string to the file name, separated by a "_" before the file ending.
        /// </summary>
        /// <param name="sFileName">Filename</param>
        /// <returns>Filename with date time and file extension</returns>
        private string AddFileTime(string sFileName)
        {
           return AddFileTime(sFileName, _fileExtension);
        }

        /// <summary>
        /// Add a date time string to the file name, separated by a "_" before the file ending.
        /// </summary>
        /// <param name="sFileName">Filename</param>
        /// <param name="sFileExtension">File extensionn without leading '.'</param>
        /// <returns>Filename with date time and file extension</returns>
        static public string AddFileTime(string sFileName, string sFileExtension)
        {
            // Drops the original extension; FileExtension is appended in its place.
            string renamed = Routines.FileName(sFileName, false);
            DateTime now = DateTime.Now;
            // The timestamp has second resolution, so two renames of the same stem within one
            // second produce the same target name.
            renamed = renamed + "_" + now.Year.ToString() + now.Month.ToString("00") + now.Day.ToString("00") + "_" + now.Hour.ToString("00") + now.Minute.ToString("00") + now.Second.ToString("00");
            renamed = renamed + "." + sFileExtension;
            return renamed;
        }

        /// <summary>
        /// Downloads a file from any FTP location to any local File.
        /// </summary>
        /// <param name="sLocalPath">Path of the File to save</param>
        /// <param name="sRemotePath">Path of the File to download</param>
        /// <returns>TRUE if successful, FALSE if failed</returns>
        private bool DownloadFile(string sLocalPath, string sRemotePath, bool deleteRemote = false)
        {
            bool bRes = false;
            try
            {
                if (_client != null)
                {
                    if (_client.DownloadFile(sRemotePath, sLocalPath, true, deleteRemote))
                    {
                        bRes = true;
                    }
                }
            }
            catch (Exception ex)
            {
                lstErrors.Add(ex);
            }

            return bRes;
        }

        /// <summary>
        /// Generates the Save Folder
        /// </summary>
        /// <returns>TRUE if the folder exists or was created</returns>
        private bool GenerateSaveFolder()
        {
            bool bRes = false;
            try
            {
                if (_client != null)
                {
                    string sMovePath = Routines.AddSlashToPath(_params.HostDefaultPath, false) + "save";
                    // The presence check on the folder goes through the client's FileExists, while
                    // creation goes directly through Session.
                    if (!_client.FileExists(sMovePath))
                    {
                        _client.Session.CreateDirectory(sMovePath);
                    }

                    bRes = true;
                }
            }
            catch (Exception ex)
            {
                lstErrors.Add(ex);
            }

            return bRes;
        }

        /// <summary>
        /// Gets a list of all file names in the default path
        /// </summary>
        /// <returns>List of strings with all file names</returns>
        public List<string> AllFiles()
        {
            return AllFiles(_params.HostDefaultPath);
        }

        /// <summary>
        /// Gets a list of all file names in a specified path
        /// </summary>
        /// <param name="sRemotePath">Path to be checked</param>
        /// <returns>List of strings with all file names</returns>
        public List<string> AllFiles(string sRemotePath)
        {
            List<string> lstRes = new List<string>();
            try
            {
                if (_client != null)
                {
                    // Returns an empty list, not null, when the client is missing or listing
                    // throws.
                    lstRes = _client.ListFiles(sRemotePath);
                }
            }
            catch (Exception ex)
            {
                lstErrors.Add(ex);
            }

            return lstRes;
        }
        #endregion
    }
}
