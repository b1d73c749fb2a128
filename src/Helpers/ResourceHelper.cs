using Installer.Constants;
using Installer.Enums;
using System.IO;
using System.Reflection;

namespace Installer.Helpers
{
    /// <summary>
    /// Reads the files embedded in the exe: the installer's own data, and an embedded installer's payload.
    /// </summary>
    public static class ResourceHelper
    {
        public const string FrameworkZipResourceName = FileNames.FrameworkZip;
        public const string RedistributablesZipResourceName = FileNames.RedistributablesZip;
        public const string DataZipResourceName = FileNames.DataZip;

        private static readonly string[] _textResourceNames = { FileNames.AppInstallInfoXml, FileNames.InstallerInfoXml, FileNames.DescriptionTxt };

        /// <summary>
        /// Returns the embedded resource's stream, or null when the exe does not hold it.
        /// </summary>
        public static Stream GetEmbeddedResourceStream(string name)
        {
            return Assembly.GetExecutingAssembly().GetManifestResourceStream(name);
        }

        public static bool TryGetEmbeddedResourceLength(string name, out long length)
        {
            using (var stream = GetEmbeddedResourceStream(name))
            {
                length = stream?.Length ?? 0;
                return stream != null;
            }
        }

        /// <summary>
        /// Writes AppInstallInfo.xml, InstallerInfo.xml and Description.txt into the folder.
        /// </summary>
        public static void ExportEmbeddedTextResources(string folder)
        {
            foreach (var name in _textResourceNames)
            {
                Export(name, Path.Combine(folder, name));
            }
        }

        public static bool ExportEmbeddedResource(ExternalFilesEnum fileId, string folder)
        {
            string path = ExternalFileInfo.GetFilePath(folder, fileId);
            return Export(Path.GetFileName(path), path);
        }

        private static bool Export(string name, string path)
        {
            using (var stream = GetEmbeddedResourceStream(name))
            {
                if (stream == null)
                {
                    return false;
                }

                Directory.CreateDirectory(Path.GetDirectoryName(path));
                using (var file = File.Create(path))
                {
                    stream.CopyTo(file);
                }
                return true;
            }
        }
    }
}
