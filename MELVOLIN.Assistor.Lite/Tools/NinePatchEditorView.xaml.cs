/*
 * A Metro-styled window whose constructor only builds its XAML-defined content; it has no logic of
 * its own.
 */
using System.Windows;
using System.Windows.Controls;
using MELVOLIN.Common.WPF.Theme.Metro.Controls;

namespace MELVOLIN.Assistor.Lite.Tools
{
    /// <summary>
    /// NinePatchEditorView.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class NinePatchEditorView : MetroWindow
    {
        public NinePatchEditorView()
        {
            InitializeComponent();
        }

    }
}
