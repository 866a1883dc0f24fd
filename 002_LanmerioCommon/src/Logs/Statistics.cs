/*
 * Builds a text report of disk usage under the app data directory: one line per file, a subtotal
 * per directory that includes its subdirectories, and a grand total. The walk is recursive and
 * depth-first, so a directory's subtotal follows the lines for its contents.
 */
using AsyncAwaitBestPractices;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Networking;
using Microsoft.Maui.Storage;
using System.IO;
using System.Text;

namespace Lanmerio.Common.Logs
{
    static class Statistics              
    {
        const double ONE_MEGABYTE = 1024 * 1024;

        public static string CollectAppDirectoryStatistics()
        {
            var output = new StringBuilder();

            var appDataDirectory = FileSystem.AppDataDirectory;
            var size = CollectStatisticsForDirectory(appDataDirectory, new DirectoryInfo(appDataDirectory), output);

            AppendSizeInfo("total: ", size, output);

            return output.ToString();
        }

        /// <summary>
        /// Returns the bytes under this directory; subdirectories are summed before its own files.
        /// </summary>
        static long CollectStatisticsForDirectory(string directoryPath, DirectoryInfo directory, StringBuilder output)
        {
            long size = 0;

            foreach (var subDirectory in directory.GetDirectories())
            {
                size += CollectStatisticsForDirectory(Path.Combine(directoryPath, subDirectory.Name), subDirectory, output);
            }

            foreach (var file in directory.GetFiles())
            {
                size += CollectStatisticsForFile(directoryPath, file, output);
            }

            AppendSizeInfo($"subtotal for directory [{directoryPath}]: ", size, output);
            output.AppendLine();

            return size;
        }

        static long CollectStatisticsForFile(string directoryPath, FileInfo file, StringBuilder output)
        {
            AppendSizeInfo(Path.Combine(directoryPath, file.Name) + ": ", file.Length, output);

            return file.Length;
        }

        /// <summary>
        /// Prints megabytes to two decimals next to the exact byte count.
        /// </summary>
        static void AppendSizeInfo(string prefix, long size, StringBuilder output)
        {
            output.AppendLine($"{prefix}{size / ONE_MEGABYTE:F2} MB == {size} bytes");
        }

    }
}
