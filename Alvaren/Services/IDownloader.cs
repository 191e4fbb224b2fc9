/*
 * Contract to download a URL into a folder, raising OnFileDownloaded.
 */
using System;

namespace Alvaren.Services
{
    public interface IDownloader
    {
        void DownloadFile(string url, string folder);

        event EventHandler<DownloadEventArgs> OnFileDownloaded;
    }
}
