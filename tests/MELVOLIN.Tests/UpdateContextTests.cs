/*
 * Tests the updater end to end against a local update server that serves the latest folder. Each
 * test gets a fresh temporary tree. There latest holds a.dll and sub/b.dll, install holds a
 * matching a.dll plus local.txt, and install becomes the current directory. StartServer routes
 * every web request through a proxy on the server's port, so the updater needs no other address.
 * The tests cover finding differences and downloading changed and missing files. They also cover
 * failing on a missing download or an install error with replaced files restored, and rejecting a
 * file name that leads out of the install folder.
 */
extern alias Updater;

using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using Updater::MELVOLIN.Common.Update;
using Xunit;

namespace MELVOLIN.Tests
{
    /// <summary>
    /// The updater works in the current directory and reaches the update service through the
    /// default proxy, which these tests point at a server on this machine.
    /// </summary>
    public class UpdateContextTests : IDisposable
    {
        /// <summary>
        /// A new GUID per test instance keeps each test's tree apart, and Dispose deletes it.
        /// </summary>
        private readonly string _root = Path.Combine(Path.GetTempPath(), "update-" + Guid.NewGuid());
        private readonly string _latest;
        private readonly string _install;
        /// <summary>
        /// The current directory and the default proxy belong to the whole process, so they are
        /// saved here and put back in Dispose.
        /// </summary>
        private readonly string _directory = Environment.CurrentDirectory;
        private readonly IWebProxy _proxy = WebRequest.DefaultWebProxy;

        public UpdateContextTests()
        {
            _latest = Directory.CreateDirectory(Path.Combine(_root, "latest")).FullName;
            _install = Directory.CreateDirectory(Path.Combine(_root, "install")).FullName;
            Directory.CreateDirectory(Path.Combine(_latest, "sub"));
            File.WriteAllText(Path.Combine(_latest, "a.dll"), "new a");
            File.WriteAllText(Path.Combine(_latest, "sub", "b.dll"), "b");
            File.WriteAllText(Path.Combine(_install, "a.dll"), "new a");
            File.WriteAllText(Path.Combine(_install, "local.txt"), "kept");
            Environment.CurrentDirectory = _install;
        }

        public void Dispose()
        {
            Environment.CurrentDirectory = _directory;
            WebRequest.DefaultWebProxy = _proxy;
            Directory.Delete(_root, true);
        }

        private UpdateServer.UpdateServer StartServer()
        {
            var port = TestServer.FreePort();
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + port);
            // The server serves files from latest. Disposing it in a using block ends the service,
            // which the last check of the first test needs.
            return new UpdateServer.UpdateServer(port, _latest, string.Empty);
        }

        [Fact]
        public void CheckForUpdateTellsWhetherAFileDiffers()
        {
            using (StartServer())
            {
                // sub/b.dll is missing from install, so an update is found. Once it is written,
                // every file matches.
                Assert.True(UpdateContext.CheckForUpdate(3, 1));

                Directory.CreateDirectory(Path.Combine(_install, "sub"));
                File.WriteAllText(Path.Combine(_install, "sub", "b.dll"), "b");
                Assert.False(UpdateContext.CheckForUpdate(3, 1));
            }
            // With the server gone, the check answers false instead of throwing.
            Assert.False(UpdateContext.CheckForUpdate(3, 1));
        }

        [Fact]
        public void StartDownloadsChangedAndMissingFilesAndRemovesItsFolders()
        {
            // a.dll now differs and sub/b.dll is missing, so both must be fetched. local.txt is
            // not in latest and must be left alone.
            File.WriteAllText(Path.Combine(_install, "a.dll"), "old a");
            var context = new UpdateContext("AssistorPS", 3, 1);
            var states = new List<string>();
            var succeeded = false;
            context.StateChanged += states.Add;
            context.Success += (s, e) => succeeded = true;

            using (StartServer())
            {
                // Start works from the update information, so that must be downloaded first.
                context.DownloadUpdateInformations();
                context.Start();
            }

            Assert.True(succeeded);
            Assert.Equal("Complete Update", states[states.Count - 1]);
            Assert.Equal("new a", File.ReadAllText(Path.Combine(_install, "a.dll")));
            Assert.Equal("b", File.ReadAllText(Path.Combine(_install, "sub", "b.dll")));
            Assert.Equal("kept", File.ReadAllText(Path.Combine(_install, "local.txt")));
            Assert.False(Directory.Exists(context.TempDownloadDirectory));
            Assert.False(Directory.Exists(context.TempBackupDirectory));
        }

        [Fact]
        public void AFileThatCannotBeDownloadedFailsTheUpdate()
        {
            var context = new UpdateContext("AssistorPS", 3, 1);
            var failed = false;
            context.Fail += (s, e) => failed = true;

            using (StartServer())
            {
                context.DownloadUpdateInformations();
                // Deleting b.dll after the information was read keeps it in the list but makes its
                // download fail.
                File.Delete(Path.Combine(_latest, "sub", "b.dll"));
                context.Start();
            }

            Assert.True(failed);
            Assert.False(File.Exists(Path.Combine(_install, "sub", "b.dll")));
        }

        [Fact]
        public void AFileThatCannotBeInstalledRestoresTheReplacedFilesAndFailsTheUpdate()
        {
            File.WriteAllText(Path.Combine(_install, "a.dll"), "old a");
            // A plain file named sub keeps the sub folder from being created, so installing b.dll
            // fails after a.dll may already have been replaced.
            File.WriteAllText(Path.Combine(_install, "sub"), "a file where the update needs a folder");
            var context = new UpdateContext("AssistorPS", 3, 1);
            var failed = false;
            context.Fail += (s, e) => failed = true;

            using (StartServer())
            {
                context.DownloadUpdateInformations();
                context.Start();
            }

            Assert.True(failed);
            // The replaced a.dll must be restored from the backup.
            Assert.Equal("old a", File.ReadAllText(Path.Combine(_install, "a.dll")));
        }

        [Fact]
        public void AFileNameOutsideTheInstallFolderFailsTheUpdate()
        {
            var context = new UpdateContext("AssistorPS", 3, 1);
            var states = new List<string>();
            var failed = false;
            context.StateChanged += states.Add;
            context.Fail += (s, e) => failed = true;

            // TestServer answers the single information request with one item whose name climbs
            // two levels up. The proxy is set inside the call, because only there is the server's
            // URL known. Start runs after the server has closed, and it must fail with the bad
            // name as its last state and write nothing into the temporary root.
            TestServer.Serve(request => "{\"DownloadUrl\":\"http://service.updates.example\",\"BaseDirectory\":\"/files\",\"Items\":[{\"FileName\":\"/../../escaped.dll\",\"MD5\":\"x\",\"Length\":1}]}",
                url =>
                {
                    WebRequest.DefaultWebProxy = new WebProxy(url);
                    context.DownloadUpdateInformations();
                });
            context.Start();

            Assert.True(failed);
            Assert.Equal("Invalid file name: /../../escaped.dll", states[states.Count - 1]);
            Assert.False(File.Exists(Path.Combine(_root, "escaped.dll")));
        }
    }
}
