// Stand-in for MsiExtractor.exe, the extractor the add-in starts from its own folder
// (Controllers/MsiAppInstaller.cs). Arguments are pairs "package" "target folder"; each package here
// is a ZIP file, whatever its name (".msi" included). Each is extracted into its folder, which is
// created when missing; existing files are overwritten. Exit code 0 when every pair was extracted,
// 1 when any failed (missing or unreadable package, an entry outside its folder, an odd last
// argument, or no arguments); the other pairs are still tried and each failure goes to stderr.
using System;
using System.IO;
using System.IO.Compression;

namespace MsiExtractor
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.Error.WriteLine("Usage: MsiExtractor \"package\" \"target folder\" [\"package\" \"target folder\" ...]");
                return 1;
            }

            bool failed = false;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                try
                {
                    Extract(args[i], args[i + 1]);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("Could not extract \"" + args[i] + "\" into \"" + args[i + 1] + "\": " + e.Message);
                    failed = true;
                }
            }
            if (args.Length % 2 != 0)
            {
                Console.Error.WriteLine("The last argument \"" + args[args.Length - 1] + "\" has no target folder; arguments must come in pairs \"package\" \"target folder\".");
                failed = true;
            }
            return failed ? 1 : 0;
        }

        /// <summary>
        /// Every entry is checked to stay inside the target folder before anything is written, so
        /// a refused package leaves no files behind.
        /// </summary>
        private static void Extract(string package, string targetFolder)
        {
            if (!File.Exists(package))
            {
                throw new FileNotFoundException("The package was not found.", package);
            }

            string root = Path.GetFullPath(targetFolder);
            string rootWithSeparator = root.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;

            using (ZipArchive archive = ZipFile.OpenRead(package))
            {
                string[] destinations = new string[archive.Entries.Count];
                for (int i = 0; i < archive.Entries.Count; i++)
                {
                    ZipArchiveEntry entry = archive.Entries[i];
                    // Entry names may use either separator.
                    string relative = entry.FullName.Replace('\\', '/').Replace('/', Path.DirectorySeparatorChar);
                    string destination = Path.GetFullPath(Path.Combine(root, relative));
                    string destinationWithSeparator = destination.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                    if (!destinationWithSeparator.StartsWith(rootWithSeparator, StringComparison.OrdinalIgnoreCase))
                    {
                        throw new InvalidDataException("The entry \"" + entry.FullName + "\" would be written outside the target folder.");
                    }
                    destinations[i] = destination;
                }

                Directory.CreateDirectory(root);
                for (int i = 0; i < archive.Entries.Count; i++)
                {
                    ZipArchiveEntry entry = archive.Entries[i];
                    if (entry.FullName.EndsWith("/") || entry.FullName.EndsWith("\\"))
                    {
                        Directory.CreateDirectory(destinations[i]);
                    }
                    else
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(destinations[i]));
                        entry.ExtractToFile(destinations[i], true);
                    }
                }
            }
        }
    }
}
