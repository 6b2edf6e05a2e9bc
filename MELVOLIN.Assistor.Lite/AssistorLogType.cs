/*
 * Numbers the tool actions written to the usage log, each with an explicit value; LayerGuiderTool
 * passes one with every script it runs, and passes None, the only negative value, with failure
 * entries.
 */
namespace MELVOLIN.Assistor.Lite
{
    /// <summary>
    /// Assistor Log 타입입니다.
    /// </summary>
    public enum AssistorLogType
    {
        None = -1,
        LayerDescriptor_Position = 1,
        LayerDescriptor_Size = 2,
        LayerDescriptor_Distance = 3,
        LayerDescriptor_Text = 4,
        LayerDescriptor_GuideBox = 5,
        LayerDescriptor_Snips = 6,
        LayerDescriptor_Description = 7,

        GuideMaker_VerticalCenter = 8,
        GuideMaker_HorizontalCenter = 9,
        GuideMaker_Clear = 10,
        GuideMaker_Create = 11,

        Tiler = 12,
        Rounder = 13,
        
        PSDComparer = 14,

        ColorVisionSimulator = 15,
        
        NinePatch = 16,

        Invite = 17
    }
}
