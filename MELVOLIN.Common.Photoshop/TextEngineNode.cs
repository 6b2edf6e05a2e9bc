/*
 * Node holding one parsed value of type T, leaf or container.
 */
namespace MELVOLIN.Common.Photoshop
{
    class TextEngineNode<T> : TextEngineNodeBase
    {
        protected TextEngineNode()
        {
        }

        public TextEngineNode(T value)
        {
            this.Value = value;
        }

        public T Value { get; protected  set; }
    }
}
