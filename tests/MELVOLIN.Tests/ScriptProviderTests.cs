/*
 * Checks how the Photoshop script bridge writes values as script text, reads JSON answers, copies
 * its embedded .jsx resources into its working folder and fails when Photoshop is absent. The copy
 * test calls the private NotifyText through reflection to learn that folder and write the
 * parameter file. It then clears the copied scripts, so only Initialize can put them back.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using MELVOLIN.Common.Math;
using MELVOLIN.Common.Photoshop.Script;
using Xunit;

namespace MELVOLIN.Tests
{
    public class ScriptProviderTests
    {
        [Fact]
        public void ParametersBecomeScriptAssignmentsOfEachValueKind()
        {
            // Each kind has its own form: bools in lowercase, null as null, a Color as an RGBColor
            // of red, green and blue with its alpha of 10 dropped, a string quoted with backslash,
            // quote, CR and LF escaped, a number as is, an array as bracketed items each followed
            // by a comma, and an enum as its quoted name.
            var text = ScriptProvider.GetParameterString(new Dictionary<string, object>
            {
                { "flag", true },
                { "none", null },
                { "color", Color.FromArgb(10, 255, 128, 0) },
                { "path", "C:\\a \"b\"\r\n" },
                { "count", 3 },
                { "list", new[] { 1, 2 } },
                { "method", ScriptMethodType.GuidesClear },
            });

            // Every assignment ends with a newline, so splitting on it leaves one empty string
            // after the last line.
            Assert.Equal(new[]
            {
                "flag=true",
                "none=null",
                "color=new RGBColor(255, 128, 0)",
                "path=\"C:\\\\a \\\"b\\\"\\r\\n\"",
                "count=3",
                "list=[1,2,]",
                "method=\"GuidesClear\"",
                "",
            }, text.Split(new[] { System.Environment.NewLine }, System.StringSplitOptions.None));
        }

        [Fact]
        public void ResultsAndDescriptionsAreReadFromJson()
        {
            var result = ScriptResult.Parse("{\"Success\":false,\"Exception\":\"No document\",\"Result\":\"\"}");
            Assert.False(result.Success);
            Assert.Equal("No document", result.Exception);
            // A malformed answer must throw here rather than give a failed result, while
            // Description.Parse below answers null for non-JSON or null input.
            Assert.ThrowsAny<System.Exception>(() => ScriptResult.Parse("oops"));

            var description = Description.Parse("{\"SelectedLayerCount\":2,\"X\":10,\"Y\":20.5,\"Width\":30,\"Height\":40,\"FontName\":\"Arial\",\"FontSize\":\"12px\",\"LineHeight\":\"\",\"FontColor\":\"#FF0000\",\"Effect\":\"dropShadow\"}");
            Assert.Equal(2, description.SelectedLayerCount);
            Assert.Equal(20.5, description.Y);
            Assert.Equal("Arial", description.FontName);
            Assert.Equal("dropShadow", description.Effect);
            Assert.Null(Description.Parse("not json"));
            Assert.Null(Description.Parse(null));
        }

        [Fact]
        public void InitializeCopiesEveryScriptBesideTheParameterFile()
        {
            var assembly = typeof(ScriptProvider).Assembly;
            // Only .jsx resources are compared, and ps.jsx must be among them.
            var scripts = assembly.GetManifestResourceNames().Where(n => n.EndsWith(".jsx")).ToList();
            Assert.Contains("MELVOLIN.Common.Photoshop.Files.ps.jsx", scripts);

            // The private NotifyText writes the parameter file and answers the store's root, as Execute uses it.
            var notifyText = typeof(ScriptProvider).GetMethod("NotifyText", BindingFlags.NonPublic | BindingFlags.Static);
            var root = (string)notifyText.Invoke(null, new object[] { "count=3" });
            // Removing earlier copies means the comparison below can only pass if Initialize wrote
            // each script itself.
            foreach (var copied in Directory.GetFiles(root, "*.jsx")) File.Delete(copied);

            ScriptProvider.Initialize();

            foreach (var resource in scripts)
            {
                using (var expected = new StreamReader(assembly.GetManifestResourceStream(resource)))
                {
                    // Substring(32) drops the 32-character prefix
                    // MELVOLIN.Common.Photoshop.Files., so the resource checked above is expected
                    // as ps.jsx in the root folder.
                    Assert.Equal(expected.ReadToEnd(), File.ReadAllText(Path.Combine(root, resource.Substring(32))));
                }
            }
            // RootDir holds the parameter text first, then includes of the result and notify files
            // by their full paths.
            var lines = File.ReadAllLines(Path.Combine(root, "RootDir"));
            Assert.Equal("count=3", lines[0]);
            Assert.Equal("#include \"" + Path.Combine(root, "script.result") + "\"", lines[1]);
            Assert.Equal("#include \"" + Path.Combine(root, "script.notify") + "\"", lines[2]);
            Assert.True(File.Exists(Path.Combine(root, "script.notify")));
        }

        [Fact]
        public void ExecuteFailsWhenPhotoshopIsNotRunning()
        {
            // With no running Photoshop, Execute answers a failed result with this message instead
            // of throwing, and ExecuteCapture gives nothing.
            var result = ScriptProvider.Execute(ScriptMethodType.Guides, false, "mark", UnitType.Pixel);
            Assert.False(result.Success);
            Assert.Equal("Photoshop is not running.", result.Exception);
            Assert.Empty(ScriptProvider.ExecuteCapture());
        }
    }
}
