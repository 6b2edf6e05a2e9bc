namespace MELVOLIN.Common.Photoshop.Additional
{
	using System;
	using System.Linq;

	/// <summary>
	/// l\銡h砑^蟚揱秇兼g浤Ы
	/// </summary>
	/// <example>
	///	Layer information暠齱 unknown 覒dI杬瘟4B睿潽
	///	抋uf蚌綘「秲舔蘴px僇\袦f秤0轠敘1\
	///	u1B詟w睿戞睿濫畟潤囊^k鑧懌椷
	///	若Layer information暠齱 4B k畟潤娹t仠wl\
	/// </example>
	public abstract class IAdditionalInfo
	{
		/// <summary>
		/// w锴潽
		/// </summary>
		public abstract Byte[] RawData { get; }

		/// <summary>
		/// w迡h
		/// </summary>
		public virtual String Key
		{
			get
			{
				// The key comes from the ExportMetadata attribute on the concrete type; Single
				// throws when the type has no "Key" entry, so subclasses without one must override
				// Key.
				var meta = Attribute.GetCustomAttributes(this.GetType()).OfType<System.ComponentModel.Composition.ExportMetadataAttribute>();
				return (meta.Single(n => n.Name == "Key").Value.ToString());
			}
		}
	}
}
