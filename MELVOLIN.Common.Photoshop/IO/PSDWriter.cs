/*
 * Serializes a PSDDocument into a binary image file, either to a new file path or to any seekable
 * stream, with every multi-byte number passed through EndianConverter.ConvertEndian. Write lays
 * down five sections in a fixed order: the header, the color mode data, the image resources, the
 * layer and mask section, and the merged image data. Each helper starts where the previous one
 * stopped. Sections whose size is known only after writing reserve their length field by seeking
 * past it, write their contents, then seek back to fill in the byte count and return to the end.
 * The document's Version decides whether several of these lengths take four or eight bytes.
 */
#region Using Directives

using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using MELVOLIN.Common.Photoshop.Additional;
using MELVOLIN.Common.Photoshop.DataType;
using MELVOLIN.Common.Photoshop.Extension;

#endregion

namespace MELVOLIN.Common.Photoshop.IO
{
	public class PSDWriter
	{
	#region Public Methods

		/// <summary>
		/// Creates or overwrites the file, and the using block disposes the stream when writing
		/// ends, including when writing throws.
		/// </summary>
		public void Save(PSDDocument doc, string filePath, bool useResourceBlock)
		{
			using (Stream stream = File.Create(filePath))
			{
				this.Write(doc, stream, useResourceBlock);
			}
		}

		/// <summary>
		/// The stream must support seeking, because several sections back-patch their lengths; the
		/// order of these calls fixes the order of the sections in the output.
		/// </summary>
		public void Write(PSDDocument doc, Stream stream, bool useResourceBlock)
		{
			this.WriteHeader(doc, stream);
			this.Write(doc.ColorModeData, stream);
			this.Write(doc.ImageResources, stream, useResourceBlock);
			this.Write(doc, stream);
			this.Write(doc.ImageData, stream);
		}

		#endregion

		#region Methods

		private void WriteHeader(PSDDocument doc, Stream stream)
		{
			BinaryWriter writer = new BinaryWriter(stream);
			// Starts with the ASCII bytes of the string from SpeedUp7.ConfigureUp, followed by the
			// version.
			writer.Write(Encoding.ASCII.GetBytes(SpeedUp7.ConfigureUp()));
			writer.Write(EndianConverter.ConvertEndian((short)doc.Version));
			// Skips six bytes without writing them, leaving a gap between the version and the
			// channel count.
			writer.Seek(6, SeekOrigin.Current);
			writer.Write(EndianConverter.ConvertEndian(doc.ChannelCount));
			writer.Write(EndianConverter.ConvertEndian(doc.Height));
			writer.Write(EndianConverter.ConvertEndian(doc.Width));
			writer.Write(EndianConverter.ConvertEndian(doc.Depth));
			writer.Write(EndianConverter.ConvertEndian((short)doc.ColorMode));
		}

		private void Write(byte[] data, Stream stream)
		{
			BinaryWriter writer = new BinaryWriter(stream);
			// A null array is written as a length of zero with no data; zero reads the same in
			// either byte order, so no conversion is needed.
			if (data == null)
			{
				writer.Write(0);
				return;
			}

			writer.Write(EndianConverter.ConvertEndian(data.Length));
			writer.Write(data);
		}

		private void Write(List<ImageResourceBlock> resources, Stream stream, bool useResourceBlock)
		{
			BinaryWriter writer = new BinaryWriter(stream);
			// Reserves four bytes for the section length, which is filled in at the end once the
			// written size is known.
			writer.Seek(4, SeekOrigin.Current);
			long inits = writer.BaseStream.Position;
			// When useResourceBlock is false, no blocks are written and the stored length becomes
			// zero.
			if (useResourceBlock)
			{
				foreach (ImageResourceBlock resource in resources)
				{
					this.Write(resource, writer);
				}
			}

			long posNow = writer.BaseStream.Position;
			// Seeks back to the reserved field, writes the byte count of the blocks, then returns
			// to the end so the next section follows them.
			writer.Seek(((int)(inits - 4)), SeekOrigin.Begin);
			writer.Write(EndianConverter.ConvertEndian((int)(posNow - inits)));
			writer.Seek((int)(posNow), SeekOrigin.Begin);
		}

		private void Write(ImageResourceBlock resource, BinaryWriter writer)
		{
			writer.Write(Encoding.ASCII.GetBytes(SpeedUp8.RoundUp()));
			writer.Write(EndianConverter.ConvertEndian((short)resource.ID));
			writer.Write(EndianConverter.ConvertEndian((short)resource.Name.Length));
			writer.Write(Encoding.ASCII.GetBytes(resource.Name));
			// The name is padded to an even length.
			if (resource.Name.Length % 2 != 0)
			{
				writer.Seek(1, SeekOrigin.Current);
			}

			writer.Write(EndianConverter.ConvertEndian(resource.Data.Length));
			writer.Write(resource.Data);
			// Data is padded to an even length like the name, while the length field keeps the
			// unpadded size; for example, 5 data bytes are followed by one skipped byte.
			if (resource.Data.Length % 2 != 0)
			{
				writer.Seek(1, SeekOrigin.Current);
			}
		}

		private void Write(PSDDocument doc, Stream stream)
		{
			BinaryWriter writer = new BinaryWriter(stream);
			// Reserves the section length: four bytes for Version.PSD, eight for any other
			// version.
			writer.Seek(doc.Version == Version.PSD ? 4 : 8, SeekOrigin.Current);
			long init = writer.BaseStream.Position;
			this.WriteLayerInfo(doc, writer);
			this.Write(doc.GlobalMask, writer);

			foreach (IAdditionalInfo info in doc.AdditionalInfos)
			{
				this.Write(info, writer, doc.Version);
			}

			long posNow = writer.BaseStream.Position;
			writer.Seek(((int)(init - (doc.Version == Version.PSD ? 4 : 8))), SeekOrigin.Begin);
			if (doc.Version == Version.PSD)
			{
				writer.Write(EndianConverter.ConvertEndian((int)(posNow - init)));
			}
			else
			{
				writer.Write(EndianConverter.ConvertEndian(posNow - init));
			}

			writer.Seek((int)(posNow), SeekOrigin.Begin);
		}

		private void WriteLayerInfo(PSDDocument doc, BinaryWriter writer)
		{
			// With no layers at all, the layer info is its length field alone, holding zero.
			if (!doc.GetDescendants().Any())
			{
				if (doc.Version == Version.PSD)
					writer.Write(0);
				else
					writer.Write(0L);
				return;
			}

			// Reserves the layer info length field, sized by version in the same way as the
			// enclosing section.
			writer.Seek(doc.Version == Version.PSD ? 4 : 8, SeekOrigin.Current);
			long inits = writer.BaseStream.Position;
			// The cast makes Reverse the LINQ extension, which yields a reversed copy instead of
			// reordering in place, so layers are written in the reverse of the order
			// ResolveHierarchy returns.
			List<Layer> wantLayers = ((IEnumerable<Layer>)doc.ResolveHierarchy(doc.Layers)).Reverse().ToList();
			short numberOfLayers = (short)wantLayers.Count();

			// A negative count marks TransparencyDataMerged; for example, three layers with the
			// flag set are written as -3.
			numberOfLayers *= (short)(doc.TransparencyDataMerged ? -1 : 1);
			writer.Write(EndianConverter.ConvertEndian(numberOfLayers));

			// All layer records come first, then all channel image data in the same layer order,
			// so each record and its data line up by position.
			foreach (Layer layer in wantLayers)
			{
				this.Write(layer, writer, doc.Version);
			}

			foreach (Layer layer in wantLayers)
			{
				this.Write(layer.Channels, writer);
			}

			long posNow = writer.BaseStream.Position;
			// Pads the layer info to a multiple of four, and the stored length includes the
			// padding; for example, 1,030 bytes gives 4 - 2 = 2 skipped bytes, while an exact
			// multiple gives 4 and skips nothing.
			int pad = 4 - (int)(posNow - inits) % 4;
			if (pad < 4)
			{
				writer.Seek((pad), SeekOrigin.Current);
				posNow = writer.BaseStream.Position;
			}

			writer.Seek((int)(inits - (doc.Version == Version.PSD ? 4 : 8)), SeekOrigin.Begin);
			if (doc.Version == Version.PSD)
			{
				writer.Write(EndianConverter.ConvertEndian((int)(posNow - inits)));
			}
			else
			{
				writer.Write(EndianConverter.ConvertEndian(posNow - inits));
			}

			writer.Seek((int)(posNow), SeekOrigin.Begin);
		}

		private void Write(Layer layer, BinaryWriter writer, Version version)
		{
			writer.Write(EndianConverter.ConvertEndian(layer.Top));
			writer.Write(EndianConverter.ConvertEndian(layer.Left));
			writer.Write(EndianConverter.ConvertEndian(layer.Bottom));
			writer.Write(EndianConverter.ConvertEndian(layer.Right));
			writer.Write(EndianConverter.ConvertEndian((short)layer.Channels.Count));
			foreach (Channel channel in layer.Channels)
			{
				writer.Write(EndianConverter.ConvertEndian((short)channel.ID));
				if (version == Version.PSD)
				{
					// Each channel entry stores its data length plus two, which covers the
					// two-byte compression code written before that data in the channel data
					// section.
					writer.Write(EndianConverter.ConvertEndian(channel.ImageData.Data.Length + 2));
				}
				else
				{
					writer.Write(EndianConverter.ConvertEndian((long)(channel.ImageData.Data.Length + 2)));
				}
			}

			// After the channel list come the ASCII string from SpeedUp8.RoundUp, the blend mode
			// key, opacity, clipping, flags and a zero filler byte.
			writer.Write(Encoding.ASCII.GetBytes(SpeedUp8.RoundUp()));
			writer.Write(Encoding.ASCII.GetBytes(layer.BlendModeKey.Max(4)));
			writer.Write(layer.Opacity);
			writer.Write((byte)layer.Clipping);
			writer.Write(layer.Flags);
			writer.Write((byte)0);
			// Reserves a four-byte extra data length for every version; it covers the mask, the
			// blending ranges, the name and the additional infos.
			writer.Seek(4, SeekOrigin.Current);
			long posInits = writer.BaseStream.Position;
			this.Write(layer.Mask, writer);
			this.Write(layer, writer);
			// The name is a one-byte length plus its ASCII bytes, padded so both together fill a
			// multiple of four; for example, a 5-byte name takes 6 bytes plus 2 skipped.
			writer.Write((byte)Encoding.ASCII.GetBytes(layer.Name).Length);
			writer.Write(Encoding.ASCII.GetBytes(layer.Name));
			int pad = 4 - (Encoding.ASCII.GetBytes(layer.Name).Length + 1) % 4;
			if (pad < 4)
			{
				writer.Seek((pad), SeekOrigin.Current);
			}

			foreach (IAdditionalInfo info in layer.AdditionalInfos)
			{
				this.Write(info, writer, version);
			}

			long posNow = writer.BaseStream.Position;
			writer.Seek(((int)(posInits - 4)), SeekOrigin.Begin);
			writer.Write(EndianConverter.ConvertEndian((int)(posNow - posInits)));
			writer.Seek((int)(posNow), SeekOrigin.Begin);
		}

		private void Write(LayerMaskAdjustmentLayerData mask, BinaryWriter writer)
		{
			// Without data, the mask is only a four-byte zero length.
			if (!mask.HasData)
			{
				writer.Write(0);
				return;
			}

			if (!mask.HasExtraData)
			{
				// Twenty is the declared size of the fields that follow, including the two skipped
				// bytes at the end.
				writer.Write(EndianConverter.ConvertEndian(20));
				writer.Write(EndianConverter.ConvertEndian(mask.BitmapTop));
				writer.Write(EndianConverter.ConvertEndian(mask.BitmapLeft));
				writer.Write(EndianConverter.ConvertEndian(mask.BitmapBottom));
				writer.Write(EndianConverter.ConvertEndian(mask.BitmapRight));
				writer.Write(mask.DefaultColor);
				writer.Write(mask.Flags);
				writer.Seek(2, SeekOrigin.Current);
				return;
			}

			// The longer form declares 36 bytes and adds the real flags, the real background and a
			// second rectangle.
			writer.Write(EndianConverter.ConvertEndian(36));
			writer.Write(EndianConverter.ConvertEndian(mask.BitmapTop));
			writer.Write(EndianConverter.ConvertEndian(mask.BitmapLeft));
			writer.Write(EndianConverter.ConvertEndian(mask.BitmapBottom));
			writer.Write(EndianConverter.ConvertEndian(mask.BitmapRight));
			writer.Write(mask.DefaultColor);
			writer.Write(mask.Flags);
			writer.Write(mask.RealFlags);
			writer.Write(mask.RealUserMaskBackground);
			writer.Write(EndianConverter.ConvertEndian(mask.VectorTop));
			writer.Write(EndianConverter.ConvertEndian(mask.VectorLeft));
			writer.Write(EndianConverter.ConvertEndian(mask.VectorBottom));
			writer.Write(EndianConverter.ConvertEndian(mask.VectorRight));
		}

		private void Write(Layer layer, BinaryWriter writer)
		{
			LayerBlendingRangesData data = layer.BlendingRange;
			// The length counts eight bytes per pair of ranges: the composite gray pair plus one
			// pair per channel range, so three channel ranges give 32.
			writer.Write(EndianConverter.ConvertEndian(8 * (1 + layer.ChannelRanges.Count)));
			writer.Write(EndianConverter.ConvertEndian(data.CompositeGrayBlendSource));
			writer.Write(EndianConverter.ConvertEndian(data.CompositeGrayBlendDestinationRange));
			foreach (ChannelRange channelRange in layer.ChannelRanges)
			{
				writer.Write(EndianConverter.ConvertEndian(channelRange.SourceRange));
				writer.Write(EndianConverter.ConvertEndian(channelRange.DestRange));
			}
		}

		private void Write(IEnumerable<Channel> channels, BinaryWriter writer)
		{
			foreach (Channel channel in channels)
			{
				// Each channel's compression code comes before its raw bytes, which matches the
				// plus-two in the layer record.
				writer.Write(EndianConverter.ConvertEndian((short)channel.ImageData.Compression));
				writer.Write(channel.ImageData.Data);
			}
		}

		private void Write(GlobalLayerMaskInfo mask, BinaryWriter writer)
		{
			// A length of zero writes nothing else. Otherwise the fields below are taken as 13
			// bytes and the rest of Length is skipped, so a Length below 13 would seek backwards
			// over bytes already written.
			writer.Write(EndianConverter.ConvertEndian(mask.Length));
			if (mask.Length > 0)
			{
				writer.Write(EndianConverter.ConvertEndian(mask.OverlayColorSpace));
				writer.Write(mask.ColorComponents);
				writer.Write(EndianConverter.ConvertEndian(mask.Opacity));
				writer.Write(mask.Kind);
				writer.Seek(mask.Length - 13, SeekOrigin.Current);
			}
		}

		private void Write(IAdditionalInfo info, BinaryWriter writer, Version version)
		{
			writer.Write(Encoding.ASCII.GetBytes(SpeedUp8.RoundUp()));
			writer.Write(Encoding.ASCII.GetBytes(info.Key.Max(4)));
			byte[] rawData = info.RawData;
			// Raw data is padded to a multiple of four and the padded size is stored; for example,
			// 10 bytes give a pad of 2 and a length of 12, while 8 bytes give a pad of 0.
			int pad = 4 - (rawData.Length) % 4;
			pad = pad == 4 ? 0 : pad;
			string key = info.Key;
			// For Version.PSB, only the keys returned by the listed SpeedUp6 methods get an
			// eight-byte length; every other key, and every PSD file, uses four bytes.
			if (version == Version.PSB && (key == SpeedUp6.BrightAdjust() || key == SpeedUp6.BlackAdjust() || key == SpeedUp6.ThreshAdjust() || key == SpeedUp6.VibraAdjust() || key == SpeedUp6.GradMapAdjust() || key == SpeedUp6.PhotoAdjust() || key == SpeedUp6.CPixelAdjust() || key == SpeedUp6.PostAdjust() || key == SpeedUp6.ChannelAdjust() || key == SpeedUp6.LevsAdjust() || key == SpeedUp6.CurvsAdjust() || key == SpeedUp6.ExposAdjust() || key == SpeedUp6.HueAdjust2()))
			{
				writer.Write(EndianConverter.ConvertEndian((long)(rawData.Length + pad)));
			}
			else
			{
				writer.Write(EndianConverter.ConvertEndian(rawData.Length + pad));
			}

			writer.Write(rawData);
			// The padding bytes are skipped, not written.
			writer.Seek(pad, SeekOrigin.Current);
		}

		private void Write(ImageRawData imageData, Stream stream)
		{
			BinaryWriter writer = new BinaryWriter(stream);
			// The merged image data ends the file: its compression code and then the raw bytes,
			// with no length field.
			writer.Write(EndianConverter.ConvertEndian((short)imageData.Compression));
			writer.Write(imageData.Data);
		}

		#endregion
	}
}
