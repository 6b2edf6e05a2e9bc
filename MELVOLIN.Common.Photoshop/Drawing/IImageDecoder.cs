/*
 * Contract for decoding raw image data into a Bitmap, given the file header that describes the
 * image.
 */
using MELVOLIN.Common.Photoshop.DataType;
using MELVOLIN.Common.Photoshop.Additional;
using System.Drawing.Imaging;
using System.Drawing;
using System.ComponentModel.Composition;
using MELVOLIN.Common.Photoshop.DataType.Util;

namespace MELVOLIN.Common.Photoshop.Drawing
{
    interface IImageDecoder
    {
        Bitmap Decode(FileHeader header, ImageRawData imagedData);
    }
}
