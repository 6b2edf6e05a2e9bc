/*
 * Changes a 32-bit pixel buffer in place to simulate colour-vision deficiencies. Achromatopsia
 * replaces each pixel with a weighted grey. Other non-normal types move each pixel's chromaticity
 * along the line through a recipe point until it meets a second recipe line, keeping its
 * luminance. The code then pulls out-of-range channels back along the offset to a fixed point of
 * equal luminance and blends the result with the original by the recipe's Amount.
 */
using System;
using System.Collections.Generic;

namespace MELVOLIN.Common.Media
{
    /// <summary>
    /// 色觉模拟器
    /// </summary>
    public class ColorVisionSimulator
    {
        /// <summary>
        /// Filled once by the static constructor. Every type other than Normal and Achromatopsia is
        /// looked up here, so each one needs an entry.
        /// </summary>
        private static Dictionary<DeficiencyTypes, ConfusionLine> recipes;

        static ColorVisionSimulator()
        {
            recipes = new Dictionary<DeficiencyTypes, ConfusionLine>();
            recipes[DeficiencyTypes.Normal] = new ConfusionLine(1, 1, 1, 1, false);
            recipes[DeficiencyTypes.Protanomaly] = new ConfusionLine(0.7465, 0.2535, 1.273463, -0.073894, true);
            recipes[DeficiencyTypes.Deuteranomaly] = new ConfusionLine(1.4, -0.4, 0.968437, 0.003331, true);
            recipes[DeficiencyTypes.Tritanomaly] = new ConfusionLine(0.1748, 0, 0.062921, 0.292119, true);
        }
        /// <summary>
        /// 将色觉效果应用于图片
        /// </summary>
        /// <param name="src">源像素地址</param>
        /// <param name="width">宽度</param>
        /// <param name="height">高度</param>
        /// <param name="deficiencyTypes">색약 종류</param>
        public unsafe static void ApplyColorVision(IntPtr src, int width, int height, DeficiencyTypes deficiencyTypes)
        {
            if (deficiencyTypes == DeficiencyTypes.Normal)
            {
                return;
            }
            // Each pixel is four bytes, with blue at offset 0, green at 1 and red at 2; offset 3
            // is left as is. The buffer must hold width*height*4 bytes.
            var iPix = (byte*)(void*)src;
            double r, g, b;
            int i, l;
            double r1, g1, b1, r2, g2, b2;
            byte y;
            double x1, y1, z1;
            int h = width * height * 4;
            //색약 시뮬레이션
            //꿍색약은 chromacity gray공식 기준
            if (deficiencyTypes == DeficiencyTypes.Achromatopsia)
            {
                for (i = 0; i < h; i += 4)
                {
                    // Weighted sum of the stored bytes, truncated. Pure white gives 255 because
                    // the weights sum to 1, and pure red gives 255*0.212656, truncated to 54.
                    y = (byte)(iPix[i + 2] * 0.212656 + iPix[i + 1] * 0.715158 + iPix[i + 0] * 0.072186);

                    iPix[i + 0] = y;
                    iPix[i + 1] = y;
                    iPix[i + 2] = y;
                }
                return;
            }
            else
            {
                double fx, fy, xr, zr, yrv, ygv, ybv;
                double pyz, qyz, fv, sv, av, nv, dv, mv;
                ConfusionLine rec1 = recipes[deficiencyTypes];
                pyz = rec1.X;
                qyz = rec1.Y;
                fv = rec1.M;
                sv = rec1.YInt;
                av = rec1.Amount;


                for (l = 0, i = h; l < i; l += 4)
                {
                    r1 = iPix[l + 2];
                    g1 = iPix[l + 1];
                    b1 = iPix[l + 0];

                    r = r1;
                    g = g1;
                    b = b1;

                    // Removes a 2.2 gamma, so byte 128 becomes (128/255)^2.2, about 0.22. The
                    // exponent 1/2.2 is applied again before the values are written back.
                    r2 = System.Math.Pow(r1 / 255, 2.2);
                    g2 = System.Math.Pow(g1 / 255, 2.2);
                    b2 = System.Math.Pow(b1 / 255, 2.2);


                    x1 = r2 * 0.412424 + g2 * 0.357579 + b2 * 0.180464;
                    y1 = r2 * 0.212656 + g2 * 0.715158 + b2 * 0.0721856;
                    z1 = r2 * 0.0193324 + g2 * 0.119193 + b2 * 0.950444;

                    fx = x1 / (x1 + y1 + z1);
                    fy = y1 / (x1 + y1 + z1);



                    // Slope and intercept of the line through (fx, fy) and the recipe point (X,
                    // Y). The point (cx, cy) is where that line crosses the line with slope M and
                    // intercept YInt.
                    double ayzn = (fy - qyz) / (fx - pyz);
                    double ayzd = fy - fx * ayzn;

                    double cx = (sv - ayzd) / (ayzn - fv);
                    double cy = ayzn * cx + ayzd;

                    // The new x1 and z1 come from (cx, cy) with y1 unchanged, which keeps
                    // luminance.
                    x1 = cx * y1 / cy;
                    z1 = (1 - (cx + cy)) * y1 / cy;
                    double wx = 0.312713 * y1 / 0.329016;
                    double wz = 0.358271 * y1 / 0.329016;

                    // (xr, zr) is the offset to (wx, y1, wz), a fixed chromaticity scaled to this
                    // pixel's y1. The values nv, dv and mv express that offset in linear red,
                    // green and blue.
                    xr = wx - x1;
                    zr = wz - z1;
                    nv = xr * 3.24071 + zr * -0.498571;
                    dv = xr * -0.969258 + zr * 0.0415557;
                    mv = xr * 0.0556352 + zr * 1.05707;

                    yrv = x1 * 3.24071 + y1 * -1.53726 + z1 * -0.498571;
                    ygv = x1 * -0.969258 + y1 * 1.87599 + z1 * 0.0415557;
                    ybv = x1 * 0.0556352 + y1 * -0.203996 + z1 * 1.05707;


                    // For each channel, this is the step along that offset that brings the channel
                    // to 0 if negative, or to 1 otherwise. Steps outside 0..1 count as 0, and the
                    // largest one is applied to all three channels.
                    double n = ((yrv < 0 ? 0 : 1) - yrv) / nv;
                    double d = ((ygv < 0 ? 0 : 1) - ygv) / dv;
                    double m = ((ybv < 0 ? 0 : 1) - ybv) / mv;

                    double maxNDM = (System.Math.Max((n > 1 || n < 0 ? 0 : n), (d > 1 || d < 0 ? 0 : d)));
                    maxNDM = System.Math.Max(maxNDM, (m > 1 || m < 0 ? 0 : m));
                    yrv += maxNDM * nv;
                    ygv += maxNDM * dv;
                    ybv += maxNDM * mv;
                    yrv = 255 * System.Math.Pow(yrv, 0.45454545454545453);
                    ygv = 255 * System.Math.Pow(ygv, 0.45454545454545453);
                    ybv = 255 * System.Math.Pow(ybv, 0.45454545454545453);
                    // An Amount of 0 keeps the original byte, and 1 takes the simulated value
                    // fully.
                    yrv = r * (1 - av) + yrv * av;
                    ygv = g * (1 - av) + ygv * av;
                    ybv = b * (1 - av) + ybv * av;


                    iPix[l + 2] = (byte)System.Math.Min(255, System.Math.Max(0, yrv));
                    iPix[l + 1] = (byte)System.Math.Min(255, System.Math.Max(0, ygv));
                    iPix[l + 0] = (byte)System.Math.Min(255, System.Math.Max(0, ybv));

                }
            }
        }
    }
}
