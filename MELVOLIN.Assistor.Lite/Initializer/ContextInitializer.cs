/*
 * Startup step exported through MEF that reports a status message, then creates and initializes a
 * new AssistorLiteContextManager.
 */
using System.ComponentModel.Composition;
using MELVOLIN.Common.Framework;

namespace MELVOLIN.Assistor.Lite.Initializer
{
	[Export(typeof(IApplicationInitializer))]
	public class ContextInitializer : ApplicationInitializerBase
	{
		protected override void OnInitialized()
		{
			Update("Initialize Assistor PS Context");

			var context = new AssistorLiteContextManager();
			context.Initialize();
		}
	}
}
