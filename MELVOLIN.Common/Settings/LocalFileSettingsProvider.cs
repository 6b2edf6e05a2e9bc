/*
 * Keeps each settings class in its own file under the user's isolated-storage root, in a folder
 * named after the application domain.
 */
using System.IO;
using System.IO.IsolatedStorage;
using MELVOLIN.Common.Extension;

namespace MELVOLIN.Common.Settings
{
    public class LocalFileSettingsProvider : StreamSettingsProvider
    {
        /// <summary>
        /// Shared by all instances and computed once per process.
        /// </summary>
        private static string _rootDir;

        public LocalFileSettingsProvider()
        {
        }

        private static string GetRootDir()
        {
            if (string.IsNullOrEmpty(_rootDir))
            {
                // The store is opened only to read its root path and is disposed straight away.
                using (IsolatedStorageFile isolatedStorageFile = IsolatedStorageFile.GetUserStoreForDomain())
                {
                    _rootDir = isolatedStorageFile.GetRootDir();
                }
            }
            return _rootDir;
        }

        private static string GetFilename(SettingsBase settings)
        {
            // For a settings type App.UserSettings in domain App.exe this gives
            // <root>/App.exe/App.UserSettings.settings.
            return $"{GetRootDir()}/{System.AppDomain.CurrentDomain.FriendlyName}/{settings.GetType().FullName}.settings";
        }

        protected override Stream OpenStream(SettingsBase settings)
        {
            // OpenOrCreate lets the first Load read an empty file in a folder made here.
            var filename = GetFilename(settings);
            // CreateDirectory does nothing when the folder already exists, so it can run on every
            // open.
            Directory.CreateDirectory(Path.GetDirectoryName(filename));
            return File.Open(filename, FileMode.OpenOrCreate);
        }
    }
}
