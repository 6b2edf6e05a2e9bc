/*
 * Holds a source value and a destination-range value, set by the constructor and freely
 * reassignable, with no range checks.
 */
namespace MELVOLIN.Common.Photoshop.DataType
{
  public class LayerBlendingRangesData
  {
    public LayerBlendingRangesData(int source, int dest)
    {
      CompositeGrayBlendSource = source;
      CompositeGrayBlendDestinationRange = dest;
    }

    public int CompositeGrayBlendSource { get; set; }
    public int CompositeGrayBlendDestinationRange { get; set; }
  }
}
