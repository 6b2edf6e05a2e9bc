/*
 * Lists fifteen script operations, numbered implicitly from Position = 0 to Capture = 14.
 */
namespace MELVOLIN.Common.Photoshop.Script
{
    public enum ScriptMethodType
    {
        Position,
        Size,
        Text,
        Distance,
        GuideBox,
        Snips,
        Description,
        Document,
        Guides,
        GuidesHCenter,
        GuidesVCenter,
        GuidesClear,
        Rounder,
        Tiler,
        Capture
    }
}
