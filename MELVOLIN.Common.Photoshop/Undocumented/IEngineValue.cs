/*
 * Common contract for serializable entries: a readable Name, plus ToArray producing the entry's
 * bytes.
 */
namespace MELVOLIN.Common.Photoshop.Undocumented
{
    public interface IEngineValue
    {
        string Name { get; }
        byte[] ToArray();
    }
}
