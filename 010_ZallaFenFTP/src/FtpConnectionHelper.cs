/*
 * Defines the connection settings used by both clients and stores them as JSON through Json.NET,
 * so a settings file can be written once and loaded back later.
 */
using System;
using System.IO;
using Newtonsoft.Json;

namespace ZallaFen.FTP
{
    /// <summary>
    /// The clients cast these values to WinSCP.Protocol by number, so the order of the members
    /// decides which protocol each name selects.
    /// </summary>
    public enum ConnectionProtocol
    {
        Sftp,
        Scp,
        Ftp,
        Webdav,
        S3
    }

    public class FtpConnectionParams
    {
        public string HostName { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public int Port { get; set; }
        public string HostDefaultPath { get; set; }
        public string TLSCertificateFingerPrint { get; set; }
        public ConnectionProtocol Protocol { get; set; }

        public FtpConnectionParams()
        {

        }

    }

    public static class FtpConnectionHelper
    {
        /// <summary>
        /// Writes every public property, Password included, and replaces any existing file; errors
        /// are rethrown, so false is never returned.
        /// </summary>
        public static bool SaveToJson(string sFilePath, FtpConnectionParams clsX)
        {
            bool bRet = false;

            try
            {
                File.WriteAllText(sFilePath, JsonConvert.SerializeObject(clsX));
                bRet = true;
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return bRet;
        }

        /// <summary>
        /// Properties missing from the file keep their default values; IO and parse errors
        /// propagate to the caller.
        /// </summary>
        public static FtpConnectionParams LoadFromJson(string sFilePath)
        {
            FtpConnectionParams bRet = null;

            try
            {
                string sFileData = File.ReadAllText(sFilePath);

                bRet = JsonConvert.DeserializeObject<FtpConnectionParams>(sFileData);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return bRet;
            
        }
    }
}
