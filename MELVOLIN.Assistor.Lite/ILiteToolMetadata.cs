/*
 * Describes a tool's display metadata: a name, two icon strings, enabled and visible flags, and a
 * size. The DefaultValue attributes only declare defaults as metadata and set nothing themselves.
 */
using System.ComponentModel;


namespace MELVOLIN.Assistor.Lite
{
    public interface ILiteToolMetadata
    {
        [DefaultValue(null)]
        string Name { get; }

        [DefaultValue(null)]
        string IconNormal { get; }
        [DefaultValue(null)]
        string IconSelected { get; }

        [DefaultValue(true)]
        bool IsEnabled { get; }
        [DefaultValue(true)]
        bool IsVisible { get; }

        [DefaultValue(243d)]
        double Width { get; }
        [DefaultValue(300d)]
        double Height { get; }
    }
}
