/*
 * Reads and writes the "FMsk" block as 10 color-space bytes followed by a 16-bit opacity.
 * ConvertEndian swaps the opacity's byte order on both read and write, so a parsed block writes
 * back in the same layout.
 */
namespace MELVOLIN.Common.Photoshop.Additional
{
	using System;
	using System.ComponentModel.Composition;
	using System.IO;

	using MELVOLIN.Common.Photoshop.Extension;

	/// <summary>
	/// 怞Layer Mask As Global Mask
	/// </summary>
	[Export(typeof(IAdditionalInfo))]
	[ExportMetadata("Key", "FMsk")]
	public class FilterMask : IAdditionalInfo
	{
		/// <summary>
		/// 購
		/// </summary>
		private Byte[] colorSpace;

		/// <summary>
		/// 吰
		/// </summary>
		private Int16 opacity;

		/// <summary>
		/// @
		/// </summary>
		internal FilterMask(Byte[] bytes)
		{
			using (var stream = new MemoryStream(bytes))
			{
				var reader = new BinaryReader(stream);

				this.ColorSpace = reader.ReadBytes(10);
				// ReadInt16 throws EndOfStreamException if fewer than two bytes remain after the
				// color-space bytes.
				this.Opacity = reader.ReadInt16().ConvertEndian();
			}
		}

		/// <summary>
		/// 購
		/// </summary>
		public Byte[] ColorSpace
		{
			get { return (this.colorSpace); }
			set { this.colorSpace = value; }
		}

		/// <summary>
		/// 吰
		/// </summary>
		public Int16 Opacity
		{
			get { return (this.opacity); }
			set { this.opacity = value; }
		}

		/// <summary>
		/// w锴潽
		/// </summary>
		public override Byte[] RawData
		{
			get
			{
				using (var stream = new MemoryStream())
				{
					var writer = new BinaryWriter(stream);
					writer.Write(this.ColorSpace);
					// The output length is ColorSpace's length plus two, so a parsed block gives
					// 12 bytes.
					writer.Write(this.Opacity.ConvertEndian());

					return (stream.ToArray());
				}
			}
		}
	}
}
