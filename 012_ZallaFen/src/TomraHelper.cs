using System;
using System.Collections.Generic;
using ZallaFen.FTP;
using System.Windows.Forms;

namespace ZallaFen
{
    /// <summary>
    /// Helper class to access Tomra FTP server and local files.
    /// </summary>
    public class TomraHelper
    {
        /// <summary>
        /// Both fields are set in the constructor; _client stays null only if constructing
        /// WinSCPClient threw, and the other members check for that.
        /// </summary>
        FtpConnectionParams _params;
        WinSCPClient _client;
        /// <summary>
        /// Errors are collected here instead of thrown; callers must check ErrorList or LastError
        /// after a false or empty result.
        /// </summary>
        List<Exception> lstErrors = new List<Exception>();

        /// <summary>
        /// Initializes a new Tomra helper
        /// </summary>
        /// <param name="conParams">Connection Params for FTP</param>
        public TomraHelper(FtpConnectionParams conParams)
        {
            // The connection is attempted right away, so a failed connection leaves no exception,
            // only an entry in ErrorList.
            _params = conParams;

            // init ftp client
            InitTomraFtp();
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
                    // Errors are appended in order, so the last element is the most recent one.
                    return lstErrors[lstErrors.Count - 1];
                }

                return null;
            }
        }

        /// <summary>
        /// Initializes the FTP client with the required parameters
        /// </summary>
        private void InitTomraFtp()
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
        /// Gets a tomra data file (*.ler) from the FTP into a local folder.
        /// </summary>
        /// <param name="sBarcode">Barcode</param>
        /// <param name="sLocalPath">Local full path</param>
        /// <param name="bDeleteRemoteFile">Whether remote file should be deleted from FTP</param>
        /// <returns>TRUE if the file was downloaded</returns>
        public bool GetReferenceFile(string sBarcode, string sLocalPath, bool bDeleteRemoteFile)
        {
            bool bRes = false;
            try
            {
                // With no client the method returns false and records no error.
                if (_client != null)
                {
                    string umbenannt = sBarcode;
                    // The check is case-sensitive, so "X.LER" still gets ".ler" appended and
                    // becomes "X.LER.ler".
                    if (!umbenannt.EndsWith(".ler"))
                    {
                        umbenannt += ".ler";
                    }

                    // A dropped connection is reopened once; if it stays down the method returns
                    // false without an error entry.
                    if (_client.IsConnected == false)
                    { _client.InitClient(); }

                    if (_client.IsConnected == true)
                    {
                        string sRemotePath = Routines.AddSlashToPath(_params.HostDefaultPath, false) + umbenannt;
                        if (_client.Session.FileExists(sRemotePath))
                        {
                            bRes = DownloadFile(sLocalPath, sRemotePath, bDeleteRemoteFile);

                            // Here the remote file is deleted only after a successful download,
                            // like the second branch below.
                            if (bRes && bDeleteRemoteFile)
                            {
                                _client.DeleteFile(sRemotePath);
                            }
                        }
                        // otherwise retry with the barcode as a number, without leading zeros
                        else
                        {
                            // Only the file-name part of the barcode, without extension, is
                            // converted to a number; for example "000123" becomes "123.ler".
                            umbenannt = DataHandler.CLong(Routines.FileName(sBarcode, false)).ToString() + ".ler";
                            sRemotePath = Routines.AddSlashToPath(_params.HostDefaultPath, false) + umbenannt;
                            if (_client.Session.FileExists(sRemotePath))
                            {
                                bRes = DownloadFile(sLocalPath, sRemotePath, bDeleteRemoteFile);

                                if (bRes)
                                {
                                    if (bDeleteRemoteFile)
                                    {
                                        _client.DeleteFile(sRemotePath);
                                    }
                                }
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
        /// Downloads a file from any FTP location to any local File.
        /// </summary>
        /// <param name="sLocalPath">Path of the File to save</param>
        /// <param name="sRemotePath">Path of the File to download</param>
        /// <param name="bDeleteRemote">Whether WinSCPClient deletes the remote file after the transfer</param>
        /// <returns>TRUE if successful, FALSE if failed</returns>
        private bool DownloadFile(string sLocalPath, string sRemotePath, bool bDeleteRemote)
        {
            bool bRes = false;
            try
            {
                if (_client != null)
                {
                    // GetReferenceFile may issue a delete of its own afterwards.
                    if (_client.DownloadFile(sRemotePath, sLocalPath, true, bDeleteRemote))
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


        #endregion
    }
}
