/*
 * Fills a PSDDocument from a PSDReader. LoadAll reads the file sections in order: header, color
 * mode data, image resources, layer and mask information, then image data. It copies header
 * fields, resources and additional infos onto the document and turns each raw layer record with
 * its image data into a public Layer. It then builds the layer hierarchy and stores the global
 * mask and the raw composite image data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using MELVOLIN.Common.Photoshop.DataType;
using MELVOLIN.Common.Photoshop.Extension;
using MELVOLIN.Common.Photoshop.Additional;

namespace MELVOLIN.Common.Photoshop.IO
{
    /// <summary>
    /// Loader to make psd document from stream.
    /// </summary>
    internal class PSDLoader
    {
        private PSDDocument _document;
        private PSDReader _reader;

        /// <summary>
        /// Both arguments are stored before the null checks, so a failed call still leaves them in
        /// the fields.
        /// </summary>
        internal void Load(PSDDocument document, PSDReader reader)
        {
            _document = document;
            _reader = reader;

            if (document == null)
            {
                throw new ArgumentNullException("document");
            }

            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }

            this.LoadAll(document);
        }

        private void LoadAll(PSDDocument document)
        {
            // The reads follow the file's section order. The color mode section's result is
            // discarded, and the layer section read needs the version from the header.
            var fileHeader = _reader.ReadFileHeader();
            _reader.ReadColorModeSection();
            var resourceSection = _reader.ReadImageResourceSection();

            // Keyed by resource ID; Dictionary.Add throws ArgumentException if two resource blocks
            // share an ID.
            var irdic = new Dictionary<ResourceID, _ImageResourceBlock>();
            foreach (var r in resourceSection.Resources)
            {
                irdic.Add((ResourceID)r.ID, r);
            }
            var layerAndMaskInfo = _reader.ReadLayerAndMaskInformationSection(fileHeader.Version);
            var imageDataSection = _reader.ReadImageDataSection();

            document.Version = fileHeader.Version;
            document.ChannelCount = fileHeader.ChannelCount;
            document.Height = fileHeader.Height;
            document.Width = fileHeader.Width;
            document.Depth = fileHeader.Depth;
            document.ColorMode = fileHeader.ColorMode;
            document.TransparencyDataMerged = layerAndMaskInfo.LayerInfo.AlphaContainsTransparency;
            document.ImageResources = irdic.Select(n => new ImageResourceBlock(n.Key, n.Value.Name, n.Value.Data)).ToList();

            var _documentLayers = new List<_Layer>();

            // Records and LayerImages are paired by index, so record i takes image data i.
            for (int i = 0; i < layerAndMaskInfo.LayerInfo.Records.Length; i++)
            {
                var layer = layerAndMaskInfo.LayerInfo.Records[i];
                var layerImageData = layerAndMaskInfo.LayerInfo.LayerImages[i];

                _documentLayers.Add(_Layer.Create(layer, layerImageData, document.Resolution));
            }

            // Each additional info key is turned from ASCII bytes into a string before being
            // passed with its data to AdditionalInfoReader.Parse.
            document.AdditionalInfos = layerAndMaskInfo.AdditionalInfo.Select(
                n => AdditionalInfoReader.Parse(Encoding.ASCII.GetString(n.Key), n.Data)).ToList();


            // Make layers
            var safeLayers = new List<Layer>();
            // Converts each internal _Layer into a public Layer in record order. Blending ranges,
            // mask bounds and flags, channels and per-channel ranges are copied out of the layer
            // record.
            for (int i = 0; i < _documentLayers.Count; i++)
            {
                var _layer = _documentLayers[i];

                var blendData = new LayerBlendingRangesData(_layer._layerRecord.BlendingRanges.CompositeGrayBlendSource, _layer._layerRecord.BlendingRanges.CompositeGrayBlendDestinationRange);
                var maskData = new LayerMaskAdjustmentLayerData(_layer._layerRecord.MaskData.BitmapTop, _layer._layerRecord.MaskData.BitmapLeft, _layer._layerRecord.MaskData.BitmapBottom, _layer._layerRecord.MaskData.BitmapRight, _layer._layerRecord.MaskData.DefaultColor, _layer._layerRecord.MaskData.Flags, _layer._layerRecord.MaskData.RealFlags, _layer._layerRecord.MaskData.RealUserMaskBackground, _layer._layerRecord.MaskData.VectorTop, _layer._layerRecord.MaskData.VectorLeft, _layer._layerRecord.MaskData.VectorBottom, _layer._layerRecord.MaskData.VectorRight);

                var channels = new List<Channel>();
                // Channel info j and channel image data j are paired by index into one Channel.
                for (int j = 0; j < _layer._layerRecord.ChannelInfos.Length; j++)
                {
                    channels.Add(new Channel(_layer._layerRecord.ChannelInfos[j].ID, new ChannelImage(_layer._layerImageData.ChannelImageDatas[j].Compression, _layer._layerImageData.ChannelImageDatas[j].ImageData)));
                }

                var ranges = new List<ChannelRange>();

                // A record without channel ranges yields an empty list rather than null.
                if (_layer._layerRecord.BlendingRanges.ChannelRanges != null)
                {
                    for (int k = 0; k < _layer._layerRecord.BlendingRanges.ChannelRanges.Length; k++)
                    {
                        ranges.Add(new ChannelRange(_layer._layerRecord.BlendingRanges.ChannelRanges[k].SourceRange, _layer._layerRecord.BlendingRanges.ChannelRanges[k].DestRange));
                    }
                }


                var safeLayer = new Layer(_layer._layerRecord.Top, _layer._layerRecord.Left, _layer._layerRecord.Bottom, _layer._layerRecord.Right, _layer.BlendModeKey, (byte)_layer.Opacity, _layer.Clipping, _layer._layerRecord.Flags, _layer._layerRecord.Filter, blendData, _layer.Name, maskData, channels, ranges);

                // The layer's additional infos are parsed from its own key/data dictionary,
                // separately from the document-level ones above.
                safeLayer.AdditionalInfos = _layer._additionalInfoDic.Select(n => AdditionalInfoReader.Parse(n.Key, n.Value.Data)).ToList();

                safeLayers.Add(safeLayer);
            }

            // build a layer hierarchy
            document.Layers = document.BuildHierarchy(safeLayers);

            // The global mask fields are copied one by one into a public GlobalLayerMaskInfo.
            var globalLayerMask = layerAndMaskInfo.MaskInfo;

            document.GlobalMask = new GlobalLayerMaskInfo(globalLayerMask.Length, globalLayerMask.OverlayColorSpace, globalLayerMask.ColorComponents, globalLayerMask.Opacity, globalLayerMask.Kind, globalLayerMask.Filter);

            // The composite image is stored as read, still compressed, together with its
            // compression method.
            document.ImageData = new ImageRawData(imageDataSection.Compression, imageDataSection.Data);
        }
    }
}
