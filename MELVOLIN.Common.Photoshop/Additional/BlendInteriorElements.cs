namespace MELVOLIN.Common.Photoshop.Additional
{
	using System;
	using System.ComponentModel.Composition;

	using MELVOLIN.Common.Photoshop.Extension;

	/// <summary>
	/// ‿Blend Interior Elements
	/// </summary>
	/// <example>
	/// 濫Number of knocked out items
	/// 1.BYTE 1浚uw秲 red\
	/// 2.BYTE 1浚success
	/// 3.BYTE 1浚rw
	/// 4.BYTE 1浦#
	/// 5.BYTE 1浚True潱綘
	/// </example>
	[Export(typeof(IAdditionalInfo))]
	[ExportMetadata("Key", "infx")]
	public class BlendInteriorElements : IAdditionalInfo
	{
		/// <summary>
		/// 囊
		/// </summary>
		private Boolean enable;

		/// <summary>
		/// @
		/// </summary>
		internal BlendInteriorElements(Byte[] bytes)
		{
			// Reads just the first byte; any nonzero value counts as enabled, and an empty array
			// throws.
			this.Enable = bytes[0] > 0;
		}

		/// <summary>
		/// 舩
		/// </summary>
		public BlendInteriorElements(Boolean enable)
		{
			this.Enable = enable;
		}

		/// <summary>
		/// 歗
		/// </summary>
		public Boolean Enable
		{
			get { return this.enable; }
			set { this.enable = value; }
		}

		/// <summary>
		/// w锴潽
		/// </summary>
		public override Byte[] RawData
		{
			// One boolean byte, the one read back, then three bytes of padding: true serializes as
			// 01 00 00 00.
			get { return new Byte[] { (Byte)(this.enable ? 1 : 0), 0, 0, 0 }; }
		}
	}
}
