// Stand-in for the WinSCP .NET assembly (not served here): it hands transfers on to FluentFTP
// (FTP/FTPS) and SSH.NET (SFTP/SCP). This file holds the three protocol back ends behind Session.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;
using FluentFTP;
using Renci.SshNet;
using Renci.SshNet.Common;
using Renci.SshNet.Sftp;

namespace WinSCP
{
    interface IRemote : IDisposable
    {
        bool Exists(string path);
        bool IsDirectory(string path);
        List<RemoteFileInfo> List(string directory);
        void Upload(string localFile, string remoteFile, bool resume);
        void Download(string remoteFile, string localFile, bool resume);
        void Rename(string sourcePath, string targetPath);
        void Delete(string path);
        void CreateDirectory(string path);
    }

    sealed class FtpRemote : IRemote
    {
        readonly FtpClient _ftp;

        public FtpRemote(SessionOptions options)
        {
            _ftp = new FtpClient(options.HostName, options.UserName ?? "", options.Password ?? "",
                options.PortNumber == 0 ? 21 : options.PortNumber);
            _ftp.Config.UploadDataType = FtpDataType.Binary;
            _ftp.Config.DownloadDataType = FtpDataType.Binary;
            if (options.FtpSecure == FtpSecure.Explicit)
            {
                string fingerprints = options.TlsHostCertificateFingerprint;
                _ftp.Config.EncryptionMode = FtpEncryptionMode.Explicit;
                _ftp.ValidateCertificate += (client, e) => e.Accept = CertificateAccepted(e.Certificate, e.PolicyErrors, fingerprints);
            }
            try
            {
                _ftp.Connect();
            }
            catch
            {
                _ftp.Dispose();
                throw;
            }
        }

        /// <summary>With fingerprints given the certificate must match one of them; without, it must be valid.</summary>
        static bool CertificateAccepted(X509Certificate certificate, SslPolicyErrors errors, string fingerprints)
        {
            if (string.IsNullOrEmpty(fingerprints))
            {
                return errors == SslPolicyErrors.None;
            }
            byte[] raw = certificate.GetRawCertData();
            string sha256;
            string sha1;
            using (SHA256 hash = SHA256.Create())
            {
                sha256 = BitConverter.ToString(hash.ComputeHash(raw)).Replace("-", "");
            }
            using (SHA1 hash = SHA1.Create())
            {
                sha1 = BitConverter.ToString(hash.ComputeHash(raw)).Replace("-", "");
            }
            foreach (string fingerprint in fingerprints.Split(';'))
            {
                string hex = Regex.Replace(fingerprint, "[^0-9A-Fa-f]", "");
                if (hex.Equals(sha256, StringComparison.OrdinalIgnoreCase) || hex.Equals(sha1, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        public bool Exists(string path)
        {
            return _ftp.FileExists(path) || _ftp.DirectoryExists(path);
        }

        public bool IsDirectory(string path)
        {
            return _ftp.DirectoryExists(path);
        }

        public List<RemoteFileInfo> List(string directory)
        {
            FtpListItem[] items = _ftp.GetListing(directory == "" ? "." : directory);
            if (items.Length == 0 && !_ftp.DirectoryExists(directory == "" ? "." : directory))
            {
                throw new IOException("Remote directory not found: " + directory);
            }
            List<RemoteFileInfo> files = new List<RemoteFileInfo>();
            foreach (FtpListItem item in items)
            {
                if (item.Name != "." && item.Name != "..")
                {
                    files.Add(new RemoteFileInfo(RemotePath.Combine(directory, item.Name), item.Type == FtpObjectType.Directory, item.Size));
                }
            }
            return files;
        }

        public void Upload(string localFile, string remoteFile, bool resume)
        {
            if (!File.Exists(localFile))
            {
                throw new FileNotFoundException("Local file not found.", localFile);
            }
            FtpStatus status = _ftp.UploadFile(localFile, remoteFile, resume ? FtpRemoteExists.Resume : FtpRemoteExists.Overwrite);
            if (status == FtpStatus.Failed)
            {
                throw new IOException("Upload failed: " + localFile + " -> " + remoteFile);
            }
        }

        public void Download(string remoteFile, string localFile, bool resume)
        {
            FtpStatus status = _ftp.DownloadFile(localFile, remoteFile, resume ? FtpLocalExists.Resume : FtpLocalExists.Overwrite);
            if (status == FtpStatus.Failed)
            {
                throw new IOException("Download failed: " + remoteFile + " -> " + localFile);
            }
        }

        public void Rename(string sourcePath, string targetPath)
        {
            _ftp.Rename(sourcePath, targetPath);
        }

        public void Delete(string path)
        {
            _ftp.DeleteFile(path);
        }

        public void CreateDirectory(string path)
        {
            FtpReply reply = _ftp.Execute("MKD " + path);
            if (!reply.Success)
            {
                throw new IOException("Cannot create remote directory " + path + ": " + reply.Code + " " + reply.Message);
            }
        }

        public void Dispose()
        {
            _ftp.Dispose();
        }
    }

    /// <summary>Host keys that SshHostKeyPolicy.AcceptNew has accepted, for the life of the process.</summary>
    static class SshHostKeys
    {
        static readonly Dictionary<string, string> _known = new Dictionary<string, string>();

        public static void Watch(BaseClient client, SessionOptions options, int port)
        {
            // Every policy other than AcceptNew throws here, Check included. WinSCP accepts Check
            // and compares the host key against SessionOptions.SshHostKeyFingerprint. The keys
            // accepted here live only in a static dictionary keyed by host and port, so they are
            // lost when the process ends.
            if (options.SshHostKeyPolicy != SshHostKeyPolicy.AcceptNew)
            {
                throw new InvalidOperationException("SshHostKeyPolicy.Check needs a host key fingerprint, which this stand-in for WinSCP cannot be given: set SshHostKeyPolicy.AcceptNew.");
            }
            string host = options.HostName + ":" + port;
            client.HostKeyReceived += (sender, e) =>
            {
                string key = e.HostKeyName + " " + e.FingerPrintSHA256;
                lock (_known)
                {
                    string knownKey;
                    if (_known.TryGetValue(host, out knownKey))
                    {
                        e.CanTrust = knownKey == key;
                    }
                    else
                    {
                        _known[host] = key;
                        e.CanTrust = true;
                    }
                }
            };
        }

        public static ConnectionInfo Connection(SessionOptions options, out int port)
        {
            port = options.PortNumber == 0 ? 22 : options.PortNumber;
            string user = options.UserName ?? "";
            return new ConnectionInfo(options.HostName, port, user, new PasswordAuthenticationMethod(user, options.Password ?? ""));
        }
    }

    sealed class SftpRemote : IRemote
    {
        readonly SftpClient _sftp;

        public SftpRemote(SessionOptions options)
        {
            int port;
            _sftp = new SftpClient(SshHostKeys.Connection(options, out port));
            try
            {
                SshHostKeys.Watch(_sftp, options, port);
                _sftp.Connect();
            }
            catch
            {
                _sftp.Dispose();
                throw;
            }
        }

        public bool Exists(string path)
        {
            return _sftp.Exists(path);
        }

        public bool IsDirectory(string path)
        {
            return _sftp.Exists(path) && _sftp.GetAttributes(path).IsDirectory;
        }

        public List<RemoteFileInfo> List(string directory)
        {
            List<RemoteFileInfo> files = new List<RemoteFileInfo>();
            foreach (ISftpFile item in _sftp.ListDirectory(directory == "" ? "." : directory))
            {
                if (item.Name != "." && item.Name != "..")
                {
                    files.Add(new RemoteFileInfo(RemotePath.Combine(directory, item.Name), item.IsDirectory, item.Length));
                }
            }
            return files;
        }

        public void Upload(string localFile, string remoteFile, bool resume)
        {
            using (FileStream local = File.OpenRead(localFile))
            {
                long done = resume && _sftp.Exists(remoteFile) ? _sftp.GetAttributes(remoteFile).Size : -1;
                if (done >= 0 && done == local.Length)
                {
                    return;
                }
                if (done > 0 && done < local.Length)
                {
                    local.Seek(done, SeekOrigin.Begin);
                    using (Stream remote = _sftp.Open(remoteFile, FileMode.Append, FileAccess.Write))
                    {
                        local.CopyTo(remote);
                    }
                    return;
                }
                _sftp.UploadFile(local, remoteFile, true);
            }
        }

        public void Download(string remoteFile, string localFile, bool resume)
        {
            using (SftpFileStream remote = _sftp.OpenRead(remoteFile))
            {
                long done = resume && File.Exists(localFile) ? new FileInfo(localFile).Length : -1;
                if (done >= 0 && done == remote.Length)
                {
                    return;
                }
                if (done > 0 && done < remote.Length)
                {
                    remote.Seek(done, SeekOrigin.Begin);
                    using (FileStream local = new FileStream(localFile, FileMode.Append, FileAccess.Write))
                    {
                        remote.CopyTo(local);
                    }
                    return;
                }
                using (FileStream local = File.Create(localFile))
                {
                    remote.CopyTo(local);
                }
            }
        }

        public void Rename(string sourcePath, string targetPath)
        {
            _sftp.RenameFile(sourcePath, targetPath);
        }

        public void Delete(string path)
        {
            _sftp.DeleteFile(path);
        }

        public void CreateDirectory(string path)
        {
            _sftp.CreateDirectory(path);
        }

        public void Dispose()
        {
            _sftp.Dispose();
        }
    }

    /// <summary>Files go through scp; listing, moving and the rest through shell commands. No resume.</summary>
    sealed class ScpRemote : IRemote
    {
        static readonly Regex LsLine = new Regex(@"^(\S)\S*\s+\d+\s+\S+\s+\S+\s+(\d+)\s+\S+\s+\S+\s+\S+ (.*)$");

        readonly SshClient _ssh;
        readonly ScpClient _scp;

        public ScpRemote(SessionOptions options)
        {
            int port;
            _ssh = new SshClient(SshHostKeys.Connection(options, out port));
            _scp = new ScpClient(SshHostKeys.Connection(options, out port), RemotePathTransformation.ShellQuote);
            try
            {
                SshHostKeys.Watch(_ssh, options, port);
                SshHostKeys.Watch(_scp, options, port);
                _ssh.Connect();
                _scp.Connect();
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        static string Quote(string path)
        {
            return "'" + path.Replace("'", "'\"'\"'") + "'";
        }

        SshCommand Run(string commandText)
        {
            SshCommand command = _ssh.RunCommand(commandText);
            if (command.ExitStatus != 0)
            {
                throw new IOException("Remote command failed: " + commandText + ": " + command.Error.Trim());
            }
            return command;
        }

        bool Test(string flag, string path)
        {
            return _ssh.RunCommand("test " + flag + " " + Quote(path)).ExitStatus == 0;
        }

        public bool Exists(string path)
        {
            return Test("-e", path);
        }

        public bool IsDirectory(string path)
        {
            return Test("-d", path);
        }

        public List<RemoteFileInfo> List(string directory)
        {
            string output = Run("LC_ALL=C ls -la " + Quote(directory == "" ? "." : directory)).Result;
            List<RemoteFileInfo> files = new List<RemoteFileInfo>();
            foreach (string line in output.Split('\n'))
            {
                Match match = LsLine.Match(line.TrimEnd('\r'));
                if (!match.Success)
                {
                    continue;
                }
                string name = match.Groups[3].Value;
                if (match.Groups[1].Value == "l" && name.Contains(" -> "))
                {
                    name = name.Substring(0, name.IndexOf(" -> ", StringComparison.Ordinal));
                }
                if (name != "." && name != "..")
                {
                    files.Add(new RemoteFileInfo(RemotePath.Combine(directory, name), match.Groups[1].Value == "d", long.Parse(match.Groups[2].Value)));
                }
            }
            return files;
        }

        public void Upload(string localFile, string remoteFile, bool resume)
        {
            _scp.Upload(new FileInfo(localFile), remoteFile);
        }

        public void Download(string remoteFile, string localFile, bool resume)
        {
            _scp.Download(remoteFile, new FileInfo(localFile));
        }

        public void Rename(string sourcePath, string targetPath)
        {
            Run("mv -- " + Quote(sourcePath) + " " + Quote(targetPath));
        }

        public void Delete(string path)
        {
            Run("rm -- " + Quote(path));
        }

        public void CreateDirectory(string path)
        {
            Run("mkdir -- " + Quote(path));
        }

        public void Dispose()
        {
            _scp.Dispose();
            _ssh.Dispose();
        }
    }
}
