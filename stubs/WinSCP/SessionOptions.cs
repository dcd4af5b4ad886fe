// Stand-in for the WinSCP .NET assembly (not served here): it hands transfers on to FluentFTP
// (FTP/FTPS) and SSH.NET (SFTP/SCP). Only the members that ZallaFen's WinSCPClient uses are here.
using System;

namespace WinSCP
{
    /// <summary>Numbering matches ZallaFen.FTP.ConnectionProtocol, which is cast straight to it.</summary>
    public enum Protocol
    {
        Sftp,
        Scp,
        Ftp,
        Webdav,
        S3
    }

    public enum FtpSecure
    {
        None,
        Explicit
    }

    public enum SshHostKeyPolicy
    {
        /// <summary>Needs a known host key fingerprint, which this stand-in cannot be given: Open refuses it.</summary>
        Check,
        /// <summary>Accepts a host's key the first time and insists on that key afterwards (for the life of the process).</summary>
        AcceptNew
    }

    public enum TransferMode
    {
        Binary
    }

    public enum OverwriteMode
    {
        Overwrite,
        /// <summary>A smaller existing target is continued, one of the same size is kept, a larger one is replaced.</summary>
        Resume
    }

    public sealed class SessionOptions
    {
        int _portNumber;

        public Protocol Protocol { get; set; }
        public string HostName { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public FtpSecure FtpSecure { get; set; }
        public SshHostKeyPolicy SshHostKeyPolicy { get; set; }
        /// <summary>SHA-256 or SHA-1 of the server certificate in hex (colons allowed); several may be separated by ';'.</summary>
        public string TlsHostCertificateFingerprint { get; set; }

        /// <summary>0 means the protocol's default port (FTP 21, SFTP/SCP 22).</summary>
        public int PortNumber
        {
            get { return _portNumber; }
            set
            {
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException(nameof(value), value, "Port number cannot be negative.");
                }
                _portNumber = value;
            }
        }
    }

    public sealed class TransferOptions
    {
        public TransferMode TransferMode { get; set; }
        public OverwriteMode OverwriteMode { get; set; }
    }

    public sealed class TransferOperationResult
    {
        internal TransferOperationResult(bool isSuccess)
        {
            IsSuccess = isSuccess;
        }

        /// <summary>False when any file failed or nothing matched the source path.</summary>
        public bool IsSuccess { get; private set; }
    }
}
