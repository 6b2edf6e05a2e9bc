/*
 * Startup step that reads an updater executable embedded as a manifest resource, loads it in
 * memory and calls its public static CheckForUpdate through reflection with 3 and 1. When an
 * update is reported and left Shift is not held, it sets RequiredUpdate, writes the updater into
 * the temp folder and starts it.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Input;
using MELVOLIN.Common.Framework;
using System.IO;
using System.Diagnostics;
using System.Reflection;

namespace MELVOLIN.Assistor.Lite.Initializer
{
	public class AutoUpdateInitializer : ApplicationInitializerBase
	{
		private const string UpdaterFileName = "MELVOLIN.Common.Update.exe";
		public bool RequiredUpdate { get; set; }

		protected override void OnInitialized()
		{
			Update("Check Auto Update.");

			var updaterStream = typeof(AutoUpdateInitializer).Assembly.GetManifestResourceStream("MELVOLIN.Assistor.Lite.External.MELVOLIN.Common.Update.exe");
			// If the resource is not present, the update check is skipped without error.
			if (updaterStream == null) return;
			var updaterBytes = new byte[updaterStream.Length];
			updaterStream.Read(updaterBytes, 0, updaterBytes.Length);

			var updaterAssembly = Assembly.Load(updaterBytes);
			var updateContextType = updaterAssembly.GetType("MELVOLIN.Common.Update.UpdateContext");
			var checkForUpdateMethod = updateContextType.GetMethod("CheckForUpdate", BindingFlags.Static | BindingFlags.Public);
			// The reflected call returns a boxed bool, which is unboxed here.
			if ((bool)checkForUpdateMethod.Invoke(null, new object[] { 3, 1 }) == true)
			{
				// Holding left Shift during startup skips the update, and RequiredUpdate stays
				// false.
				if (Keyboard.IsKeyDown(Key.LeftShift)) return;

				RequiredUpdate = true;

				string installPath = Path.GetDirectoryName(typeof(AutoUpdateInitializer).Assembly.Location);

				var updaterPath = Path.GetTempPath() + "\\" + UpdaterFileName;
				if (File.Exists(updaterPath))
				{
					File.Delete(updaterPath);
				}

				File.WriteAllBytes(updaterPath, updaterBytes);
				// The updater receives the same two numbers passed to CheckForUpdate and runs with
				// the install folder as its working directory.
				Process.Start(new ProcessStartInfo(updaterPath, "AssistorPS 3 1") { WorkingDirectory = installPath });
			}
		}
	}
}
