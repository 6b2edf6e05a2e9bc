using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace MELVOLIN.Common.Controls.ContentPresenters
{
    /// <summary>
    /// Presents one TextBox whose text is bound two-way to Text; the TextBox's events bubble
    /// through the presenter with the TextBox as their source.
    /// </summary>
    public class TextBoxPresenter : ContentControl
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(TextBoxPresenter),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public TextBoxPresenter()
        {
            var textBox = new TextBox();
            textBox.SetBinding(TextBox.TextProperty, new Binding("Text") { Source = this, Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
            Content = textBox;
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }
    }
}
