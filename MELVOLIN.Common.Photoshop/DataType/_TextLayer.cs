/*
 * Represents a text layer whose text and per-run font settings are read lazily from its type tool
 * additional info. The first read of FontInfos calls parseTextInfo, which decodes the text, walks
 * each text engine block's font set and style runs, and builds one FontInfo per run. Text stays
 * null until that first read. Any failure during parsing is swallowed, leaving whatever entries
 * were added before it.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Drawing.Text;

using MELVOLIN.Common.Photoshop.Additional;
namespace MELVOLIN.Common.Photoshop.DataType
{
    internal class _TextLayer : _Layer
    {
        public List<FontInfo> FontInfos
        {
            get
            {
                // Null means the info has not been parsed yet; parseTextInfo assigns the list
                // before anything can fail, so parsing runs at most once even when it throws
                // partway.
                if (_fontInfos == null)
                {
                    parseTextInfo();
                }
                return _fontInfos;
            }
        }
        public string Text
        {
            get { return _text; }
        }
        List<FontInfo> _fontInfos;
        private int _fontResolution;
        /// <summary>
        /// fontResolution is copied unchanged into every FontInfo that parseTextInfo builds.
        /// </summary>
        internal _TextLayer(_LayerRecord basicInfo, _LayerImageData imageData, Dictionary<string, _AdditionalLayerInfo> additionalInfoDic, int fontResolution)
            : base(basicInfo, imageData, additionalInfoDic)
        {
            _fontResolution = fontResolution;
        }
        string _text;

        private void parseTextInfo()
        {
           
            _fontInfos = new List<FontInfo>();
            // Any missing key, failed cast or out-of-range index throws here and is caught below,
            // so the list keeps only the runs added before the failure.
            try{
                string key = PhotoshopFileType.TYPE_TOOL_OBJECT_SETTING;
                TypeToolObjectSetting setting = AdditionalInfoReader.Parse(key, _additionalInfoDic[key].Data) as TypeToolObjectSetting;
               
                DescriptorItem item;
                item = setting.TextData.Items.FirstOrDefault(i => i.Key == "Txt ");
                // The Txt item is decoded as big-endian UTF-16; trailing NUL characters are then
                // removed and each carriage return becomes a line feed.
                setText(Encoding.BigEndianUnicode.GetString(item.Data as byte[]));
                _text = Text.TrimEnd('\0');
                _text = Text.Replace('\r', '\n');
               
                // Every descriptor item typed tdta is treated as a text engine block, decoded as
                // ASCII and parsed into a node tree.
                IEnumerable<DescriptorItem> engineList = setting.TextData.Items.Where(i => i.Type == "tdta");
                foreach (DescriptorItem engine in engineList)
                {
                    string dataStr = Encoding.ASCII.GetString(engine.Data as byte[]);
                    var node = TextEngineNodeBase.Parse(ref dataStr);

                    TextEngineDictionary rootDic = node.TryGetValue("EngineDict") as TextEngineDictionary;

                    TextEngineArray fontNameArray = rootDic.TryGetValue("DocumentResources").TryGetValue("FontSet") as TextEngineArray;
                    List<string> fontNameList = new List<string>();
                    // Font names are kept in FontSet order so that the Font index in each style
                    // run can pick its family.
                    foreach (TextEngineDictionary fontDic in fontNameArray.Value)
                    {
                        fontNameList.Add((fontDic.TryGetValue("Name") as TextEngineString).Value);
                    }

                    TextEngineArray propertiesArray = rootDic.TryGetValue("StyleRun").TryGetValue("RunArray") as TextEngineArray;
                    foreach (TextEngineDictionary styleDic in propertiesArray.Value)
                    {
                        var styleSheetDic = styleDic.TryGetValue("StyleSheet").TryGetValue("StyleSheetData") as TextEngineDictionary;
                        // Font is stored as a double and truncated to an int, which is used as an
                        // index into fontNameList.
                        int fontIndex = (int)(styleSheetDic.TryGetValue("Font") as TextEngineNode<double>).Value;
                        double fontSize = (styleSheetDic.TryGetValue("FontSize") as TextEngineNode<double>).Value;
                        int fontResolution = _fontResolution;
                        bool syntheticBold = (styleSheetDic.TryGetValue("SyntheticBold") as TextEngineNode<bool>).Value;
                        bool syntheticItalic = (styleSheetDic.TryGetValue("SyntheticItalic") as TextEngineNode<bool>).Value;
                        bool underline = (styleSheetDic.TryGetValue("Underline") as TextEngineNode<bool>).Value;
                        bool strikethrough = (styleSheetDic.TryGetValue("Strikethrough") as TextEngineNode<bool>).Value;
                        // Values holds alpha, red, green and blue as fractions at indexes 0 to 3;
                        // each is scaled by 255 and truncated, so 0.5 becomes 127 and 1.0 becomes
                        // 255.
                        int fillColorR = (int)(((styleSheetDic.TryGetValue("FillColor").TryGetValue("Values") as TextEngineArray).Value[1] as TextEngineNode<double>).Value * 255);
                        int fillColorG = (int)(((styleSheetDic.TryGetValue("FillColor").TryGetValue("Values") as TextEngineArray).Value[2] as TextEngineNode<double>).Value * 255);
                        int fillColorB = (int)(((styleSheetDic.TryGetValue("FillColor").TryGetValue("Values") as TextEngineArray).Value[3] as TextEngineNode<double>).Value * 255);
                        int fillColorA = (int)(((styleSheetDic.TryGetValue("FillColor").TryGetValue("Values") as TextEngineArray).Value[0] as TextEngineNode<double>).Value * 255);


                        Color fillColor = Color.FromArgb(fillColorA, fillColorR, fillColorG, fillColorB);

                        FontInfo info = new FontInfo();
                        info.Bold = syntheticBold;
                        info.FillColor = fillColor;
                        info.FontFamily = fontNameList[fontIndex];
                        info.Italic = syntheticItalic;
                        info.Size = fontSize;
                        info.Resolution = fontResolution;
                        info.Strikethrough = strikethrough;
                        info.Underline = underline;
                        // One FontInfo is added per style run, in run order, across all text
                        // engine blocks.
                        _fontInfos.Add(info);
                    
                    }
                }
            }catch(Exception){
            }

        }
        private void setText(String value)
        {
            _text = value;
        }
    }
}
