// Stand-in for the Plugin.Media package (camera and photo gallery): the camera writes a small blank picture,
// the gallery is a folder of image files.
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media.Abstractions
{
    public enum PhotoSize { Medium }

    public class StoreCameraMediaOptions
    {
        public string Directory { get; set; }
        public string Name { get; set; }
        public bool SaveToAlbum { get; set; }
    }

    public class PickMediaOptions
    {
        public PhotoSize PhotoSize { get; set; }
    }

    public sealed class MediaFile : IDisposable
    {
        public MediaFile(string path) { Path = path; }

        public string Path { get; }

        public Stream GetStream() => File.OpenRead(Path);

        public void Dispose() { }
    }

    public interface IMedia
    {
        bool IsPickPhotoSupported { get; }
        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);
        Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null);
    }
}

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static IMedia Current { get; } = new Media();
    }

    internal sealed class Media : IMedia
    {
        static string LocalData => Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

        // The camera's pictures: "Camera" in the local application data folder.
        static string CameraFolder => Path.Combine(LocalData, "Camera");

        // The gallery: the folder named by ALVAREN_GALERIE, else "Galerie" in the local application data folder.
        static string GalleryFolder => Environment.GetEnvironmentVariable("ALVAREN_GALERIE") is string folder && folder != ""
            ? folder
            : Path.Combine(LocalData, "Galerie");

        /// <summary>
        /// Fixed at true here, whereas the real plugin reports whether the device can pick photos.
        /// </summary>
        public bool IsPickPhotoSupported => true;

        /// <summary>
        /// Opens no camera. It writes a blank 16 by 16 PNG under the Camera folder and returns it,
        /// so it never gives null as the plugin does when the user cancels. SaveToAlbum is ignored.
        /// </summary>
        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
        {
            var folder = Path.Combine(CameraFolder, options.Directory ?? "");
            Directory.CreateDirectory(folder);
            var path = Path.Combine(folder, options.Name ?? DateTime.Now.ToString("'IMG_'yyyyMMdd_HHmmss'.jpg'"));
            File.WriteAllBytes(path, BlankPicture(16, 16));
            return Task.FromResult(new MediaFile(path));
        }

        // The newest picture of the gallery, or null when there is none.
        public Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null)
        {
            // Shows no picker and ignores PhotoSize, which the plugin uses to scale the picture
            // down. Gives null only when the folder is missing or holds no .jpg, .jpeg or .png
            // file.
            var folder = new DirectoryInfo(GalleryFolder);
            var newest = !folder.Exists ? null : folder.GetFiles()
                .Where(f => new[] { ".jpg", ".jpeg", ".png" }.Contains(f.Extension.ToLowerInvariant()))
                .OrderByDescending(f => f.LastWriteTimeUtc)
                .FirstOrDefault();
            return Task.FromResult(newest == null ? null : new MediaFile(newest.FullName));
        }

        // A white PNG picture of the given size.
        static byte[] BlankPicture(int width, int height)
        {
            var rows = new byte[height * (1 + 3 * width)];
            for (int i = 0; i < rows.Length; i++)
                rows[i] = i % (1 + 3 * width) == 0 ? (byte)0 : (byte)0xFF;
            byte[] compressed;
            using (var buffer = new MemoryStream())
            {
                using (var zlib = new ZLibStream(buffer, CompressionLevel.Optimal))
                    zlib.Write(rows, 0, rows.Length);
                compressed = buffer.ToArray();
            }
            var header = new byte[13];
            WriteBigEndian(header, 0, (uint)width);
            WriteBigEndian(header, 4, (uint)height);
            header[8] = 8;  // bits per sample
            header[9] = 2;  // RGB
            using (var png = new MemoryStream())
            {
                png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
                WriteChunk(png, "IHDR", header);
                WriteChunk(png, "IDAT", compressed);
                WriteChunk(png, "IEND", new byte[0]);
                return png.ToArray();
            }
        }

        static void WriteChunk(Stream png, string type, byte[] data)
        {
            var chunk = new byte[8 + data.Length + 4];
            WriteBigEndian(chunk, 0, (uint)data.Length);
            for (int i = 0; i < 4; i++)
                chunk[4 + i] = (byte)type[i];
            Array.Copy(data, 0, chunk, 8, data.Length);
            WriteBigEndian(chunk, 8 + data.Length, Crc32(chunk, 4, 4 + data.Length));
            png.Write(chunk, 0, chunk.Length);
        }

        static void WriteBigEndian(byte[] buffer, int offset, uint value)
        {
            buffer[offset] = (byte)(value >> 24);
            buffer[offset + 1] = (byte)(value >> 16);
            buffer[offset + 2] = (byte)(value >> 8);
            buffer[offset + 3] = (byte)value;
        }

        static uint Crc32(byte[] data, int offset, int count)
        {
            uint crc = 0xFFFFFFFF;
            for (int i = offset; i < offset + count; i++)
            {
                crc ^= data[i];
                for (int bit = 0; bit < 8; bit++)
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            return ~crc;
        }
    }
}
