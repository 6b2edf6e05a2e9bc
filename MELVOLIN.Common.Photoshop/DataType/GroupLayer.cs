/*
 * Builds a layer for a group with zero bounds, empty channels and a fixed set of additional-info
 * blocks.
 */
using System.Collections.Generic;

using MELVOLIN.Common.Photoshop.Additional;


namespace MELVOLIN.Common.Photoshop.DataType
{
    public class GroupLayer : Layer
    {
        public GroupLayer(string name)
            : base(0, 0, 0, 0,
            "norm", byte.MaxValue, 0, 24, 0,
            new LayerBlendingRangesData(ushort.MaxValue, ushort.MaxValue),
            name,
            new LayerMaskAdjustmentLayerData(),
            new List<Channel>(),
            new List<ChannelRange>())
        {
            // Blocks are added in this order after the base constructor; each new group gets the
            // same LayerID of 1.
            AdditionalInfos.Add(new UnicodeLayerName(name));
            AdditionalInfos.Add(new LayerNameSourceSetting("lset"));
            AdditionalInfos.Add(new LayerID(1));
            AdditionalInfos.Add(new SectionDividerSetting("lsct", LayerType.OpenFolder, true));
            AdditionalInfos.Add(new ProtectedSetting(0));
            AdditionalInfos.Add(new SheetColorSetting(0));
            
            AdditionalInfos.Add(new ReferencePoint(0, 0));

            // Four full channel ranges, one per channel added below.
            ChannelRanges.Add(new ChannelRange(65535, 65535));
            ChannelRanges.Add(new ChannelRange(65535, 65535));
            ChannelRanges.Add(new ChannelRange(65535, 65535));
            ChannelRanges.Add(new ChannelRange(65535, 65535));

            // Each channel holds raw, empty image data because the layer's bounds are all zero.
            Channels.Add(new Channel(ChannelID.TransparencyMask, new ChannelImage(CompressionMethod.Raw, new byte[0])));
            Channels.Add(new Channel(ChannelID.Red, new ChannelImage(CompressionMethod.Raw, new byte[0])));
            Channels.Add(new Channel(ChannelID.Green, new ChannelImage(CompressionMethod.Raw, new byte[0])));
            Channels.Add(new Channel(ChannelID.Blue, new ChannelImage(CompressionMethod.Raw, new byte[0])));
        }
    }
}
