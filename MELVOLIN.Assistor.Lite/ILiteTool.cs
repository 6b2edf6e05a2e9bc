namespace MELVOLIN.Assistor.Lite
{
    /// <summary>
    /// A tool that MainWindow hosts; tools are MEF exports with <see cref="ILiteToolMetadata"/>.
    /// </summary>
    public interface ILiteTool
    {
    }
}
