// Stand-in for Xamarin.Essentials (not served by any registry here): only what the app's files use.
// The host (the phone stand-in) calls Platform.Init with the app's assembly, as MainActivity does,
// and sets the phone's network.
using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Platform
    {
        internal static Assembly Aplicativo;

        public static void Init(Assembly aplicativo)
        {
            Aplicativo = aplicativo;
        }
    }

    public static class VersionTracking
    {
        // The app's version as its build sets it.
        public static string CurrentVersion
        {
            get { return Platform.Aplicativo?.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion; }
        }
    }

    public enum NetworkAccess
    {
        Local = 2,
        Internet = 4
    }

    public static class Connectivity
    {
        // The restaurant's network, with no internet, until the host says otherwise.
        public static NetworkAccess NetworkAccess { get; set; } = NetworkAccess.Local;
    }

    public static class FileSystem
    {
        public static string CacheDirectory
        {
            get
            {
                return Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "cache")).FullName;
            }
        }
    }

    public class ReadOnlyFile
    {
        public ReadOnlyFile(string fullPath)
        {
            FullPath = fullPath;
        }

        public string FullPath { get; }
    }

    public class OpenFileRequest
    {
        public ReadOnlyFile File { get; set; }
    }

    public static class Launcher
    {
        // The phone hands the file to its installer; here the console says so.
        public static Task OpenAsync(OpenFileRequest request)
        {
            Console.WriteLine($"[instalador] {request.File.FullPath} ({new FileInfo(request.File.FullPath).Length} bytes)");
            return Task.CompletedTask;
        }
    }
}
