/*
 * A modal Metro window edits a LayerGuiderOptions object set as its DataContext. The Save command
 * sets DialogResult to true, which closes the window and makes ShowDialog return true. Closing it
 * any other way gives false.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MELVOLIN.Common.WPF.Theme.Metro.Controls;

namespace MELVOLIN.Assistor.Lite.Tools
{
    /// <summary>
    /// LayerGuiderOptionsView.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class LayerGuiderOptionsView : MetroWindow
    {
        public LayerGuiderOptionsView(LayerGuiderOptions options)
        {
            if (options == null) throw new NullReferenceException("options");

            InitializeComponent();

            this.DataContext = options;
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.Save, OnSaveCommand));
        }

        void OnSaveCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // Setting DialogResult on a modal window also closes it.
            this.DialogResult = true;
        }
    }
}
