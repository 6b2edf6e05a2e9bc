/*
 * Maps block keys to the IAdditionalInfo types exported with a "Key" metadata value, and builds
 * the matching object from raw bytes. The static instance field runs the private constructor once
 * to fill the shared dictionary, which Parse then reads.
 */
namespace MELVOLIN.Common.Photoshop.Additional
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel.Composition;
	using System.Globalization;
	using System.Linq;
	using System.Reflection;

	using MELVOLIN.Common.Framework;
	using MELVOLIN.Common.Photoshop.DataType;

	/// <summary>
	/// 拽
	/// </summary>
	internal class AdditionalInfoReader
	{
		/// <summary>
		/// 敕
		/// </summary>
		private AdditionalInfoReader()
		{
			// additionalDictionary is declared before instance, so its initializer has already run
			// when this constructor fills it.
			MEFEnvironment.RegisterAssembly(typeof(AdditionalInfoReader).Assembly);

			foreach (var type in MEFEnvironment.GetExportedTypes<IAdditionalInfo>())
			{
				var meta = Attribute.GetCustomAttributes(type).OfType<ExportMetadataAttribute>();
				// Single throws unless the type has exactly one "Key" entry.
				var key = meta.Single(n => n.Name == "Key").Value.ToString();

				// Add throws if two exported types share a key.
				additionalDictionary.Add(key, type);
			}
		}

		/// <summary>
		/// 浬
		/// </summary>
		private static Dictionary<String, Type> additionalDictionary = new Dictionary<String, Type>();

		/// <summary>
		/// 瀟
		/// </summary>
		private static AdditionalInfoReader instance = new AdditionalInfoReader();

		/// <summary>
		/// 浤
		/// </summary>
		public static IAdditionalInfo Parse(String key, Byte[] rawData)
		{
			Type additionalType;

			if (additionalDictionary.TryGetValue(key, out additionalType))
			{
				// Builds the type through its non-public constructor that takes the byte array.
				return Activator.CreateInstance(additionalType, BindingFlags.Instance | BindingFlags.NonPublic, null, new Object[] { rawData }, CultureInfo.CurrentCulture) as IAdditionalInfo;
			}
			else
			{
				// Keys with no exported type keep their bytes in a generic AdditionalLayerInfo.
				return new AdditionalLayerInfo(key, rawData);
			}
		}
	}
}
