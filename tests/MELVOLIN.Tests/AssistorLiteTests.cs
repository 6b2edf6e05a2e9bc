/*
 * Exercises the Lite assistant's parts: license data parsing and validity, settings persistence,
 * log forwarding over HTTP, the compiled startup page and enum display texts. Several tests share
 * process-wide state: a newly constructed settings object reads what earlier instances stored, and
 * constructing a context manager replaces the static current one.
 */
using System.Collections;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Resources;
using MELVOLIN.Assistor.Lite;
using MELVOLIN.Assistor.Lite.Tools;
using MELVOLIN.Common.Framework;
using MELVOLIN.Common.Framework.Service;
using MELVOLIN.Common.Seruciry;
using Xunit;

namespace MELVOLIN.Tests
{
    public class AssistorLiteTests
    {
        [Fact]
        public void UserInfoRefusesMalformedWrongProductAndExpiredData()
        {
            // Both malformed text and too few fields are expected to give null rather than throw.
            Assert.Null(UserInfo.CreateFromlicenseKeyData("not a key"));
            Assert.Null(UserInfo.CreateFromlicenseKeyData(Encrypt.EncodeKeyString(1, "too", "few")));

            var expired = UserInfo.CreateFromlicenseKeyData(Encrypt.EncodeKeyString(1, "user", "", "Name", "mail", "assistor", "5", "key", "01/01/2001", "01/01/2000"));
            Assert.Equal(5, expired.LicenseId);
            Assert.False(expired.IsValid(System.DateTime.Now));

            // This key differs from expired in two fields, the product (other instead of assistor)
            // and the first date (2999 instead of 2001); each change alone is expected to make
            // IsValid false.
            var otherProduct = UserInfo.CreateFromlicenseKeyData(Encrypt.EncodeKeyString(1, "user", "", "Name", "mail", "other", "5", "key", "01/01/2999", "01/01/2000"));
            Assert.False(otherProduct.IsValid(System.DateTime.Now));
        }

        [Fact]
        public void SettingsAreSavedAsSoonAsTheyChange()
        {
            // There is no explicit save call: the next instance must already see these values
            // right after the setters run.
            var settings = new AssistorLiteSettings();
            settings.IsUseDeviceViewer = true;
            settings.DeviceViewerName = "Phone";

            var loaded = new AssistorLiteSettings();
            Assert.True(loaded.IsUseDeviceViewer);
            Assert.Equal("Phone", loaded.DeviceViewerName);

            // Puts the values back so the shared store does not carry them into later runs; the
            // last assert checks that a false is persisted too.
            loaded.IsUseDeviceViewer = false;
            loaded.DeviceViewerName = null;
            Assert.False(new AssistorLiteSettings().IsUseDeviceViewer);
        }

        [Fact]
        public void AppendLogForwardsToTheLogService()
        {
            var manager = new AssistorLiteContextManager();
            // Reads the private _logService field of the LogContext by reflection, so its BaseUrl
            // can point at a local test server.
            var service = (LogService)typeof(MELVOLIN.Assistor.Lite.Services.LogContext)
                .GetField("_logService", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(manager.LogContext);
            // Constructing the manager is enough to make it the current one that GetContextManager
            // returns.
            Assert.Same(manager, ContextManager.GetContextManager<AssistorLiteContextManager>());

            // seen holds the raw request text. The first request that AppendLog causes is expected
            // to be a POST to OPEN_SESSION with a JSON object body.
            var seen = TestServer.Serve(request => "", url =>
            {
                service.BaseUrl = url + "LogService/";
                new object().AppendLog(LogType.Tool, LogSubType.Action_Application, AssistorLogType.Tiler, "comment");
            });

            Assert.StartsWith("POST /LogService/OPEN_SESSION {", seen);
        }

        [Fact]
        public void StartupPageIsCompiledWhereStartupUriFindsIt()
        {
            var assembly = typeof(AssistorLiteContextManager).Assembly;
            // WPF compiles XAML pages into lower-cased .baml entries in the assembly's
            // g.resources, which is why the name checked is mainwindow.baml.
            using (var reader = new ResourceReader(assembly.GetManifestResourceStream("MELVOLIN.Assistor.Lite.g.resources")))
            {
                var names = reader.Cast<DictionaryEntry>().Select(entry => (string)entry.Key).ToList();
                // App.xaml: StartupUri="MainWindow.xaml", resolved against the application root.
                Assert.Contains("mainwindow.baml", names);
            }
        }

        [Fact]
        public void EnumsShowTheirDisplayText()
        {
            // TypeDescriptor finds the converter from the enum types themselves. The expected
            // strings use the DisplayText where it differs from the name (Width & Height, X2), in
            // both directions.
            var converter = TypeDescriptor.GetConverter(typeof(SizeDisplayFormat));
            Assert.Equal("Width & Height", converter.ConvertToString(SizeDisplayFormat.WidthAndHeight));
            Assert.Equal("Width", converter.ConvertToString(SizeDisplayFormat.Width));
            Assert.Equal(SnipsExportScale.Twice, TypeDescriptor.GetConverter(typeof(SnipsExportScale)).ConvertFromString("X2"));
            Assert.Equal(SizeDisplayFormat.Height, converter.ConvertFromString("Height"));
        }
    }
}
