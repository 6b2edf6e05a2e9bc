/*
 * Checks the script payload LayerGuiderTool builds from saved options, the failure path when
 * Photoshop is absent, and how script results become layer descriptions. ReceivingTool subclasses
 * the tool only to reach the protected OnUpdateDescription.
 */
using System.Collections.Generic;
using System.Reflection;
using MELVOLIN.Assistor.Lite;
using MELVOLIN.Assistor.Lite.Tools;
using MELVOLIN.Common.Photoshop.Script;
using Xunit;

namespace MELVOLIN.Tests
{
    public class LayerGuiderToolTests
    {
        private class ReceivingTool : LayerGuiderTool
        {
            public void Receive(ScriptResult result)
            {
                OnUpdateDescription(result);
            }
        }

        [Fact]
        public void ScriptsReceiveTheSavedOptionsByNameWithColoursAsRGB()
        {
            // As the options view's Save leaves them: edited inside a scope that saves when disposed.
            var options = new LayerGuiderOptions();
            using (options.OpenScope())
            {
                options.Color = LayerGuiderColor.Purple;
                options.SnipsExportScale = SnipsExportScale.Twice;
            }

            // The assertions expect the payload to still carry Purple and Twice after Reset and
            // Save on the separate options instance.
            var tool = new LayerGuiderTool();
            options.Reset();
            options.Save();
            // GetPayload is private, so it is invoked by reflection; ScriptProvider then turns the
            // dictionary into script parameter lines.
            var payload = (Dictionary<string, object>)typeof(LayerGuiderTool).GetMethod("GetPayload", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(tool, null);
            var lines = ScriptProvider.GetParameterString(payload);

            // Enum options appear as quoted member names, not display texts, and the colour
            // becomes an RGBColor constructor; the last three values are ones this test never
            // sets.
            Assert.Contains("Color=new RGBColor(180, 0, 255)", lines);
            Assert.Contains("SnipsExportScale=\"Twice\"", lines);
            Assert.Contains("SizeDisplayFormat=\"WidthAndHeight\"", lines);
            Assert.Contains("Alignment=\"LeftTop\"", lines);
            Assert.Contains("RulerUnit=\"Pixel\"", lines);
        }

        [Fact]
        public void ARunWithoutPhotoshopRaisesExecuteFail()
        {
            // Construction alone registers the manager as the current one; the instance itself is
            // not kept.
            new AssistorLiteContextManager();
            var tool = new LayerGuiderTool();
            ScriptResult failed = null;
            var received = false;
            tool.ExecuteFail += (s, e) => failed = e;
            tool.LayerDescriptionReceived += (s, e) => received = true;

            tool.ExecutePosition();

            // The run is expected to fail through ExecuteFail with this message and never raise
            // LayerDescriptionReceived.
            Assert.Equal("Photoshop is not running.", failed.Exception);
            Assert.False(received);
        }

        [Fact]
        public void DescriptionIsReceivedFromAResultAndNullFromAFailure()
        {
            var tool = new ReceivingTool();
            var descriptions = new List<Description>();
            tool.LayerDescriptionReceived += (s, e) => descriptions.Add(e);

            // A success carries the layer JSON as its second argument. A failure with a message is
            // still expected to raise the event, with a null description.
            tool.Receive(new ScriptResult(true, "{\"SelectedLayerCount\":1,\"X\":3,\"Y\":4,\"Width\":5,\"Height\":6,\"FontName\":\"Arial\"}", ""));
            tool.Receive(new ScriptResult(false, "", "No document is open."));

            Assert.Equal(3, descriptions[0].X);
            Assert.Equal("Arial", descriptions[0].FontName);
            Assert.Null(descriptions[1]);
        }
    }
}
