/*
 * Drives one update run: it fetches a JSON manifest of the current files from the update service,
 * pairs each manifest entry with the local file at the same relative path, and decides which files
 * need downloading. Start then backs up the local copies of those files, downloads the new ones
 * into a temp folder, and copies that folder over the application directory, restoring from the
 * backup if the copy fails. DownloadUpdateInformations must run before Start, which reads
 * UpdateInformation but never fetches it; CheckForUpdate fetches it itself. Status and progress go
 * out through the events.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;

namespace MELVOLIN.Common.Update
{
    public delegate void StateChangedHandler(string stateMessage);

    /// <summary>
    /// current counts items handled so far out of total, and total includes items that need no
    /// download.
    /// </summary>
    public delegate void ProgressChangedHandler(int current, int total, string message);

    public class UpdateContext
    {
        private const string UpdateServiceUri = "http://service.updates.example/update/GetLastestVersionFiles/";
        /// <summary>
        /// Both folders sit inside LocalDirectory and are deleted only after a successful merge, so
        /// a failed run leaves them in place.
        /// </summary>
        private const string TempDownloadDirectoryName = "_StorageSyncDownload";
        private const string TempBackupDirectoryName = "_StorageSyncBackup";

        #region event define

        public event StateChangedHandler StateChanged;
        public event ProgressChangedHandler ProgressChanged;
        public event EventHandler Success;
        public event EventHandler Fail;

        #endregion

        #region properties

        public string ProductName { get; set; }
        public UpdateInformation UpdateInformation { get; set; }

        /// <summary>
        /// The current working directory.
        /// </summary>
        public string LocalDirectory
        {
            // Returns the process's current directory, not the executable's folder, so the working
            // directory must be the application's folder. On macOS or Unix the path is cut after
            // the first '.app': '/Applications/Tool.app/Contents/MacOS' becomes
            // '/Applications/Tool.app' (index of '.app' plus its 4 characters).
            get
            {
                var directory = Environment.CurrentDirectory;
                if (Environment.OSVersion.Platform == PlatformID.MacOSX || Environment.OSVersion.Platform == PlatformID.Unix)
                {
                    int index = directory.IndexOf(".app", StringComparison.OrdinalIgnoreCase);
                    if (index < 0)
                        return directory;
                    string path = directory.Substring(0, index + 4);
                    return path;
                }
                return directory;
            }
        }

        /// <summary>
        /// Temporary directory for displaying files to be downloaded
        /// </summary>
        public string TempDownloadDirectory
        {
            // Plain concatenation: the relative names appended later already start with a
            // separator, such as '\bin\a.dll', so none is added between them.
            get { return LocalDirectory + Path.DirectorySeparatorChar + TempDownloadDirectoryName; }
        }

        /// <summary>
        /// Temporary Backup directory for locally update changed files
        /// </summary>
        public string TempBackupDirectory
        {
            get { return LocalDirectory + Path.DirectorySeparatorChar + TempBackupDirectoryName; }
        }

        public int ProductId { get; set; }

        public int ProductAlias { get; set; }

        #endregion

        public UpdateContext(string productName, int productId, int productAlias)
        {
            this.ProductName = productName;
            this.ProductId = productId;
            this.ProductAlias = productAlias;
        }

        #region public functions

        /// <summary>
        /// 每隔一段时间检查是否有版本更新时否有可用的更新
        /// </summary>
        /// <param name="productId"></param>
        /// <param name="productAlias"></param>
        public static bool CheckForUpdate(int productId, int productAlias)
        {
            // Builds a throwaway context with an empty product name and returns true if any
            // manifest file is missing or differs locally. Any failure, including a failed
            // manifest download, is written to the console and reported as false rather than
            // thrown.
            try
            {
                var context = new UpdateContext("", productId, productAlias);
                return context.CheckForUpdate();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return false;
            }
        }

        #endregion

        #region protected functions

        protected virtual void OnStateChanged(string statemessage)
        {
            // Copying the delegate into a local before the null check keeps a concurrent
            // unsubscribe from nulling it between the check and the call.
            StateChangedHandler handler = StateChanged;
            if (handler != null) handler(statemessage);
        }

        protected virtual void OnProgressChanged(int current, int total, string message)
        {
            ProgressChangedHandler handler = ProgressChanged;
            if (handler != null) handler(current, total, message);
        }

        #endregion

        /// <summary>
        /// Returns true or throws; it never returns false.
        /// </summary>
        public bool DownloadUpdateInformations()
        {
            try
            {
                UpdateInformation result = null;
                using (WebClient client = new WebClient())
                {
                    // DownloadObject returns null on any download or parse error, so this null
                    // check covers both. The throw below is replaced by the catch's generic
                    // message, as is a NullReferenceException from a null Items list.
                    result = client.DownloadObject<UpdateInformation>(string.Format("{0}{1}/{2}", UpdateServiceUri, this.ProductId, this.ProductAlias));
                    if (result == null)
                        throw new Exception("Update Information is invalid. Please try again");

                    foreach (var item in result.Items)
                    {
                        // Server path used later for the download: BaseDirectory '/v2' and
                        // FileName '/bin/a.dll' give '/v2/bin/a.dll', which is appended to
                        // DownloadUrl.
                        item.FilePath = result.BaseDirectory + item.FileName;
                    }
                }

                this.UpdateInformation = result;
            }
            catch
            {
                throw new Exception("Update Information download failed. Please try again.");
            }
            return true;
        }

        /// <summary>
        /// Keys come from the manifest only, so a local file without a manifest entry is dropped
        /// and never becomes a Delete item. Every returned item has a CloudFile and therefore ends
        /// up Skip or Download.
        /// </summary>
        private List<StorageSyncItem> BuildSyncItems(IEnumerable<LocalFile> localFiles)
        {
            var syncItemsByFileName = new Dictionary<string, StorageSyncItem>();

            // Step #1:  Add all cloud storage files to list            
            foreach (var cloudStorageFile in this.UpdateInformation.Items)
            {
                StorageSyncItem storageSyncItem = null;
                // A repeated manifest name reuses the same item, so the later entry replaces the
                // earlier one.
                if (!syncItemsByFileName.TryGetValue(cloudStorageFile.FileName, out storageSyncItem))
                {
                    storageSyncItem = new StorageSyncItem();
                    syncItemsByFileName.Add(cloudStorageFile.FileName, storageSyncItem);
                }
                storageSyncItem.CloudFile = cloudStorageFile;
            }

            // Step #2:  Add all local files to list.
            foreach (var localFile in localFiles)
            {
                StorageSyncItem storageSyncItem = null;
                // Local names keep the leading separator from LocalFile.FileName:
                // 'C:\App\bin\a.dll' under 'C:\App' becomes '\bin\a.dll', then '/bin/a.dll'.
                // Manifest names must use that same form to match, and the dictionary match is
                // case-sensitive.
                var file = localFile.FileName.Replace("\\", "/");
                if (syncItemsByFileName.TryGetValue(file, out storageSyncItem))
                {
                    storageSyncItem.LocalFile = localFile;
                }
            }

            // Step #3:  Build the list of sync items to return.
            var syncItems = new List<StorageSyncItem>(syncItemsByFileName.Values);
            // Initialize compares length and then MD5. The local MD5 is the Base64 text of the
            // hash, so a manifest hash in any other encoding never matches and the file is always
            // downloaded.
            syncItems.ForEach(s => s.Initialize());
            return syncItems;
        }

        /// <summary>
        /// 下载可更新的文件
        /// </summary>
        /// <param name="syncItems"></param>
        /// <returns></returns>
        private bool DownloadUpdatedFiles(IEnumerable<StorageSyncItem> syncItems, out string message)
        {
            message = string.Empty;
            try
            {
                // Materialises the sequence once so Count and indexing do not enumerate it again.
                IList<StorageSyncItem> downloads = syncItems as IList<StorageSyncItem> ?? syncItems.ToList();
                OnProgressChanged(0, downloads.Count, "Start Download And Update");
                using (WebClient webClient = new WebClient())
                {
                    for (int i = 0; i < downloads.Count; i++)
                    {
                        var syncItem = downloads[i];

                        if (syncItem.SyncType == StorageSyncItem.StorageSyncType.Download)
                        {
                            // Write the file to the temp directory before syncing
                            string destinationFile = string.Format("{0}{1}",
                                                                   TempDownloadDirectory,
                                                                   syncItem.CloudFile.FileName.Replace("/", Path.DirectorySeparatorChar.ToString()));
                            // Rejects manifest names such as '/../x.dll' that would resolve
                            // outside the temp folder. The message is set before the throw so the
                            // catch keeps it instead of the exception text.
                            if (!IsInsideDirectory(destinationFile, TempDownloadDirectory))
                            {
                                message = "Invalid file name: " + syncItem.CloudFile.FileName;
                                throw new InvalidOperationException(message);
                            }
                            var destinationDirectory = Path.GetDirectoryName(destinationFile);
                            if (destinationDirectory != null)
                                Directory.CreateDirectory(destinationDirectory);

                            // A file left over from an earlier interrupted run is reused when its
                            // hash matches, so a retry only fetches what is missing or changed.
                            if (File.Exists(destinationFile))
                            {
                                string localFileHash = LocalFile.ComputeHash(new FileInfo(destinationFile));
                                if (localFileHash == syncItem.CloudFile.MD5)
                                {
                                    continue;
                                }
                                // Overwrite just in case someone is behing the scences updating files
                                File.Delete(destinationFile);
                            }

                            // Step #1: Download the item

                            for (int j = 0; j < 3; j++)
                            {
                                // Up to three attempts per file: the first two failures are
                                // swallowed, and the third is rethrown to the outer catch, which
                                // fails the whole run.
                                try
                                {
                                    OnProgressChanged(i, downloads.Count, syncItem.CloudFile.FileName);
                                    webClient.DownloadFile(this.UpdateInformation.DownloadUrl + syncItem.CloudFile.FilePath, destinationFile);
                                    break;
                                }
                                catch (Exception)
                                {
                                    // The third failure fails the update.
                                    if (j == 2) throw;
                                }
                            }
                        }
                    }
                    // The final report is total of total; Skip items are never reported one by
                    // one.
                    OnProgressChanged(downloads.Count, downloads.Count, "Complete");
                }
            }
            catch (Exception ex)
            {
                if (string.IsNullOrEmpty(message))
                {
                    message = ex.Message;
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Copies the current local version of each file about to be downloaded into
        /// TempBackupDirectory under the same relative path; a file with no local copy has nothing
        /// to back up. source holds the last file attempted, so the failure message names it.
        /// </summary>
        private bool BackupUpdatedFiles(IEnumerable<StorageSyncItem> syncItems, out string message)
        {
            message = string.Empty;
            string source = string.Empty;
            try
            {
                if (!Directory.Exists(TempBackupDirectory))
                    Directory.CreateDirectory(TempBackupDirectory);

                foreach (var item in syncItems.Where(storageSyncItem => storageSyncItem.SyncType == StorageSyncItem.StorageSyncType.Download))
                {
                    if (item.LocalFile != null)
                    {
                        source = item.LocalFile.FileName;
                        // Concatenation works because FileName begins with a separator.
                        // LocalFile.CopyTo creates missing folders and replaces any earlier backup
                        // copy.
                        item.LocalFile.CopyTo(string.Format("{0}{1}", TempBackupDirectory, item.LocalFile.FileName));
                    }
                }
            }
            catch (Exception ex)
            {
                if (string.IsNullOrEmpty(message))
                {
                    message = source + "\n" + ex.Message;
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Unlike the static overload, this lets manifest download errors propagate.
        /// </summary>
        private bool CheckForUpdate()
        {
            this.DownloadUpdateInformations();

            // Step #1:  Compare Cloud Storage With Local Files and Determines the Files that Need Updating

            // 1.1:  Make a list of local files
            var localFiles = Directory.Exists(this.LocalDirectory) ? Directory.GetFiles(this.LocalDirectory, "*.*", SearchOption.AllDirectories)
                            .Select(file => new LocalFile(file, this.LocalDirectory))
                            .ToList()
                            : new List<LocalFile>();

            // 1.2:  Combine both the cloud storage files and local files for a complete sync list.
            var syncItems = BuildSyncItems(localFiles);

            // Skip is the only other outcome here, so this is true when any manifest file is
            // missing locally or differs in length or hash.
            return syncItems.Any(s => s.SyncType == StorageSyncItem.StorageSyncType.Download);
        }

        public void Start()
        {
            OnStateChanged("Start Update");

            // Step #1:  Compare Cloud Storage With Local Files and Determines the Files that Need Updating
            OnStateChanged("Initialize Local Files");
            // 1.1:  Make a list of local files
            List<LocalFile> localFiles = null;
            // A missing LocalDirectory yields no local files, so every manifest entry becomes a
            // Download.
            localFiles = Directory.Exists(this.LocalDirectory) ? Directory.GetFiles(this.LocalDirectory, "*.*", SearchOption.AllDirectories)
                            .Select(file => new LocalFile(file, this.LocalDirectory))
                            .ToList()
                           : new List<LocalFile>();

            // 1.2:  Combine both the cloud storage files and local files for a complete sync list.
            OnStateChanged("Initialize Remote Files");
            var syncItems = BuildSyncItems(localFiles);

            // Step #2:  Download Update
            string message = "";
            OnStateChanged("Backup original source file");
            // Backup runs before download so a failed merge can be undone. A backup failure stops
            // the run before any application file is touched.
            if (!BackupUpdatedFiles(syncItems, out message))
            {
                OnStateChanged(message);
                if (Fail != null) Fail(this, EventArgs.Empty);
                return;
            }
            if (!DownloadUpdatedFiles(syncItems, out message))
            {
                OnStateChanged(message);
                if (Fail != null) Fail(this, EventArgs.Empty);
                return;
            }
            else
            {
                // combine files
                try
                {
                    // Overwrites files in LocalDirectory in place. Only Download items were
                    // written to the temp folder, so unchanged files are left alone.
                    MergeDirectory(this.TempDownloadDirectory, this.LocalDirectory);
                }
                catch (Exception ex)
                {
                    // Puts back the files replaced before the failure. The restore copies in the same
                    // order, so it stops at the file that could not be replaced, which is unchanged.
                    try { MergeDirectory(this.TempBackupDirectory, this.LocalDirectory); }
                    catch { }
                    OnStateChanged(ex.Message);
                    if (Fail != null) Fail(this, EventArgs.Empty);
                    return;
                }

                // Temp folders are removed only on success. After a failure they remain, and the
                // hash check in DownloadUpdatedFiles lets a later run reuse matching downloads.
                if (Directory.Exists(TempBackupDirectory))
                    Directory.Delete(TempBackupDirectory, true);
                if (Directory.Exists(TempDownloadDirectory))
                    Directory.Delete(TempDownloadDirectory, true);
            }

            OnStateChanged("Complete Update");
            if (Success != null) Success(this, EventArgs.Empty);
        }

        /// <summary>
        /// Resolves both paths to absolute form, so '..' segments are applied before comparing. The
        /// trailing separator stops a sibling such as '_StorageSyncDownloadX' from passing as
        /// inside '_StorageSyncDownload'. Comparison ignores case.
        /// </summary>
        private static bool IsInsideDirectory(string path, string baseDirectory)
        {
            string fullBase = Path.GetFullPath(baseDirectory).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(fullBase, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Recursively copies sourceDirectory over targetDirectory, overwriting files with the same
        /// name and keeping target files that have no counterpart. At each level, files are copied
        /// before subdirectories. A missing source does nothing, and a source equal to the target
        /// returns at once rather than copying onto itself.
        /// </summary>
        private void MergeDirectory(string sourceDirectory, string targetDirectory)
        {
            var source = new DirectoryInfo(sourceDirectory);
            var target = new DirectoryInfo(targetDirectory);

            if (!source.Exists) return;
            if (source.FullName.Equals(target.FullName, StringComparison.OrdinalIgnoreCase)) return;

            if (!Directory.Exists(target.FullName))
            {
                Directory.CreateDirectory(target.FullName);
            }

            foreach (var fileInfo in source.GetFiles())
            {
                Console.WriteLine("Copying {0}/{1}", target.FullName, fileInfo.Name);
                fileInfo.CopyTo(Path.Combine(target.ToString(), fileInfo.Name), true);
            }

            foreach (var directory in source.GetDirectories())
            {
                var nextTargetSubDir = target.CreateSubdirectory(directory.Name);
                MergeDirectory(directory.FullName, nextTargetSubDir.FullName);
            }
        }

        /// <summary>
        /// Launches the manifest's StartupFile, taken relative to LocalDirectory, only on Windows
        /// and only if it resolves inside that directory. Every failure is swallowed, including a
        /// null UpdateInformation.
        /// </summary>
        public void Startup()
        {
            try
            {
                if (string.IsNullOrEmpty(this.UpdateInformation.StartupFile))
                    return;

                string startupFilePath = string.Empty;
                // With LocalDirectory 'C:\App' and StartupFile '\app.exe' this gives
                // 'C:\App\app.exe'; without a leading separator the two names would run together.
                startupFilePath = this.LocalDirectory + this.UpdateInformation.StartupFile;
                if (!IsInsideDirectory(startupFilePath, this.LocalDirectory))
                    return;
                if (Platform.RunningPlatform == PlatformType.Windows)
                {
                    Process.Start(startupFilePath);
                }
            }
            catch
            {
            }
        }
    }
}
