/*
 * Runs ColorVisionSimulator on tiny BGRA buffers pinned in memory and checks the bytes it rewrites
 * in place.
 */
using System.Runtime.InteropServices;
using MELVOLIN.Common.Media;
using Xunit;

namespace MELVOLIN.Tests
{
    public class ColorVisionSimulatorTests
    {
        private static byte[] Apply(DeficiencyTypes type, params byte[] bgra)
        {
            // Pinning stops the GC from moving the array while native code holds its address; Free
            // in finally releases it even when the call throws.
            var handle = GCHandle.Alloc(bgra, GCHandleType.Pinned);
            try
            {
                // Each pixel is 4 bytes, so the width is bgra.Length / 4 and the height is 1; for
                // example, 8 bytes make a 2 x 1 image.
                ColorVisionSimulator.ApplyColorVision(handle.AddrOfPinnedObject(), bgra.Length / 4, 1, type);
            }
            finally
            {
                handle.Free();
            }
            return bgra;
        }

        [Fact]
        public void AchromatopsiaTurnsEachPixelGrayAndKeepsAlpha()
        {
            // In B, G, R, A order, the first pixel is pure red with alpha 200 and the second is
            // opaque white, which must stay white.
            var pixels = Apply(DeficiencyTypes.Achromatopsia, 0, 0, 255, 200, 255, 255, 255, 255);
            Assert.Equal(new byte[] { 54, 54, 54, 200, 255, 255, 255, 255 }, pixels);
        }

        [Fact]
        public void NormalVisionLeavesPixelsAndDeficienciesChangeThem()
        {
            Assert.Equal(new byte[] { 10, 120, 230, 255 }, Apply(DeficiencyTypes.Normal, 10, 120, 230, 255));
            Assert.NotEqual(new byte[] { 10, 120, 230, 255 }, Apply(DeficiencyTypes.Protanomaly, 10, 120, 230, 255));
        }

        [Fact]
        public void DeficienciesKeepWhiteWithinTheGamut()
        {
            var pixels = Apply(DeficiencyTypes.Deuteranomaly, 255, 255, 255, 255);
            Assert.All(new[] { pixels[0], pixels[1], pixels[2] }, channel => Assert.InRange(channel, 254, 255));
        }
    }
}
