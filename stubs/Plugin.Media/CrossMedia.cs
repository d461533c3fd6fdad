// Stand-in for Plugin.Media (not served by any registry here): the camera asks on the console for the path of
// an image and stores a copy of it as the new picture under Documents/<Directory>/<Name>; an empty line cancels.
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static IMedia Current { get; } = new ConsoleMedia();
    }

    internal class ConsoleMedia : IMedia
    {
        /// <summary>
        /// Fixed at true in this stub; the plugin reports whether the device actually has a camera.
        /// </summary>
        public bool IsCameraAvailable => true;

        public bool IsTakePhotoSupported => true;

        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
        {
            Console.WriteLine($"Camera ({options.DefaultCamera}): path of the picture to take (empty line cancels)?");
            var source = Console.ReadLine()?.Trim().Trim('"');
            if (string.IsNullOrEmpty(source))
            {
                return Task.FromResult<MediaFile>(null);
            }
            if (!File.Exists(source))
            {
                throw new FileNotFoundException("No picture at " + source, source);
            }
            // SaveToAlbum is ignored here and the copy goes only under Documents, whereas the
            // plugin also saves to the public album when it is true.
            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), options.Directory ?? "");
            Directory.CreateDirectory(folder);
            var name = string.IsNullOrEmpty(options.Name) ? "IMG_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + Path.GetExtension(source) : options.Name;
            var target = Path.Combine(folder, name);
            for (int i = 1; File.Exists(target); i++)
            {
                target = Path.Combine(folder, Path.GetFileNameWithoutExtension(name) + "_" + i + Path.GetExtension(name));
            }
            File.Copy(source, target);
            return Task.FromResult(new MediaFile(target));
        }
    }
}

namespace Plugin.Media.Abstractions
{
    public interface IMedia
    {
        bool IsCameraAvailable { get; }

        bool IsTakePhotoSupported { get; }

        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);
    }

    public enum CameraDevice
    {
        Rear,
        Front
    }

    public class StoreCameraMediaOptions
    {
        public CameraDevice DefaultCamera { get; set; }

        public string Directory { get; set; }

        public string Name { get; set; }

        public bool SaveToAlbum { get; set; }
    }

    public class MediaFile : IDisposable
    {
        public MediaFile(string path) => Path = path;

        public string Path { get; }

        public Stream GetStream() => File.OpenRead(Path);

        public void Dispose()
        {
        }
    }
}
