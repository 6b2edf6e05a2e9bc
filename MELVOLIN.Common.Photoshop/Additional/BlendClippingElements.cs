namespace MELVOLIN.Common.Photoshop.Additional
{
	using System;
	using System.ComponentModel.Composition;

	using MELVOLIN.Common.Photoshop.Extension;

	/// <summary>
	/// 勗Transparency Shapes Layer
	/// </summary>
	[Export(typeof(IAdditionalInfo))]
	[ExportMetadata("Key", "clbl")]
	public class BlendClippingElements : IAdditionalInfo
	{
		/// <summary>
		/// 囊
		/// </summary>
		private Boolean enable;

		/// <summary>
		/// @
		/// </summary>
		internal BlendClippingElements(Byte[] bytes)
		{
			// Only the first byte is read, so any nonzero value means enabled; an empty array
			// throws.
			this.Enable = bytes[0] > 0;
		}

		/// <summary>
		/// 舩
		/// </summary>
		public BlendClippingElements(Boolean enable)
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
			// One boolean byte, the one the reader looks at, then three bytes of padding: true
			// gives 01 00 00 00.
			get { return new Byte[] { (Byte)(this.enable ? 1 : 0), 0, 0, 0 }; }
		}
	}
}
