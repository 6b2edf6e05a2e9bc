/*
 * Drives Photoshop from .NET through files in the user's isolated storage. Initialize copies the
 * embedded .jsx scripts into the store root. Each Execute call writes the parameters into a file
 * named RootDir, launches the Photoshop executable with -p and ps.jsx, waits until script.notify
 * is deleted, then parses script.result as JSON. RootDir holds one key=value line per parameter,
 * rendered as JavaScript literals by GetRepresentationString, followed by #include lines for the
 * result and notify paths. GetPhotoshopProcessName decides both IsRunning and which executable
 * gets launched.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Microsoft.Win32;
using MELVOLIN.Common;
using MELVOLIN.Common.Extension;
using MELVOLIN.Common.Math;

namespace MELVOLIN.Common.Photoshop.Script
{
    /// <summary>
    /// ScriptProvider
    /// </summary>
    public class ScriptProvider
    {
        #region Constants

        /// <summary>
        /// The result file name.
        /// </summary>
        public const string ResultFileName = "script.result";

        /// <summary>
        /// The notification file name.
        /// </summary>
        public const string NotifyFileName = "script.notify";

        /// <summary>
        /// The capture file name.
        /// </summary>
        public const string CaptureFileName = "script.capture";

        #endregion

        #region Public Properties

        /// <summary>
        /// IsRunning
        /// </summary>
        public static bool IsRunning
        {
            get
            {
                // On Windows this is true only when a process named Photoshop exists; on Mac it
                // only needs some entry containing Adobe under /Applications, whether or not
                // anything is running.
                return !string.IsNullOrEmpty(ScriptProvider.GetPhotoshopProcessName());
            }
        }

        /// <summary>
        /// IsInstalled
        /// </summary>
        public static bool IsInstalled
        {
            get
            {
                if (Platform.RunningPlatform == PlatformType.Mac)
                {
                    // We assume all mac users has installed the adobe software everywhere.
                    return true;
                }

                // On Windows, installation is judged from HKEY_CLASSES_ROOT: any subkey whose name
                // begins with PhotoshopScriptFile counts, whatever follows the prefix.
                using (var root = Registry.ClassesRoot)
                {
                    var keys = root.GetSubKeyNames();

                    return keys.Any(p => p.StartsWith("PhotoshopScriptFile"));
                }
            }
        }

        #endregion

        #region Public Method

        /// <summary>
        /// Execute
        /// </summary>
        /// <param name="method">Method</param>
        /// <param name="isSeparately">isSeparately</param>
        /// <param name="waterMark">WaterMark</param>
        /// <param name="unit">Unit</param>
        /// <returns>ScriptResult</returns>
        public static ScriptResult Execute(ScriptMethodType method, bool isSeparately, string waterMark, UnitType unit)
        {
            // The unit enum is passed as its member name, so GetRepresentationString emits it as a
            // quoted string, while isSeparately becomes the bare literal true or false.
            var parameters = new Dictionary<string, object>
            {
                { "isSeparately", isSeparately },
                { "waterMark", waterMark },
                { "unit", unit.ToString() }
            };

            return ScriptProvider.Execute(method, parameters);
        }

        /// <summary>
        /// Execute
        /// </summary>
        /// <param name="method">Method</param>
        /// <param name="isSeparately">isSeparately</param>
        /// <param name="color">Color</param>
        /// <param name="waterMark">WaterMark</param>
        /// <param name="unit">Unit</param>
        /// <returns>ScriptResult</returns>
        public static ScriptResult Execute(ScriptMethodType method, bool isSeparately, Color color, string waterMark, UnitType unit)
        {
            // The color becomes the script expression new RGBColor(r, g, b); its alpha channel is
            // not sent.
            var parameters = new Dictionary<string, object>
            {
                { "isSeparately", isSeparately },
                { "color", color },
                { "waterMark", waterMark },
                { "unit", unit.ToString() }
            };

            return ScriptProvider.Execute(method, parameters);
        }

        /// <summary>
        /// ExecuteCapture
        /// </summary>
        /// <returns>Byte[]</returns>
        public static byte[] ExecuteCapture()
        {
            // Send Photoshop copy current composite image.
            string captureFile;

            // The capture path sits in the same store root as the other script files; on Windows
            // its backslashes become forward slashes, the same form NotifyText uses for the result
            // and notify paths.
            using (IsolatedStorageFile isoStore = IsolatedStorageFile.GetUserStoreForDomain())
            {
                var rootDir = isoStore.GetRootDir();
                if (Platform.RunningPlatform == PlatformType.Mac)
                {
                    captureFile = Path.GetFullPath(rootDir + "/" + ScriptProvider.CaptureFileName);
                }
                else
                {
                    captureFile = Path.GetFullPath(rootDir + @"\" + ScriptProvider.CaptureFileName).Replace("\\", "/");
                }
            }

            // A capture left by an earlier run is removed first so that it cannot be read back as
            // this run's image.
            if (File.Exists(captureFile))
            {
                File.Delete(captureFile);
            }

            var parameters = new Dictionary<string, object>
            {
                { "captureFilePath", captureFile }
            };

            var result = ScriptProvider.Execute(ScriptMethodType.Capture, parameters);
            // Any failure, including Photoshop not running, yields an empty array rather than
            // null.
            if (!result.Success)
            {
                return new byte[] { };
            }

            // If the script reports success without writing the file, ReadAllBytes throws
            // FileNotFoundException to the caller.
            return File.ReadAllBytes(captureFile);
        }

        /// <summary>
        /// Execute simple script file.<br/>
        /// Don't use result and notification in terms of this method.<br/>
        /// If you want to use result and notification, please see Execute method that have two parameters.
        /// </summary>
        /// <param name="scriptFilePath">The script file path.
        /// The file extension type is .jsx file for windows.
        /// The file extension type is .scpt file for mac.
        /// </param>
        public static void Execute(string scriptFilePath)
        {
            // Unlike the dictionary overload, this one throws when Photoshop is not running
            // instead of returning a failed result.
            if (!IsRunning)
            {
                throw new InvalidOperationException("Photoshop is not running.");
            }

            var psProcessName = GetPhotoshopProcessName();

            if (Platform.RunningPlatform == PlatformType.Mac)
            {
                // Asynchronous.
                ThreadPool.QueueUserWorkItem(o =>
                {
                    try
                    {
                        // The call returns at once; the worker waits up to 20 seconds and swallows
                        // every exception, so launch errors never reach the caller.
                        var process = new Process();
                        process.StartInfo.Arguments = string.Format("-p{0}", scriptFilePath);
                        process.StartInfo.FileName = psProcessName;
                        process.Start();
                        process.WaitForExit(20000);
                    }
                    catch (Exception)
                    {
                    }
                });
            }
            else
            {
                // On Windows the process is started and this method returns without waiting for it
                // to finish.
                var process = new Process();
                process.StartInfo.Arguments = string.Format("-p{0}\"", scriptFilePath);
                process.StartInfo.FileName = psProcessName;
                process.Start();
            }
        }

        /// <summary>
        /// Execute the Photoshop script.
        /// </summary>
        /// <param name="method">The method type.</param>
        /// <param name="parameters">The arguments for specified method.</param>
        /// <returns>The result of specified method.</returns>
        public static ScriptResult Execute(ScriptMethodType method, Dictionary<string, object> parameters = null)
        {
            // This overload reports problems through ScriptResult instead of throwing; only the
            // final Parse call lies outside the try block.
            if (!IsRunning)
            {
                return new ScriptResult(false, string.Empty, "Photoshop is not running.");
            }

            string output = string.Empty;

            try
            {
                // A null dictionary is replaced. A supplied one is changed in place, because the
                // method key is written into the caller's own dictionary, overwriting any entry
                // already named method.
                if (parameters == null)
                {
                    parameters = new Dictionary<string, object>();
                }

                // ScriptMethodType matches none of the typed cases in GetRepresentationString, so
                // it falls back to its quoted name; for example ScriptMethodType.Capture becomes
                // the line method="Capture".
                parameters["method"] = method;

                var arguments = GetParameterString(parameters);

                // Send the script file to Photoshop.
                var psProcessName = ScriptProvider.GetPhotoshopProcessName();
                // NotifyText must run before the watcher is created and before the launch. It
                // recreates script.notify, whose deletion this call waits for, and returns the
                // directory the watcher observes.
                var rootDir = NotifyText(arguments);

                using (var watcher = new FileSystemWatcher(rootDir, ScriptProvider.NotifyFileName))
                {
                    // Execute script by Photoshop.
                    if (Platform.RunningPlatform == PlatformType.Mac)
                    {
                        // Asynchronous.
                        ThreadPool.QueueUserWorkItem(o =>
                        {
                            try
                            {
                                // The worker waits up to 10 seconds and ignores failures;
                                // completion is detected only through the watcher below.
                                var process = new Process();
                                // The launched script is the dispatcher ps.jsx that Initialize
                                // copied into the store root.
                                process.StartInfo.Arguments = string.Format("-p{0}", rootDir + @"/ps.jsx");
                                process.StartInfo.FileName = psProcessName;
                                process.Start();

                                process.WaitForExit(10000);
                            }
                            catch (Exception)
                            {
                            }
                        });
                    }
                    else
                    {
                        var process = new Process();
                        process.StartInfo.Arguments = string.Format("-p{0}", rootDir + @"\ps.jsx");
                        process.StartInfo.FileName = psProcessName;
                        process.Start();
                    }

                    watcher.EnableRaisingEvents = true;
                    // Waits at most 60 seconds for script.notify to be deleted; the
                    // TimeoutException thrown here is caught below and turned into a failed result
                    // carrying its message.
                    if (watcher.WaitForChanged(WatcherChangeTypes.Deleted, 60 * 1000).TimedOut)
                    {
                        throw new TimeoutException();
                    }

                    // The result file is read only after the notification file is gone; on Mac
                    // rootDir already ends in a slash, which Path.Combine accepts.
                    output = File.ReadAllText(Path.Combine(rootDir, ScriptProvider.ResultFileName));
                }
            }
            catch (Exception e)
            {
                return new ScriptResult(false, string.Empty, e.Message);
            }

            // Malformed or empty JSON in the result file makes Parse throw to the caller rather
            // than return a failed result.
            return ScriptResult.Parse(output);
        }

        /// <summary>
        /// Get parameter string.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        /// <returns>The string for passing parameter.</returns>
        public static string GetParameterString(Dictionary<string, object> parameters)
        {
            // Produces one key=value line per pair in the dictionary's enumeration order; for
            // example a true isSeparately and a waterMark of abc give the lines isSeparately=true
            // and waterMark="abc".
            var result = new StringBuilder();

            foreach (var pair in parameters)
            {
                string formattedValue = GetRepresentationString(pair.Value);
                if (formattedValue == null)
                {
                    continue;
                }

                result.AppendLine("{0}={1}", pair.Key, formattedValue);
            }

            return result.ToString();
        }

        /// <summary>
        /// Convert the parameter object to javascript represent object.
        /// </summary>
        /// <param name="value">The parameter value.</param>
        /// <returns>The represent string.</returns>
        private static string GetRepresentationString(object value)
        {
            if (value == null)
            {
                // A null value becomes the script literal null, so the pair is still written.
                return "null";
            }

            if (value is bool)
            {
                return ((bool)value).ToString().ToLower();
            }

            if (value is Color)
            {
                var color = (Color)value;
                return string.Format("new RGBColor({0}, {1}, {2})", color.R, color.G, color.B);
            }

            if (value is string)
            {
                // Backslashes are doubled first so the backslashes added by the later replacements
                // are not doubled again; for example C:\a"b becomes "C:\\a\"b" once wrapped in
                // quotes.
                var escaped = value.ToString()
                    .Replace(@"\", @"\\")
                    .Replace(@"""", @"\""")
                    .Replace("\r", @"\r")
                    .Replace("\n", @"\n");
                return @"""" + escaped + @"""";
            }

            if (value is int || value is float || value is double)
            {
                // These three numeric types use ToString with the current culture; other numeric
                // types such as long or decimal reach the quoted fallback at the end.
                return value.ToString();
            }

            if (value is Array)
            {
                var array = (Array)value;
                var sb = new StringBuilder();

                sb.Append('[');
                // Elements are rendered recursively, each followed by a comma, so an int array {1,
                // 2} becomes [1,2,].
                foreach (var item in array)
                {
                    sb.Append(GetRepresentationString(item) + ",");
                }

                sb.Append(']');
                return sb.ToString();
            }

            // Any remaining type, enums included, is wrapped in quotes using its ToString.
            return @"""" + value + @"""";
        }

        /// <summary>
        /// Find the Photoshop process name that installed in your system.
        /// </summary>
        /// <returns>The Photoshop process name.</returns>
        public static string GetPhotoshopProcessName()
        {
            // Any exception, on either platform, is swallowed and yields null, which IsRunning
            // treats as not running.
            try
            {
                if (Platform.RunningPlatform == PlatformType.Mac)
                {
                    // On Mac the name is the output of listing /Applications filtered for Adobe;
                    // once newlines are removed, several matching entries are joined into one
                    // string.
                    var result = CommandLineHelper.Execute(@"/bin/sh", "-c \"ls /Applications | grep Adobe\"");

                    // Remove a break row.
                    result = result.Replace("\n", string.Empty);

                    return result;
                }

                // Check Whether Photoshop is running.
                var process = Process.GetProcessesByName("Photoshop").First();
                return process.GetProcessFileName();
            }
            catch (Exception)
            {
            }

            return null;
        }

        /// <summary>
        /// Notify the script to specified file path.
        /// </summary>
        /// <param name="parameters">The content of specified file path.</param>
        /// <returns>The root directory for all special files for scripting.</returns>
        private static string NotifyText(string parameters)
        {
            using (var isoStore = IsolatedStorageFile.GetUserStoreForDomain())
            {
                // Initialize base file.
                var rootDir = isoStore.GetRootDir();

                // RootDir is deleted first because OpenFile with FileMode.CreateNew throws when
                // the file already exists.
                if (isoStore.FileExists("RootDir"))
                {
                    isoStore.DeleteFile("RootDir");
                }

                using (var stream = isoStore.OpenFile(@"RootDir", FileMode.CreateNew))
                {
                    string resultPath;
                    string notifyPath;

                    if (Platform.RunningPlatform == PlatformType.Mac)
                    {
                        // The Mac root gains a trailing slash here, and that slash-terminated
                        // value is what NotifyText returns.
                        rootDir += "/";
                        resultPath = Path.GetFullPath(rootDir + ScriptProvider.ResultFileName);
                        notifyPath = Path.GetFullPath(rootDir + ScriptProvider.NotifyFileName);
                    }
                    else
                    {
                        resultPath = Path.GetFullPath(rootDir + @"\" + ScriptProvider.ResultFileName).Replace("\\", "/");
                        notifyPath = Path.GetFullPath(rootDir + @"\" + ScriptProvider.NotifyFileName).Replace("\\", "/");
                    }

                    // Clear notification file.
                    if (isoStore.FileExists(ScriptProvider.NotifyFileName))
                    {
                        // Recreating script.notify empty on every call gives Execute a fresh file
                        // whose deletion marks the end of this run.
                        isoStore.DeleteFile(ScriptProvider.NotifyFileName);
                    }

                    // Create the notification file.
                    using (isoStore.OpenFile(ScriptProvider.NotifyFileName, FileMode.CreateNew))
                    {
                    }

                    // Output the parameters and path.
                    var paramBuilder = new StringBuilder();
                    // The file holds the parameter lines first, then two #include lines with the
                    // absolute result and notify paths, each path in double quotes.
                    paramBuilder.AppendLine(parameters);
                    paramBuilder.AppendLine(string.Format(@"#include ""{0}""", resultPath));
                    paramBuilder.AppendLine(string.Format(@"#include ""{0}""", notifyPath));
                    parameters = paramBuilder.ToString();

                    // Encoding.UTF8.GetBytes adds no byte order mark, so the file starts directly
                    // with the first parameter line.
                    var content = Encoding.UTF8.GetBytes(parameters);
                    stream.Write(content, 0, content.Length);
                }

                return rootDir;
            }
        }

        /// <summary>
        /// Initialize the scripts for Photoshop.
        /// </summary>
        public static void Initialize()
        {
            // Copy file in userstore from embedded resource.
            using (IsolatedStorageFile isoStore = IsolatedStorageFile.GetUserStoreForDomain())
            {
                // Initialize setting base file.
                isoStore.GetFileNames("*.script").ForEach(f =>
                {
                    // Only files matching *.script are removed; .jsx files copied earlier stay in
                    // the store.
                    isoStore.DeleteFile(f);
                });

                var executingAssembly = Assembly.GetExecutingAssembly();
                var resNames = executingAssembly.GetManifestResourceNames();

                // This throws only when the assembly has no manifest resources at all; resources
                // without a .jsx name pass silently and copy nothing.
                if (resNames.Length == 0)
                {
                    throw new InvalidOperationException("No valid jsx files.");
                }

                // The extension test ignores case because the name is lowered before EndsWith.
                foreach (var resName in resNames.Where(r => r.ToLower().EndsWith(".jsx")))
                {
                    // Remove special header of the filename.
                    var file = resName.Substring(32);
                    // A resource name shorter than 32 characters makes the Substring above throw;
                    // the resource stream opened here is disposed whether or not the file is
                    // copied.
                    using (var sourceStream = executingAssembly.GetManifestResourceStream(resName))
                    {
                        // Check Existance.
                        if (isoStore.FileExists(file))
                        {
                            // An existing copy is kept, so a newer embedded script does not
                            // replace a file already in the store.
                            continue;
                        }

                        using (var destinationStream = isoStore.OpenFile(file, FileMode.CreateNew, FileAccess.Write))
                        {
                            destinationStream.Write(sourceStream, 40960);
                        }
                    }
                }
            }
        }

        #endregion
    }
}
