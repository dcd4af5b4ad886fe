// Stand-in for the WinSCP .NET assembly (not served here): it hands transfers on to FluentFTP
// (FTP/FTPS) and SSH.NET (SFTP/SCP). Only the members that ZallaFen's WinSCPClient uses are here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace WinSCP
{
    public sealed class RemoteFileInfo
    {
        internal RemoteFileInfo(string fullName, bool isDirectory, long length)
        {
            FullName = fullName;
            IsDirectory = isDirectory;
            Length = length;
        }

        public string FullName { get; private set; }
        public bool IsDirectory { get; private set; }
        public long Length { get; private set; }
    }

    public sealed class RemoteDirectoryInfo
    {
        internal RemoteDirectoryInfo(IList<RemoteFileInfo> files)
        {
            Files = files;
        }

        /// <summary>The directory's entries without "." and "..".</summary>
        public IList<RemoteFileInfo> Files { get; private set; }
    }

    /// <summary>
    /// One connection. Remote paths use '/'; a path without a leading '/' is relative to the login directory.
    /// </summary>
    public sealed class Session : IDisposable
    {
        IRemote _remote;

        public bool Opened
        {
            get { return _remote != null; }
        }

        public void Open(SessionOptions sessionOptions)
        {
            if (sessionOptions == null)
            {
                throw new ArgumentNullException(nameof(sessionOptions));
            }
            if (Opened)
            {
                throw new InvalidOperationException("The session is already opened.");
            }
            if (string.IsNullOrEmpty(sessionOptions.HostName))
            {
                throw new ArgumentException("SessionOptions.HostName is not set.");
            }

            switch (sessionOptions.Protocol)
            {
                case Protocol.Ftp:
                    _remote = new FtpRemote(sessionOptions);
                    break;
                case Protocol.Sftp:
                    _remote = new SftpRemote(sessionOptions);
                    break;
                case Protocol.Scp:
                    _remote = new ScpRemote(sessionOptions);
                    break;
                // Webdav and S3 end here in NotSupportedException, while WinSCP itself opens
                // sessions for both.
                default:
                    throw new NotSupportedException("Protocol " + sessionOptions.Protocol +
                        " is not supported by this stand-in for WinSCP: only Ftp, Sftp and Scp can be used here.");
            }
        }

        public void Close()
        {
            if (_remote != null)
            {
                IRemote remote = _remote;
                _remote = null;
                remote.Dispose();
            }
        }

        public void Dispose()
        {
            Close();
        }

        /// <summary>True for an existing file or directory.</summary>
        public bool FileExists(string path)
        {
            return Remote.Exists(path);
        }

        public void CreateDirectory(string path)
        {
            Remote.CreateDirectory(path);
        }

        public void RemoveFile(string path)
        {
            Remote.Delete(path);
        }

        /// <summary>A target ending in '/' or naming an existing directory receives the file under its own name.</summary>
        public void MoveFile(string sourcePath, string targetPath)
        {
            IRemote remote = Remote;
            if (targetPath.EndsWith("/", StringComparison.Ordinal) || remote.IsDirectory(targetPath))
            {
                targetPath = RemotePath.Combine(targetPath, RemotePath.Name(sourcePath));
            }
            remote.Rename(sourcePath, targetPath);
        }

        public RemoteDirectoryInfo ListDirectory(string path)
        {
            return new RemoteDirectoryInfo(Remote.List(path));
        }

        /// <summary>
        /// remotePath: a file, a directory (all its files, not its sub-directories) or a directory
        /// followed by a mask with * and ?. localPath: a file name, or a directory when it ends in
        /// '\' or '/' or its name is * or *.*. remove deletes each source that was transferred.
        /// </summary>
        public TransferOperationResult GetFiles(string remotePath, string localPath, bool remove = false, TransferOptions options = null)
        {
            IRemote remote = Remote;
            bool resume = options != null && options.OverwriteMode == OverwriteMode.Resume;

            List<string> sources = new List<string>();
            bool several = true;
            string name = RemotePath.Name(remotePath);
            // A directory source gives only its own files, each saved straight into the local
            // target; WinSCP itself downloads a directory recursively, sub-directories included.
            if (remotePath.EndsWith("/", StringComparison.Ordinal) || (!HasMask(name) && remote.IsDirectory(remotePath)))
            {
                foreach (RemoteFileInfo file in remote.List(remotePath))
                {
                    if (!file.IsDirectory)
                    {
                        sources.Add(file.FullName);
                    }
                }
            }
            else if (HasMask(name))
            {
                Regex mask = MaskRegex(name);
                foreach (RemoteFileInfo file in remote.List(RemotePath.Parent(remotePath)))
                {
                    if (!file.IsDirectory && mask.IsMatch(RemotePath.Name(file.FullName)))
                    {
                        sources.Add(file.FullName);
                    }
                }
                if (sources.Count == 0)
                {
                    return new TransferOperationResult(false);
                }
            }
            else
            {
                sources.Add(remotePath);
                several = false;
            }

            string localDirectory = LocalDirectory(localPath);
            if (localDirectory == null && several)
            {
                throw new ArgumentException("Several files need a local directory (ending in '\\' or '/'): " + localPath);
            }

            bool success = true;
            foreach (string source in sources)
            {
                try
                {
                    string target = localDirectory == null ? localPath : Path.Combine(localDirectory, RemotePath.Name(source));
                    remote.Download(source, target, resume);
                    if (remove)
                    {
                        remote.Delete(source);
                    }
                }
                catch (Exception)
                {
                    success = false;
                }
            }
            return new TransferOperationResult(success);
        }

        /// <summary>
        /// localPath: a file, a directory (all its files, not its sub-directories; it ends in '\' or
        /// '/' or exists as a directory) or a directory followed by a mask with * and ?. remotePath: a
        /// file name, or a directory when it ends in '/' or its name is * or *.*. remove deletes each
        /// source that was transferred.
        /// </summary>
        public TransferOperationResult PutFiles(string localPath, string remotePath, bool remove = false, TransferOptions options = null)
        {
            IRemote remote = Remote;
            bool resume = options != null && options.OverwriteMode == OverwriteMode.Resume;

            string[] sources;
            bool several = true;
            string localDirectory = LocalDirectory(localPath);
            string name = Path.GetFileName(localPath);
            // A local directory gives only its top-level files; WinSCP itself uploads a directory
            // recursively, sub-directories included.
            if (localDirectory != null && !HasMask(name))
            {
                sources = Directory.GetFiles(localDirectory);
            }
            else if (Directory.Exists(localPath))
            {
                sources = Directory.GetFiles(localPath);
            }
            else if (HasMask(name))
            {
                string directory = Path.GetDirectoryName(localPath);
                sources = Directory.GetFiles(string.IsNullOrEmpty(directory) ? "." : directory, name);
                if (sources.Length == 0)
                {
                    return new TransferOperationResult(false);
                }
            }
            else
            {
                sources = new[] { localPath };
                several = false;
            }

            string remoteName = RemotePath.Name(remotePath);
            string remoteDirectory = null;
            if (remotePath.EndsWith("/", StringComparison.Ordinal) || remoteName == "*" || remoteName == "*.*")
            {
                remoteDirectory = remotePath.EndsWith("/", StringComparison.Ordinal) ? remotePath : RemotePath.Parent(remotePath);
            }
            else if (several)
            {
                throw new ArgumentException("Several files need a remote directory (ending in '/'): " + remotePath);
            }

            bool success = true;
            foreach (string source in sources)
            {
                try
                {
                    string target = remoteDirectory == null ? remotePath : RemotePath.Combine(remoteDirectory, Path.GetFileName(source));
                    remote.Upload(source, target, resume);
                    if (remove)
                    {
                        File.Delete(source);
                    }
                }
                catch (Exception)
                {
                    success = false;
                }
            }
            return new TransferOperationResult(success);
        }

        IRemote Remote
        {
            get
            {
                if (_remote == null)
                {
                    throw new InvalidOperationException("The session is not opened.");
                }
                return _remote;
            }
        }

        static bool HasMask(string name)
        {
            return name.IndexOfAny(new[] { '*', '?' }) >= 0;
        }

        static Regex MaskRegex(string mask)
        {
            return new Regex("^" + Regex.Escape(mask).Replace("\\*", ".*").Replace("\\?", ".") + "$", RegexOptions.IgnoreCase);
        }

        /// <summary>The directory a local path stands for, or null when it names a file.</summary>
        static string LocalDirectory(string localPath)
        {
            if (localPath.EndsWith("\\", StringComparison.Ordinal) || localPath.EndsWith("/", StringComparison.Ordinal))
            {
                return localPath.Length == 1 ? localPath : localPath.Substring(0, localPath.Length - 1);
            }
            string name = Path.GetFileName(localPath);
            if (name == "*" || name == "*.*")
            {
                string directory = Path.GetDirectoryName(localPath);
                return string.IsNullOrEmpty(directory) ? "." : directory;
            }
            return null;
        }
    }

    static class RemotePath
    {
        public static string Combine(string directory, string name)
        {
            if (string.IsNullOrEmpty(directory))
            {
                return name;
            }
            return directory.EndsWith("/", StringComparison.Ordinal) ? directory + name : directory + "/" + name;
        }

        public static string Name(string path)
        {
            return path.Substring(path.LastIndexOf('/') + 1);
        }

        /// <summary>"" for a name alone (the login directory), "/" for a name in the root.</summary>
        public static string Parent(string path)
        {
            int slash = path.LastIndexOf('/');
            if (slash < 0)
            {
                return "";
            }
            return slash == 0 ? "/" : path.Substring(0, slash);
        }
    }
}
