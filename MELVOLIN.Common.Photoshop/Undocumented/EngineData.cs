/*
 * Class with only an empty parameterless constructor; it holds no state.
 */
namespace MELVOLIN.Common.Photoshop.Undocumented
{
    class EngineData
    {
        public EngineData()
        {
        }
    }
}
