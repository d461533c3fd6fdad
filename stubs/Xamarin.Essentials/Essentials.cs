// Stand-in for Xamarin.Essentials (its netstandard build throws for every device call): Connectivity, the photo and
// file pickers (they ask on the console for a path; an empty line or a missing file gives null) and Platform.
// Connectivity.NetworkAccess is Internet unless the environment variable NETWORK_ACCESS names another value (e.g. None).
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum NetworkAccess
    {
        Unknown,
        None,
        Local,
        ConstrainedInternet,
        Internet
    }

    public static class Connectivity
    {
        public static NetworkAccess NetworkAccess =>
            Enum.TryParse(Environment.GetEnvironmentVariable("NETWORK_ACCESS"), true, out NetworkAccess access) ? access : NetworkAccess.Internet;
    }

    public static class Platform
    {
        internal static object CurrentActivity { get; private set; }

        public static void Init(object activity, object bundle) => CurrentActivity = activity;

        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, object grantResults)
        {
        }
    }

    public sealed class DevicePlatform
    {
        private readonly string name;

        private DevicePlatform(string name) => this.name = name;

        public static DevicePlatform Android { get; } = new DevicePlatform("Android");

        public static DevicePlatform iOS { get; } = new DevicePlatform("iOS");

        public override string ToString() => name;
    }

    public class FilePickerFileType
    {
        private readonly IDictionary<DevicePlatform, IEnumerable<string>> fileTypes;

        public FilePickerFileType(IDictionary<DevicePlatform, IEnumerable<string>> fileTypes) => this.fileTypes = fileTypes;

        internal IEnumerable<string> Value => fileTypes.TryGetValue(DevicePlatform.Android, out var types) ? types : new string[0];
    }

    public class PickOptions
    {
        public string PickerTitle { get; set; }

        public FilePickerFileType FileTypes { get; set; }
    }

    public class FileResult
    {
        public FileResult(string fullPath)
        {
            FullPath = fullPath;
            FileName = Path.GetFileName(fullPath);
        }

        public string FullPath { get; }

        public string FileName { get; }
    }

    public static class MediaPicker
    {
        public static Task<FileResult> PickPhotoAsync() => Task.FromResult(ConsolePicker.Pick("Photo picker", null));
    }

    public static class FilePicker
    {
        public static Task<FileResult> PickAsync(PickOptions options = null) => Task.FromResult(ConsolePicker.Pick(options?.PickerTitle ?? "File picker", options?.FileTypes?.Value));
    }

    internal static class ConsolePicker
    {
        public static FileResult Pick(string title, IEnumerable<string> types)
        {
            Console.WriteLine($"{title}: path of the file{(types == null ? "" : " (" + string.Join(", ", types) + ")")} (empty line cancels)?");
            var path = Console.ReadLine()?.Trim().Trim('"');
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
                return null;
            // As on the phone, the app gets a copy in a cache folder, never the picked file itself.
            var copy = Path.Combine(Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "picker", Guid.NewGuid().ToString("N"))).FullName, Path.GetFileName(path));
            File.Copy(path, copy);
            return new FileResult(copy);
        }
    }
}
