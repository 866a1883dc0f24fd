// Stand-in for Microsoft.Maui.Essentials (its plain net10.0 build throws for device APIs): FileSystem.
using System;
using System.IO;

namespace Microsoft.Maui.Storage
{
    public static class FileSystem
    {
        /// <summary>The app's private data folder: $LANMERIO_DATA_DIR when set, else
        /// LocalApplicationData/Lanmerio. Created on first use.</summary>
        public static string AppDataDirectory
        {
            get
            {
                var directory = Environment.GetEnvironmentVariable("LANMERIO_DATA_DIR");
                if (string.IsNullOrEmpty(directory))
                    directory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Lanmerio");
                Directory.CreateDirectory(directory);
                return directory;
            }
        }
    }
}
