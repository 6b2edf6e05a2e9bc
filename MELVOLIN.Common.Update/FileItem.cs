using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;

namespace MELVOLIN.Common.Update
{
    public interface ISyncFile
    {
        string FileName { get; }
        string MD5 { get; }
        long Length { get; }
    }

    /// <summary>
    /// Represents a cloud storage file. The file may or may not exist in the cloud.
    /// </summary>
    public class CloudStorageFile : ISyncFile
    {
        public IDictionary<string, string> Metadata { get; set; }
        public string FileName { get; set; }
        public string FilePath { get; set; }
        public string MD5 { get; set; }
        public long Length { get; set; }
    }

    /// <summary>
    /// Represents a local file on the system.  The file may or may not exist locally.
    /// </summary>
    public class LocalFile : ISyncFile
    {
        private string _MD5;
        private readonly FileInfo _file;
        private readonly string _baseDirectory;

        public string FileName
        {
            get { return _file.FullName.Substring(_baseDirectory.Length); }
        }

        public string MD5
        {
            get { return _MD5 ?? (_MD5 = ComputeHash()); }
        }

        public long Length
        {
            get
            {
                return _file.Length;
            }
        }
        
        public LocalFile(string file, string localDirectory)
        {
            _file = new FileInfo(file);
            _baseDirectory = localDirectory;
        }

        public void Delete()
        {
            if (_file.Exists)
            {
                _file.Delete();
            }
        }
        
        public void CopyTo(string destination)
        {
            var destinationDirectory = Path.GetDirectoryName(destination);
            if (!Directory.Exists(destinationDirectory))
            {
                Directory.CreateDirectory(destinationDirectory);
            }

            if (File.Exists(destination))
            {
                File.Delete(destination);
            }

            _file.CopyTo(destination);
        }

        /// <summary>
        /// 获取文件的MD5信息
        /// </summary>
        /// <returns></returns>
        private string ComputeHash()
        {
            return ComputeHash(_file);
        }

        /// <summary>
        /// 获取文件的MD5信息
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        public static string ComputeHash(FileInfo file)
        {
            using (Stream fileStream = file.OpenRead())
            {
                using (var alg = System.Security.Cryptography.MD5.Create())
                {
                    return Convert.ToBase64String(alg.ComputeHash(fileStream));
                }
            }
        }
    }

    /// <summary>
    /// Represents a storage sync item used to determine if a file needs to be uploaded/downloaded based upon
    /// the differences between the local file and the cloud storage file.
    /// </summary>
    public class StorageSyncItem
    {
        public enum StorageSyncType
        {
            Skip = 0,
            Delete = 1,
            Download = 2,
        }

        /// <summary>
        /// The local file if it exists.
        /// </summary>
        /// <returns>A LocalFile or null.</returns>
        public LocalFile LocalFile { get; set; }

        /// <summary>
        /// The cloud storage file if it exists.
        /// </summary>
        /// <returns>A CloudStorageFile or null.</returns>
        public CloudStorageFile CloudFile { get; set; }

        /// <summary>
        /// The synchronization action to take for the file.
        /// </summary>
        /// <returns>A StorageSyncType.</returns>
        public StorageSyncType SyncType { get; private set; }

        /// <summary>
        /// Accepts the local and cloud files and determines what action should be taken
        /// </summary>
        public void Initialize()
        {
            // Both exist
            if (LocalFile != null && CloudFile != null)
            {
                // If they are the same skip else download
                if (LocalFile.Length == CloudFile.Length
                    && CloudFile.MD5 == LocalFile.MD5)
                {
                    SyncType = StorageSyncType.Skip;
                }
                else
                {
                    SyncType = StorageSyncType.Download;
                }
            }
            // Local exists but cloud does not
            else if (LocalFile != null && CloudFile == null)
            {
                SyncType = StorageSyncType.Delete;
            }
            // Cloud exists but local does not or neither exist
            else
            {
                SyncType = StorageSyncType.Download;
            }
        }

        /// <summary>
        /// 获取文件更新状态和文件名
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            if (LocalFile != null)
                return "[" + SyncType + "]" + LocalFile.FileName;
            if (CloudFile != null)
                return "[" + SyncType + "]" + CloudFile.FileName;
            return SyncType.ToString();
        }
    }
}
