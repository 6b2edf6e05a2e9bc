/*
 * Node the parser returns for the null keyword; it carries no value.
 */
namespace MELVOLIN.Common.Photoshop
{
    class TextEngineNullNode : TextEngineNodeBase
    {
        public TextEngineNullNode()
        {
        }
    }
}
