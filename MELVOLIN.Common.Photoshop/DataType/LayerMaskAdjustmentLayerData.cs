/*
 * Holds layer mask values as settable properties: an integer bitmap rectangle, four single-byte
 * colour, flag and background fields, and a second integer vector rectangle. Two computed
 * properties report whether any field is non-zero, splitting the fields into a base group and an
 * extra group.
 */
using System;

namespace MELVOLIN.Common.Photoshop.DataType
{
  public class LayerMaskAdjustmentLayerData
  {
    public LayerMaskAdjustmentLayerData(int top, int left, int bottom, int right, byte defaultColor, byte flag, byte realFlag, byte background, int vectorTop, int vectorLeft, int vectorBottom, int vectorRight)
    {
      BitmapTop = top;
      BitmapLeft = left;
      BitmapBottom = bottom;
      BitmapRight = right;
      DefaultColor = defaultColor;
      Flags = flag;
      RealFlags = realFlag;
      RealUserMaskBackground = background;
      VectorTop = vectorTop;
      VectorLeft = vectorLeft;
      VectorBottom = vectorBottom;
      VectorRight = vectorRight;
    }

    /// <summary>
    /// Leaves every property at zero, so HasData and HasExtraData both return false until some
    /// field is set.
    /// </summary>
    public LayerMaskAdjustmentLayerData()
    {}

    public int BitmapTop { get; set; }
    public int BitmapLeft { get; set; }
    public int BitmapBottom { get; set; }
    public int BitmapRight { get; set; }
    public byte DefaultColor { get; set; }
    public byte Flags { get; set; }
    public byte RealFlags { get; set; }
    public byte RealUserMaskBackground { get; set; }
    public int VectorTop { get; set; }
    public int VectorLeft { get; set; }
    public int VectorBottom { get; set; }
    public int VectorRight { get; set; }

    /// <summary>
    /// Setting only VectorRight to 5 makes HasExtraData true, and so HasData true as well.
    /// </summary>
    public bool HasData
    {
      get
      {
        return BitmapTop != 0 ||
          BitmapLeft != 0 ||
          BitmapBottom != 0 ||
          BitmapRight != 0 ||
          DefaultColor != 0 ||
          Flags != 0 ||
          HasExtraData;
      }
    }

    /// <summary>
    /// Ignores the bitmap rectangle, DefaultColor and Flags.
    /// </summary>
    public bool HasExtraData
    {
      get
      {
        return RealFlags != 0 ||
          RealUserMaskBackground != 0 ||
          VectorTop != 0 ||
          VectorBottom != 0 ||
          VectorLeft != 0 ||
          VectorRight != 0;
      }
    }
  }
}
