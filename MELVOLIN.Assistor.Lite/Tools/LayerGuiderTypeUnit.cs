/*
 * Lists three type units, PX, PT and SP, numbered from one.
 */
namespace MELVOLIN.Assistor.Lite.Tools
{
    public enum LayerGuiderTypeUnit
    {
        PX = 1,
        PT = 2,
        SP = 3,
    }
}
