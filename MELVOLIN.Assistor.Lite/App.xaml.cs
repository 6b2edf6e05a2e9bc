namespace MELVOLIN.Assistor.Lite {

    /// <summary>App</summary>
    public partial class App : System.Windows.Application {
    }
}
