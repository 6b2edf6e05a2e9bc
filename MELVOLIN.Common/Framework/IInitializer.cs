namespace MELVOLIN.Common.Framework
{
    /// <summary>
    /// Common base of the application and context initializers.
    /// </summary>
    public interface IInitializer
    {
    }
}
