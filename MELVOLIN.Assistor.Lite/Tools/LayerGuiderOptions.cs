using System.ComponentModel;
using MELVOLIN.Common.Settings;

namespace MELVOLIN.Assistor.Lite.Tools
{
    /// <summary>
    /// The Layer Guider's options. Each [DefaultValue] property is sent to the scripts under its
    /// name: enums by member name, the colour as an RGB colour.
    /// </summary>
    public class LayerGuiderOptions : SettingsBase
    {
        public LayerGuiderOptions()
            : base(true)
        {
        }

        /// <summary>
        /// GetPayload sends only properties that carry [DefaultValue], so a new option needs one to
        /// reach the scripts. Enum options are sent by member name, so renaming a member changes
        /// what the scripts receive.
        /// </summary>
        [DefaultValue(LayerGuiderColor.Red)]
        public LayerGuiderColor Color { get { return GetValue(() => Color); } set { SetValue(() => Color, value); } }

        [DefaultValue(LayerGuiderColorType.HEX)]
        public LayerGuiderColorType ColorType { get { return GetValue(() => ColorType); } set { SetValue(() => ColorType, value); } }

        [DefaultValue(LayerGuiderRulerUnit.Pixel)]
        public LayerGuiderRulerUnit RulerUnit { get { return GetValue(() => RulerUnit); } set { SetValue(() => RulerUnit, value); } }

        [DefaultValue(LayerGuiderTypeUnit.PX)]
        public LayerGuiderTypeUnit TypeUnit { get { return GetValue(() => TypeUnit); } set { SetValue(() => TypeUnit, value); } }

        [DefaultValue(PositionIndicatorType.Cross)]
        public PositionIndicatorType PositionIndicator { get { return GetValue(() => PositionIndicator); } set { SetValue(() => PositionIndicator, value); } }

        [DefaultValue(SizeIndicatorType.Cutted)]
        public SizeIndicatorType SizeIndicator { get { return GetValue(() => SizeIndicator); } set { SetValue(() => SizeIndicator, value); } }

        [DefaultValue(SpacingIndicatorType.Cutted)]
        public SpacingIndicatorType SpacingIndicator { get { return GetValue(() => SpacingIndicator); } set { SetValue(() => SpacingIndicator, value); } }

        [DefaultValue(SizeDisplayFormat.WidthAndHeight)]
        public SizeDisplayFormat SizeDisplayFormat { get { return GetValue(() => SizeDisplayFormat); } set { SetValue(() => SizeDisplayFormat, value); } }

        [DefaultValue(SnipsFormat.PNG)]
        public SnipsFormat SnipsFormat { get { return GetValue(() => SnipsFormat); } set { SetValue(() => SnipsFormat, value); } }

        [DefaultValue(SnipsExportScale.None)]
        public SnipsExportScale SnipsExportScale { get { return GetValue(() => SnipsExportScale); } set { SetValue(() => SnipsExportScale, value); } }

        [DefaultValue(AntialiasingType.Smooth)]
        public AntialiasingType Antialiasing { get { return GetValue(() => Antialiasing); } set { SetValue(() => Antialiasing, value); } }

        [DefaultValue(AlignmentType.LeftTop)]
        public AlignmentType Alignment { get { return GetValue(() => Alignment); } set { SetValue(() => Alignment, value); } }

        /// <summary>
        /// The RGB values the options view shows for each colour.
        /// </summary>
        public System.Drawing.Color GetColor(LayerGuiderColor color)
        {
            // Red has no case of its own. Red and any value outside the enum get the default RGB
            // 248, 48, 48. Only the Color option goes through this when the payload is built.
            switch (color)
            {
                case LayerGuiderColor.Orange: return System.Drawing.Color.FromArgb(255, 161, 40);
                case LayerGuiderColor.Green: return System.Drawing.Color.FromArgb(168, 246, 17);
                case LayerGuiderColor.Blue: return System.Drawing.Color.FromArgb(54, 196, 255);
                case LayerGuiderColor.Purple: return System.Drawing.Color.FromArgb(180, 0, 255);
                case LayerGuiderColor.Magenta: return System.Drawing.Color.FromArgb(255, 0, 156);
                case LayerGuiderColor.White: return System.Drawing.Color.FromArgb(255, 255, 255);
                case LayerGuiderColor.Black: return System.Drawing.Color.FromArgb(0, 0, 0);
                default: return System.Drawing.Color.FromArgb(248, 48, 48);
            }
        }
    }
}
