/*
 * Renders a text string into a layer's pixels with GDI+ and also records the same text, font size
 * and colour in a type-tool block that the constructor adds to AdditionalInfos. The constructor
 * must call SetImage before it builds that block, because the block's transform reads Left and
 * Bottom, and SetImage is what sets them. The engine data is a tree of EngineNode and EngineArray
 * containers holding typed leaves. The Get methods build that tree, and GetTextTransform turns it
 * into bytes for the descriptor's "txtS" item. The X and Y setters keep the block's TX and TY in
 * step when the layer is moved later.
 */
using System;
using System.Drawing;
using System.Drawing.Text;
using System.Linq;
using MELVOLIN.Common.Photoshop.Additional;
using MELVOLIN.Common.Photoshop.Undocumented;
namespace MELVOLIN.Common.Photoshop.DataType
{
	/// <summary>
	/// A layer whose bitmap comes from drawing text and which carries one type-tool entry, found
	/// later by its "TySh" key.
	/// </summary>
	public class TextLayer : Layer
	{
		/// <summary>
		/// The steps run in this order: set the name and flags, render and size the bitmap, build
		/// the warp and text descriptors, then wrap both in a TypeToolObjectSetting and append it.
		/// </summary>
		public TextLayer(string name, string text, Font font, Color color, float resolution = 72f, CompressionMethod method = CompressionMethod.RLE) : base(name)
		{
			Name = name;
			Flags = 8;
			// This call has to come first, because it sets Left and Bottom, and the transform
			// below reads both.
			SetImage(text, font, color, resolution, method);
			Descriptor warpDescriptor;
			Descriptor textDescriptor;
			warpDescriptor = new Descriptor
			{
				ClassID = "aktv",
				Items =
				{
					new DescriptorItem("AntA", "enum", new EnumData("AntA", "antiAliasSharp")),
					new DescriptorItem("Bckg", "doub", 0.0),
					new DescriptorItem("linestyleBackgroundColor", "doub", 0.0),
					new DescriptorItem("strokeTransparency", "doub", 0.0),
					new DescriptorItem("fillGradientJitter", "enum", new EnumData("ourt", "canvasTransparent"))
				}
			};
			// The Txt item stores the text followed by "\r". This is why GetTextKey and GetFontKey
			// count text.Length + 1 characters.
			textDescriptor = new Descriptor
			{
				ClassID = "txt ",
				Items =
				{
					new DescriptorItem("Txt ", "TEXT", $"{text}\r"),
					new DescriptorItem("textAntialias", "enum", new EnumData("textAntialias", "antiAliasSharp")),
					new DescriptorItem("ourt", "enum", new EnumData("ourt", "canvasTransparent")),
					new DescriptorItem("textStyleRange", "enum", new EnumData("textStyleRange", "antialiasNone")),
					new DescriptorItem("dontRasterize", "bool", 0),
					new DescriptorItem("txtS", "Objc", GetTextTransform(text, font, color))
				}
			};
			// Only XX and TT are set to 1, and the other transform fields keep their defaults.
			// After SetImage, TX is 0 and TY is the bitmap height, so a 42-pixel-high render gives
			// TY 42.
			var typeToolObjectSetting = new TypeToolObjectSetting(
				new Transform
				{
					TT = 1.0,
					TX = Left,
					TY = Bottom,
					XX = 1.0
				},
				textDescriptor, warpDescriptor, 0.0, 0.0, 0.0, 0.0);
			// The X and Y setters find this entry by key. If they are set before this line runs,
			// only the base position changes.
			AdditionalInfos.Add(typeToolObjectSetting);
		}

		/// <summary>
		/// Uses the text itself as the layer name.
		/// </summary>
		public TextLayer(string text, Font font, Color color, float resolution = 72f, CompressionMethod method = CompressionMethod.RLE) : this(text, text, font, color, resolution, method)
		{
		}

		public override int X
		{
			get
			{
				return base.X;
			}
			set
			{
				base.X = value;
				// Takes the first entry keyed "TySh". If there is none, or it is not a
				// TypeToolObjectSetting, the transform is left alone.
				TypeToolObjectSetting typeToolObjectSetting = AdditionalInfos.FirstOrDefault(k => k.Key == "TySh") as TypeToolObjectSetting;
				if (typeToolObjectSetting != null)
				{
					// TX follows the new left edge directly.
					typeToolObjectSetting.Transform.TX = value;
				}
			}
		}

		public override int Y
		{
			get
			{
				return base.Y;
			}
			set
			{
				base.Y = value;
				TypeToolObjectSetting typeToolObjectSetting = AdditionalInfos.FirstOrDefault(k => k.Key == "TySh") as TypeToolObjectSetting;
				if (typeToolObjectSetting != null)
				{
					// TY is placed at the bottom edge rather than the top, as in the constructor.
					// For example, Y = 100 with Height 42 gives TY 142.
					typeToolObjectSetting.Transform.TY = value + Height;
				}
			}
		}

		/// <summary>
		/// Measures the text on a throwaway 1 by 1 bitmap, draws it into a bitmap of exactly the
		/// rounded-up measured size, hands that bitmap to the other SetImage overload, and sets the
		/// layer bounds to that size at the origin.
		/// </summary>
		private void SetImage(string text, Font font, Color color, float resolution, CompressionMethod method)
		{
			int width;
			int height;
			RectangleF bounds;
			using (var bitmap = new Bitmap(1, 1))
			{
				// The measuring surface uses the same resolution as the drawing bitmap, so that
				// point-sized fonts measure the same in both passes.
				bitmap.SetResolution(resolution, resolution);
				using (var graphics = Graphics.FromImage(bitmap))
				{
					// The drawing pass sets the same rendering hint, so the measured box and the
					// drawn glyphs come from the same rasterising mode.
					graphics.TextRenderingHint = TextRenderingHint.SingleBitPerPixelGridFit;
					var stringFormat = new StringFormat();
					// A single range covering the whole string means the first returned region
					// holds the bounds of every character together.
					stringFormat.SetMeasurableCharacterRanges(new[]
					{
						new CharacterRange(0, text.Length)
					});
					// Measurement takes place inside a 1000 by 1000 layout box starting at the
					// origin.
					var region = graphics.MeasureCharacterRanges(text, font, new RectangleF(0f, 0f, 1000f, 1000f), stringFormat)[0];
					bounds = region.GetBounds(graphics);
					// The sizes round up, so a bound of 120.7 by 41.9 gives a 121 by 42 bitmap and
					// no glyph edge falls outside on the right or bottom.
					width = (int)System.Math.Ceiling(bounds.Width);
					height = (int)System.Math.Ceiling(bounds.Height);
					graphics.Dispose();
				}
			}
			// The drawing bitmap takes the rounded-up measured size, and Bitmap throws
			// ArgumentException when either side is zero. Empty text measures to zero, so text
			// must measure at least one pixel wide and high.
			using (var textBitmap = new Bitmap(width, height))
			{
				textBitmap.SetResolution(resolution, resolution);
				using (var textGraphics = Graphics.FromImage(textBitmap))
				{
					textGraphics.TextRenderingHint = TextRenderingHint.SingleBitPerPixelGridFit;
					// Drawing at x = -bounds.X moves the measured left edge onto column 0. For
					// example, bounds.X of 3.2 draws at -3.2. Vertically the text is drawn from y
					// = 0 with no offset.
					using (var brush = new SolidBrush(color))
						textGraphics.DrawString(text, font, brush, -bounds.X, 0f, StringFormat.GenericDefault);
					textGraphics.Dispose();
				}
				// Passes the rendered bitmap on with the caller's compression method. This happens
				// inside the using block, before the bitmap is disposed.
				SetImage(textBitmap, method);
			}
			// The bounds match the bitmap. A 121 by 42 render gives Top 0, Left 0, Bottom 42 and
			// Right 121.
			Top = 0;
			Left = 0;
			Bottom = Top + height;
			Right = Left + width;
		}

		/// <summary>
		/// Places the TextPaint, ParagraphRun and StyleRun subtrees, in that order, under one root
		/// node and returns the serialized bytes, which the constructor stores as the "txtS" item.
		/// </summary>
		private byte[] GetTextTransform(string text, Font font, Color color)
		{
			var engineNode = new EngineNode();
			engineNode.Add(this.GetTextPaint(text, font.Size, color));
			engineNode.Add(GetParagraphRun(font, color));
			engineNode.Add(GetStyleRun(font, color));
			return engineNode.ToArray();
		}

		/// <summary>
		/// Assembles the TextPaint node from the text value, the Ornt, ParagraphSheet and Grid
		/// nodes returned by GetTextKey, GetFontKey and GetTmTrKey, two fixed flags, and the Data
		/// node from GetPaintValues.
		/// </summary>
		private EngineNode GetTextPaint(string text, float size, Color color)
		{
			var engineNode = new EngineNode("TextPaint");
			// The stored value is the text with "text" in front, so "Hi" becomes "textHi".
			var engineText = new EngineText("StrVl", new[] { string.Format("text{0}", text) });
			var valuesNode = new EngineNode("Values", engineText);
			var textKey = GetTextKey(text);
			var fontKey = GetFontKey(text, size, color);
			var tmTrKey = GetTmTrKey();
			var engineInt = new EngineInt32("PerZstEx", new[] { 4 });
			var engineBool = new EngineBool("AntiAlias", new[] { true });
			engineNode.Add(valuesNode);
			engineNode.Add(textKey);
			engineNode.Add(fontKey);
			engineNode.Add(tmTrKey);
			engineNode.Add(engineInt);
			engineNode.Add(engineBool);
			engineNode.Add(GetPaintValues());
			return engineNode;
		}

		/// <summary>
		/// Builds the Ornt node. It holds a Styl node with an empty Font and a Txbr, a TextRanges
		/// array with one fully populated Style and Txbr entry, the character count, and a gridding
		/// value of 1.
		/// </summary>
		private EngineNode GetTextKey(string text)
		{
			var engineNode = new EngineNode("Ornt");
			var stylNode = new EngineNode("Styl");
			var styleNode = new EngineNode("Style");
			// new int[1], new float[n] and new bool[1] each give zero or false elements.
			// Throughout this file they write a single 0, n zeros, or false.
			var engineInt = new EngineInt32("Scrp", new int[1]);
			var fontNode = new EngineNode("Font");
			styleNode.Add(engineInt);
			styleNode.Add(fontNode);
			var txbrNode = new EngineNode("Txbr", new IEngineValue[]
			{
				new EngineFloat("DstO", new[] { 1f, 0f, 1f }),
				new EngineFloat("DstN", new float[2])
			});
			stylNode.Add(styleNode);
			stylNode.Add(txbrNode);

			// There is exactly one range entry, so every character shares one style.
			var textRanges = new EngineArray("TextRanges");
			var rangeStyleNode = new EngineNode("Style");
			rangeStyleNode.Value.Add(new EngineInt32("Scrp", new int[1]));
			var rangeFontNode = new EngineNode("Font");
			rangeFontNode.Value.Add(new EngineInt32("Prrp", new int[1]));
			rangeFontNode.Value.Add(new EngineFloat("Rlin", new float[1]));
			rangeFontNode.Value.Add(new EngineFloat("RPtP", new float[1]));
			rangeFontNode.Value.Add(new EngineFloat("0322", new float[1]));
			rangeFontNode.Value.Add(new EngineFloat("lsG2", new float[1]));
			rangeFontNode.Value.Add(new EngineFloat("020S", new float[1]));
			rangeFontNode.Value.Add(new EngineBool("020T", new[] { true }));
			rangeFontNode.Value.Add(new EngineInt32("Vrsn", new[] { 6 }));
			rangeFontNode.Value.Add(new EngineInt32("0316", new[] { 2 }));
			rangeFontNode.Value.Add(new EngineInt32("0318", new[] { 2 }));
			rangeFontNode.Value.Add(new EngineInt32("0319", new[] { 8 }));
			// Sz is fixed at 36 and does not follow the font. The font size reaches the tree only
			// through the "Size " fields in GetStyleRangesPrimary and GetSizes.
			rangeFontNode.Value.Add(new EngineFloat("Sz  ", new[] { 36f }));
			rangeFontNode.Value.Add(new EngineFloat("4Lit", new[] { 0.8f, 1f, 1.33f }));
			rangeFontNode.Value.Add(new EngineFloat("dwVL", new float[3]));
			rangeFontNode.Value.Add(new EngineFloat("dwCP", new[] { 1f, 1f, 1f }));
			rangeFontNode.Value.Add(new EngineFloat("dsLn", new[] { 1.2f }));
			rangeFontNode.Value.Add(new EngineInt32("0320", new int[1]));
			rangeFontNode.Value.Add(new EngineBool("cvC2", new bool[1]));
			rangeFontNode.Value.Add(new EngineBool("050H", new[] { true }));
			rangeFontNode.Value.Add(new EngineInt32("ScDg", new int[1]));
			rangeFontNode.Value.Add(new EngineBool("020J", new[] { true }));
			rangeStyleNode.Value.Add(rangeFontNode);
			var rangeTxbrNode = new EngineNode("Txbr", new IEngineValue[]
			{
				new EngineFloat("DstO", new[] { 1f, 0f, 1f }),
				new EngineFloat("DstN", new float[2])
			});
			textRanges.Value.Add(new EngineNode(new IEngineValue[] { rangeStyleNode, rangeTxbrNode }));

			// One more than the text length, to count the trailing "\r". "Hi" gives 3. UserBlanket
			// is set on this leaf only within this node.
			var textLength = new EngineInt32("Text", new[] { text.Length + 1 });
			textLength.UserBlanket = true;
			var textGridding = new EngineInt32("textGridding", new[] { 1 });
			engineNode.Add(stylNode);
			engineNode.Add(textRanges);
			engineNode.Add(textLength);
			engineNode.Add(textGridding);
			return engineNode;
		}

		/// <summary>
		/// Builds the ParagraphSheet node. It holds an empty Styl &gt; Txt &gt; TxtR chain, a
		/// two-entry TextRanges array, a character-count pair, and a gridding value of 2.
		/// </summary>
		private EngineNode GetFontKey(string text, float size, Color color)
		{
			var engineNode = new EngineNode("ParagraphSheet");
			var stylNode = new EngineNode("Styl", new EngineNode("Txt", new EngineNode("TxtR")));
			engineNode.Add(stylNode);
			// The two entries come from GetStyleRangesPrimary with user false and then true. They
			// differ only in LigO.
			var textRanges = new EngineArray("TextRanges", new EngineNode(new EngineNode("Txt", GetStyleRangesPrimary(false, size, color))));
			textRanges.Add(new EngineNode(new EngineNode("Txt", GetStyleRangesPrimary(true, size, color))));
			engineNode.Add(textRanges);
			// The pair is 1 and then text.Length + 1, so "Hi" gives {1, 3}.
			engineNode.Add(new EngineInt32("Text", new[] { 1, text.Length + 1 }));
			engineNode.Add(new EngineInt32("textGridding", new[] { 2 }));
			return engineNode;
		}

		/// <summary>
		/// Returns a TxtR node of fixed character settings, plus the given size and fill colour. It
		/// closely parallels the TxtR built in GetSizes, but here Rot is 28.8 and LigO follows the
		/// user argument, whereas GetSizes uses 0 and always true. A change to one is not carried
		/// over to the other.
		/// </summary>
		private EngineNode GetStyleRangesPrimary(bool user, float size, Color color)
		{
			var engineNode = new EngineNode("TxtR");
			engineNode.Value.Add(new EngineInt32("Script", new int[1]));
			engineNode.Value.Add(new EngineFloat("Size ", new[] { size }));
			engineNode.Value.Add(new EngineBool("Synthetic", new bool[1]));
			engineNode.Value.Add(new EngineBool("Fvqt", new bool[1]));
			engineNode.Value.Add(new EngineBool("dsLn", new[] { true }));
			engineNode.Value.Add(new EngineFloat("Rot ", new[] { 28.8f }));
			engineNode.Value.Add(new EngineFloat("Hlqz", new[] { 1f }));
			engineNode.Value.Add(new EngineFloat("Hglz", new[] { 1f }));
			engineNode.Value.Add(new EngineInt32("FontType", new int[1]));
			engineNode.Value.Add(new EngineBool("LigO", new[] { user }));
			engineNode.Value.Add(new EngineInt32("fld0", new int[1]));
			engineNode.Value.Add(new EngineFloat("Psn ", new float[1]));
			engineNode.Value.Add(new EngineInt32("Fld1", new int[1]));
			engineNode.Value.Add(new EngineInt32("Vsnp", new int[1]));
			engineNode.Value.Add(new EngineBool("FPUF", new bool[1]));
			engineNode.Value.Add(new EngineBool("Lold", new bool[1]));
			engineNode.Value.Add(new EngineBool("Rgtv", new[] { true }));
			engineNode.Value.Add(new EngineBool("HngP", new bool[1]));
			engineNode.Value.Add(new EngineInt32("ErgM", new[] { 2 }));
			engineNode.Value.Add(new EngineFloat("LChd", new float[1]));
			engineNode.Value.Add(new EngineInt32("Jlig", new[] { 2 }));
			engineNode.Value.Add(new EngineInt32("UprC", new int[1]));
			engineNode.Value.Add(new EngineBool("King", new bool[1]));
			// The fill colour is written as A, R, G, B scaled to 0–1. Opaque Color(255, 128, 0)
			// gives 1, 1, 0.502, 0.
			engineNode.Value.Add(new EngineNode("Clr ", new IEngineValue[]
			{
				new EngineInt32("Type", new[] { 1 }),
				new EngineFloat("Val ", new[] { color.A / 255f, color.R / 255f, color.G / 255f, color.B / 255f })
			}));
			// The stroke value is fixed at {1, 0, 0, 0} whatever the fill colour is.
			engineNode.Value.Add(new EngineNode("Strk", new IEngineValue[]
			{
				new EngineInt32("Type", new[] { 1 }),
				new EngineFloat("Val ", new[] { 1f, 0f, 0f, 0f })
			}));
			engineNode.Value.Add(new EngineBool("Fl  ", new[] { true }));
			engineNode.Value.Add(new EngineBool("Stl ", new bool[1]));
			engineNode.Value.Add(new EngineBool("Lig ", new[] { true }));
			engineNode.Value.Add(new EngineInt32("Qtnp", new[] { 1 }));
			engineNode.Value.Add(new EngineFloat("DNAS", new[] { 1f }));
			engineNode.Value.Add(new EngineInt32("Ligs", new int[1]));
			engineNode.Value.Add(new EngineBool("LClg", new bool[1]));
			engineNode.Value.Add(new EngineInt32("FDtC", new[] { 1 }));
			engineNode.Value.Add(new EngineInt32("FDtO", new[] { 2 }));
			return engineNode;
		}

		/// <summary>
		/// Builds the Grid node entirely from constants. Nothing in it depends on the text, font or
		/// colour.
		/// </summary>
		private EngineNode GetTmTrKey()
		{
			var engineNode = new EngineNode("Grid");
			engineNode.Add(new EngineBool("RefB", new bool[1]));
			engineNode.Add(new EngineBool("RrCM", new bool[1]));
			engineNode.Add(new EngineFloat("Domn", new[] { 18f }));
			engineNode.Add(new EngineFloat("Dmax", new[] { 22f }));
			engineNode.Add(new EngineNode("HARC", new IEngineValue[]
			{
				new EngineInt32("Type", new[] { 1 }),
				new EngineFloat("Val ", new[] { 0f, 0f, 0f, 1f })
			}));
			engineNode.Add(new EngineNode("VARC", new IEngineValue[]
			{
				new EngineInt32("Type", new[] { 1 }),
				new EngineFloat("Val ", new[] { 0f, 0f, 0f, 1f })
			}));
			engineNode.Add(new EngineBool("FrcG", new bool[1]));
			return engineNode;
		}

		/// <summary>
		/// Builds the Data node: a Tag of 1 and a CBox whose RBox array holds one entry. That entry
		/// nests a DomY pair and a DomX &gt; HshY &gt; Rnam chain, with X and Y set to the unit
		/// pairs {1, 0} and {0, 1}.
		/// </summary>
		private EngineNode GetPaintValues()
		{
			var engineNode = new EngineNode("Data");
			var tag = new EngineInt32("Tag ", new[] { 1 });
			var cBox = new EngineNode("CBox");
			cBox.Add(new EngineInt32("LBox", new int[1]));
			var rBox = new EngineArray("RBox");
			var rBoxEntry = new EngineNode();
			rBoxEntry.Add(new EngineInt32("Nm  ", new int[1]));
			rBoxEntry.Add(new EngineInt32("Othr", new int[1]));
			// This leaf has zero elements, unlike the single-zero leaves beside it, and is flagged
			// with UserBlanket.
			var emptyRBox = new EngineInt32("RBox", new int[0]);
			emptyRBox.UserBlanket = true;
			rBoxEntry.Add(new EngineNode("DomY", new IEngineValue[]
			{
				new EngineInt32("LBox", new int[1]),
				emptyRBox
			}));
			var domX = new EngineNode("DomX");
			var hshY = new EngineNode("HshY");
			hshY.Add(new EngineInt32("Nm  ", new int[1]));
			hshY.Add(new EngineFloat("HshX", new float[2]));
			hshY.Add(new EngineNode("Rnam", new IEngineValue[]
			{
				new EngineInt32("Nm  ", new int[1]),
				new EngineFloat("X   ", new[] { 1f, 0f }),
				new EngineFloat("Y   ", new[] { 0f, 1f }),
				new EngineFloat("Wght", new float[2])
			}));
			domX.Add(hshY);
			rBoxEntry.Add(domX);
			rBox.Add(rBoxEntry);
			cBox.Add(rBox);
			engineNode.Add(tag);
			engineNode.Add(cBox);
			return engineNode;
		}

		/// <summary>
		/// Builds the ParagraphRun node. Its body is identical to GetStyleRun apart from the node
		/// name, so edits to one must be repeated in the other to keep them equal.
		/// </summary>
		private EngineNode GetParagraphRun(Font font, Color color)
		{
			var engineNode = new EngineNode("ParagraphRun");
			var idn2 = new EngineInt32("Idn2", new int[1]);
			var intr01 = new EngineInt32("Intr01", new int[1]);
			var styles = GetStyles();
			var sizes = GetSizes(font.Size, color);
			// The Auto array holds three font entries. The caller's font name comes first,
			// followed by two fixed names. The last of these has zero Intr and Bl, where the other
			// two have 4 and 1.
			var autoFonts = new EngineArray("Auto");

			var callerFont = new EngineNode();
			callerFont.Add(new EngineText("Name", new[] { font.Name }));
			callerFont.Add(new EngineInt32("Intr", new[] { 4 }));
			callerFont.Add(new EngineInt32("Bl  ", new[] { 1 }));
			callerFont.Add(new EngineInt32("Flag", new int[1]));
			autoFonts.Add(callerFont);

			var barlowFont = new EngineNode();
			barlowFont.Add(new EngineText("Name", new[] { "BarlowCondensed-Regular" }));
			barlowFont.Add(new EngineInt32("Intr", new[] { 4 }));
			barlowFont.Add(new EngineInt32("Bl  ", new[] { 1 }));
			barlowFont.Add(new EngineInt32("Flag", new int[1]));
			autoFonts.Add(barlowFont);

			var lightFont = new EngineNode();
			lightFont.Add(new EngineText("Name", new[] { "Light" }));
			lightFont.Add(new EngineInt32("Intr", new int[1]));
			lightFont.Add(new EngineInt32("Bl  ", new int[1]));
			lightFont.Add(new EngineInt32("Flag", new int[1]));
			autoFonts.Add(lightFont);

			engineNode.Add(idn2);
			engineNode.Add(intr01);
			engineNode.Add(styles);
			engineNode.Add(sizes);
			engineNode.Add(autoFonts);
			// These five values are constants and do not follow the font that was passed in.
			engineNode.Add(new EngineFloat("Orientation", new[] { 0.583f }));
			engineNode.Add(new EngineFloat("Ductus", new[] { 0.333f }));
			engineNode.Add(new EngineFloat("Heft", new[] { 0.583f }));
			engineNode.Add(new EngineFloat("Contrast", new[] { 0.333f }));
			engineNode.Add(new EngineFloat("SmoothFlatness", new[] { 0.7f }));
			return engineNode;
		}

		/// <summary>
		/// Returns a RunArray with one "val" entry whose Font node matches the range font in
		/// GetTextKey, except that 050H and 020J are false here. Each call builds new nodes, so
		/// ParagraphRun and StyleRun never share children.
		/// </summary>
		private EngineArray GetStyles()
		{
			var engineArray = new EngineArray("RunArray");
			var engineNode = new EngineNode();
			engineNode.Add(new EngineText("Name", new[] { "val" }));
			engineNode.Add(new EngineInt32("Scrp", new int[1]));
			var fontNode = new EngineNode("Font");
			fontNode.Add(new EngineInt32("Prrp", new int[1]));
			fontNode.Add(new EngineFloat("Rlin", new float[1]));
			fontNode.Add(new EngineFloat("RPtP", new float[1]));
			fontNode.Add(new EngineFloat("0322", new float[1]));
			fontNode.Add(new EngineFloat("lsG2", new float[1]));
			fontNode.Add(new EngineFloat("020S", new float[1]));
			fontNode.Add(new EngineBool("020T", new[] { true }));
			fontNode.Add(new EngineInt32("Vrsn", new[] { 6 }));
			fontNode.Add(new EngineInt32("0316", new[] { 2 }));
			fontNode.Add(new EngineInt32("0318", new[] { 2 }));
			fontNode.Add(new EngineInt32("0319", new[] { 8 }));
			fontNode.Add(new EngineFloat("Sz  ", new[] { 36f }));
			fontNode.Add(new EngineFloat("4Lit", new[] { 0.8f, 1f, 1.33f }));
			fontNode.Add(new EngineFloat("dwVL", new float[3]));
			fontNode.Add(new EngineFloat("dwCP", new[] { 1f, 1f, 1f }));
			fontNode.Add(new EngineFloat("dsLn", new[] { 1.2f }));
			fontNode.Add(new EngineInt32("0320", new int[1]));
			fontNode.Add(new EngineBool("cvC2", new bool[1]));
			fontNode.Add(new EngineBool("050H", new bool[1]));
			fontNode.Add(new EngineInt32("ScDg", new int[1]));
			fontNode.Add(new EngineBool("020J", new bool[1]));
			engineNode.Add(fontNode);
			engineArray.Add(engineNode);
			return engineArray;
		}

		/// <summary>
		/// Returns a RunLengthArray with one "val" entry wrapping a TxtR node. That node carries
		/// the font size and the colour in the same A, R, G, B scaling as GetStyleRangesPrimary.
		/// </summary>
		private EngineArray GetSizes(float size, Color color)
		{
			var engineArray = new EngineArray("RunLengthArray");
			var engineNode = new EngineNode();
			engineNode.Add(new EngineText("Name", new[] { "val" }));
			var txtRNode = new EngineNode("TxtR");
			txtRNode.Value.Add(new EngineInt32("Script", new int[1]));
			txtRNode.Value.Add(new EngineFloat("Size ", new[] { size }));
			txtRNode.Value.Add(new EngineBool("Synthetic", new bool[1]));
			txtRNode.Value.Add(new EngineBool("Fvqt", new bool[1]));
			txtRNode.Value.Add(new EngineBool("dsLn", new[] { true }));
			// Rot is zero here, while GetStyleRangesPrimary writes 28.8.
			txtRNode.Value.Add(new EngineFloat("Rot ", new float[1]));
			txtRNode.Value.Add(new EngineFloat("Hlqz", new[] { 1f }));
			txtRNode.Value.Add(new EngineFloat("Hglz", new[] { 1f }));
			txtRNode.Value.Add(new EngineInt32("FontType", new int[1]));
			txtRNode.Value.Add(new EngineBool("LigO", new[] { true }));
			txtRNode.Value.Add(new EngineInt32("fld0", new int[1]));
			txtRNode.Value.Add(new EngineFloat("Psn ", new float[1]));
			txtRNode.Value.Add(new EngineInt32("Fld1", new int[1]));
			txtRNode.Value.Add(new EngineInt32("Vsnp", new int[1]));
			txtRNode.Value.Add(new EngineBool("FPUF", new bool[1]));
			txtRNode.Value.Add(new EngineBool("Lold", new bool[1]));
			txtRNode.Value.Add(new EngineBool("Rgtv", new[] { true }));
			txtRNode.Value.Add(new EngineBool("HngP", new bool[1]));
			txtRNode.Value.Add(new EngineInt32("ErgM", new[] { 2 }));
			txtRNode.Value.Add(new EngineFloat("LChd", new float[1]));
			txtRNode.Value.Add(new EngineInt32("Jlig", new[] { 2 }));
			txtRNode.Value.Add(new EngineInt32("UprC", new int[1]));
			txtRNode.Value.Add(new EngineBool("King", new bool[1]));
			txtRNode.Value.Add(new EngineNode("Clr ", new IEngineValue[]
			{
				new EngineInt32("Type", new[] { 1 }),
				new EngineFloat("Val ", new[] { color.A / 255f, color.R / 255f, color.G / 255f, color.B / 255f })
			}));
			txtRNode.Value.Add(new EngineNode("Strk", new IEngineValue[]
			{
				new EngineInt32("Type", new[] { 1 }),
				new EngineFloat("Val ", new[] { 1f, 0f, 0f, 0f })
			}));
			txtRNode.Value.Add(new EngineBool("Fl  ", new[] { true }));
			txtRNode.Value.Add(new EngineBool("Stl ", new bool[1]));
			txtRNode.Value.Add(new EngineBool("Lig ", new[] { true }));
			txtRNode.Value.Add(new EngineInt32("Qtnp", new[] { 1 }));
			txtRNode.Value.Add(new EngineFloat("DNAS", new[] { 1f }));
			txtRNode.Value.Add(new EngineInt32("Ligs", new int[1]));
			txtRNode.Value.Add(new EngineBool("LClg", new bool[1]));
			txtRNode.Value.Add(new EngineInt32("FDtC", new[] { 1 }));
			txtRNode.Value.Add(new EngineInt32("FDtO", new[] { 2 }));
			engineNode.Add(txtRNode);
			engineArray.Add(engineNode);
			return engineArray;
		}

		/// <summary>
		/// Builds the StyleRun node, which mirrors GetParagraphRun field for field, including the
		/// three Auto font entries and the five fixed floats.
		/// </summary>
		private EngineNode GetStyleRun(Font font, Color color)
		{
			var engineNode = new EngineNode("StyleRun");
			var idn2 = new EngineInt32("Idn2", new int[1]);
			var intr01 = new EngineInt32("Intr01", new int[1]);
			var styles = GetStyles();
			var sizes = GetSizes(font.Size, color);
			var autoFonts = new EngineArray("Auto");

			var callerFont = new EngineNode();
			callerFont.Add(new EngineText("Name", new[] { font.Name }));
			callerFont.Add(new EngineInt32("Intr", new[] { 4 }));
			callerFont.Add(new EngineInt32("Bl  ", new[] { 1 }));
			callerFont.Add(new EngineInt32("Flag", new int[1]));
			autoFonts.Add(callerFont);

			var barlowFont = new EngineNode();
			barlowFont.Add(new EngineText("Name", new[] { "BarlowCondensed-Regular" }));
			barlowFont.Add(new EngineInt32("Intr", new[] { 4 }));
			barlowFont.Add(new EngineInt32("Bl  ", new[] { 1 }));
			barlowFont.Add(new EngineInt32("Flag", new int[1]));
			autoFonts.Add(barlowFont);

			var lightFont = new EngineNode();
			lightFont.Add(new EngineText("Name", new[] { "Light" }));
			lightFont.Add(new EngineInt32("Intr", new int[1]));
			lightFont.Add(new EngineInt32("Bl  ", new int[1]));
			lightFont.Add(new EngineInt32("Flag", new int[1]));
			autoFonts.Add(lightFont);

			engineNode.Add(idn2);
			engineNode.Add(intr01);
			engineNode.Add(styles);
			engineNode.Add(sizes);
			engineNode.Add(autoFonts);
			engineNode.Add(new EngineFloat("Orientation", new[] { 0.583f }));
			engineNode.Add(new EngineFloat("Ductus", new[] { 0.333f }));
			engineNode.Add(new EngineFloat("Heft", new[] { 0.583f }));
			engineNode.Add(new EngineFloat("Contrast", new[] { 0.333f }));
			engineNode.Add(new EngineFloat("SmoothFlatness", new[] { 0.7f }));
			return engineNode;
		}
	}
}
