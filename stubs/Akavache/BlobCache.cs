// Stand-in for the Akavache package (not served by the registry): the app's caches. Both persist in
// FileSystem.AppDataDirectory's folder ($LANMERIO_DATA_DIR, else LocalApplicationData/Lanmerio), under
// BlobCache/<ApplicationName>/. On a device the secure one is encrypted by the platform; here it is a
// separate file.
using System;
using System.IO;

namespace Akavache
{
    public static class BlobCache
    {
        private static readonly object Sync = new object();
        private static string _applicationName = "Akavache";
        private static IBlobCache _localMachine;
        private static ISecureBlobCache _secure;

        /// <summary>Names the folder of the caches; set it (Registrations.Start does) before first use.</summary>
        public static string ApplicationName
        {
            get => _applicationName;
            set => _applicationName = value ?? throw new ArgumentNullException(nameof(value));
        }

        /// <summary>The persistent cache for plain data.</summary>
        public static IBlobCache LocalMachine
        {
            get
            {
                lock (Sync)
                    return _localMachine ??= new FileBlobCache(Path.Combine(CacheDirectory, "LocalMachine.json"));
            }
        }

        /// <summary>The persistent cache for secrets.</summary>
        public static ISecureBlobCache Secure
        {
            get
            {
                lock (Sync)
                    return _secure ??= new FileBlobCache(Path.Combine(CacheDirectory, "Secure.json"));
            }
        }

        private static string CacheDirectory
        {
            get
            {
                var directory = Environment.GetEnvironmentVariable("LANMERIO_DATA_DIR");
                if (string.IsNullOrEmpty(directory))
                    directory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Lanmerio");
                return Path.Combine(directory, "BlobCache", ApplicationName);
            }
        }
    }

    public static class Registrations
    {
        /// <summary>Readies the caches for the app of that name.</summary>
        public static void Start(string applicationName)
        {
            BlobCache.ApplicationName = applicationName;
        }
    }
}
