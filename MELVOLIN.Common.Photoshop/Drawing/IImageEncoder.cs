/*
 * Contract for encoding a Bitmap into bytes using the requested compression method.
 */
using MELVOLIN.Common.Photoshop.DataType;
using MELVOLIN.Common.Photoshop.Additional;
using System.Drawing.Imaging;
using System.Drawing;
using System.ComponentModel.Composition;
using MELVOLIN.Common.Photoshop.DataType.Util;

namespace MELVOLIN.Common.Photoshop.Drawing
{
    interface IImageEncoder
    {
        byte[] Encode(Bitmap bmp, CompressionMethod comp);
    }
}
