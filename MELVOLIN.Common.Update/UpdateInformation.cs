/*
 * Shape of the JSON manifest the update service returns: Items lists the current files, and
 * DownloadUrl plus BaseDirectory form each file's download address.
 */
using System;
using System.Collections.Generic;

namespace MELVOLIN.Common.Update
{
    public class UpdateInformation
    {
        public string DownloadUrl { get; set; }
        public string BaseDirectory { get; set; }
        public string StartupFile { get; set; }
        public List<CloudStorageFile> Items { get; set; }
        public DateTime LastUpdated { get; set; }
        public bool IsUploading { get; set; }
    }
}
