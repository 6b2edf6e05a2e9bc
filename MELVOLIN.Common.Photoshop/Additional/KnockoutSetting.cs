namespace MELVOLIN.Common.Photoshop.Additional
{
	using System;
	using System.ComponentModel.Composition;

	using MELVOLIN.Common.Photoshop.Extension;

	/// <summary>
	/// 猏Knockout Setting
	/// </summary>
	[Export(typeof(IAdditionalInfo))]
	[ExportMetadata("Key", "knko")]
	public class KnockoutSetting : IAdditionalInfo
	{
		/// <summary>
		/// 囊
		/// </summary>
		private Boolean enable;

		/// <summary>
		/// @
		/// </summary>
		internal KnockoutSetting(Byte[] bytes)
		{
			this.Enable = bytes[0] > 0;
		}

		/// <summary>
		/// 舩
		/// </summary>
		public KnockoutSetting(Boolean enable)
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
			// One boolean byte, the one read back, then three bytes of padding.
			get { return new Byte[] { (Byte)(this.enable ? 1 : 0), 0, 0, 0 }; }
		}
	}
}
