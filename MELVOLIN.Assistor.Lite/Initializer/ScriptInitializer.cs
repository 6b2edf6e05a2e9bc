/*
 * Startup step exported through MEF that reports a status message and then calls
 * ScriptProvider.Initialize before the application continues.
 */
using System.ComponentModel.Composition;
using System.Windows;
using MELVOLIN.Common.Framework;
using MELVOLIN.Common.Photoshop.Script;

namespace MELVOLIN.Assistor.Lite.Initializer
{
	[Export(typeof(IApplicationInitializer))]
	public class ScriptInitializer : ApplicationInitializerBase
	{
		protected override void OnInitialized()
		{
			Update("Initialize Photoshop Scripting.");

			ScriptProvider.Initialize();
		}
	}
}
