using System.Windows;

namespace MELVOLIN.Common.WPF.Theme.Metro.Controls
{
    /// <summary>
    /// The window of the Metro theme: it takes the theme's MetroWindow style, derived windows too.
    /// </summary>
    public class MetroWindow : Window
    {
        public MetroWindow()
        {
            SetResourceReference(StyleProperty, typeof(MetroWindow));
        }
    }
}
