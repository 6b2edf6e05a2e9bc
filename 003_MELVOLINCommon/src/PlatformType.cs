namespace MELVOLIN.Common
{
    public enum PlatformType
    {
        Windows,
        Linux,
        Mac,
    }
}
