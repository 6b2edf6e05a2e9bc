/*
 * Combines two tools in one panel: a unit converter and a color picker with hex and RGB fields.
 * Typing a number or choosing a source unit converts the value into twelve units, one text field
 * each. The color side keeps a single SelectedColor; the hex and RGB fields write into it when
 * they hold valid text, and each change rebinds both fields to show it. Checking the picker
 * captures the mouse and samples the screen pixel under the pointer on each move, until a left
 * click or unchecking stops it.
 */
using System;
using System.ComponentModel.Composition;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using MELVOLIN.Common;
using MELVOLIN.Common.Converter;
using MELVOLIN.Common.Input;
using MELVOLIN.Common.Math;
using MELVOLIN.Common.Threading;

namespace MELVOLIN.Assistor.Lite.Tools
{
	[Export(typeof(ILiteTool))]
	[ExportMetadata("Name", "Unit Converter")]
	[ExportMetadata("IconNormal", @"/MELVOLIN.Assistor.Lite;component/Resources/Tools/icon_unit_nor.png")]
	[ExportMetadata("IconSelected", @"/MELVOLIN.Assistor.Lite;component/Resources/Tools/icon_unit_sel.png")]
	[ExportMetadata("MEF_ENVIRONMENT_METADATA_ORDER", 2)]
	[ExportMetadata("Height", 428d)]
	public partial class UnitConverter : UserControl, ILiteTool
	{
		/// <summary>
		/// The one color that the hex field, the RGB field and the picker all read and write; it
		/// starts black.
		/// </summary>
		public static readonly DependencyProperty SelectedColorProperty = DependencyProperty.Register("SelectedColor", typeof(Color), typeof(UnitConverter), new UIPropertyMetadata(Colors.Black));
		private Cursor _dropperCursor;
		/// <summary>
		/// True only between StartHook and StopHook, so repeated Checked or Unchecked events do not
		/// attach or detach the mouse handlers twice.
		/// </summary>
		private bool _isStarted;
		private MELVOLIN.Common.Input.Mouse _mouse = new MELVOLIN.Common.Input.Mouse();
		/// <summary>
		/// Each mouse move passes Update through this task instead of sampling directly.
		/// </summary>
		private readonly CancellationTask _cancellationTask;

		#region Properties
		public Color SelectedColor
		{
			get { return (Color)GetValue(SelectedColorProperty); }
			set { SetValue(SelectedColorProperty, value); }
		}
		#endregion

		#region Constructors
		public UnitConverter()
		{
			InitializeComponent();
			_cancellationTask = new CancellationTask();
			Hex.AddHandler(TextBoxBase.TextChangedEvent, new TextChangedEventHandler(Hex_TextChanged));
			Rgb.AddHandler(TextBoxBase.TextChangedEvent, new TextChangedEventHandler(Rgb_TextChanged));
			Picker.Checked += new RoutedEventHandler(Picker_Checked);
			Picker.Unchecked += new RoutedEventHandler(Picker_Unchecked);
			CursorConverter cc = new CursorConverter();
			_dropperCursor = cc.ConvertFromString("pack://application:,,,/Resources/dropper.cur") as Cursor;
			Unit.SelectedItem = UnitType.Pixel;
		}
		#endregion

		#region Event Handlers
		private void Update(object state)
		{
			// Sampling runs on the UI thread at Input priority; the pointer position relative to
			// this control is turned into screen coordinates, which GetPixel needs.
			Dispatcher.Invoke(
				  new Action(() =>
				  {
					  var point = System.Windows.Input.Mouse.GetPosition(this);
					  var screenPoint = PointToScreen(point);
					  var color = GetPixelColor((int)screenPoint.X, (int)screenPoint.Y);
					  SelectedColor = color;
				  }),
				  DispatcherPriority.Input, null);
		}

		private void Picker_Unchecked(object sender, RoutedEventArgs e)
		{
			StopHook();
		}

		private void Picker_Checked(object sender, RoutedEventArgs e)
		{
			StartHook();
		}

		#endregion
		#region Methods
		private Color GetPixelColor(int x, int y)
		{
			// Reads one pixel through the screen's device context and releases the context right
			// after.
			IntPtr desktop = Native.GetDC(IntPtr.Zero);
			uint pixel = Native.GetPixel(desktop, x, y);
			Native.ReleaseDC(IntPtr.Zero, desktop);
			// GetPixel packs red in the low byte, then green, then blue, so 0x00336699 gives R
			// 0x99, G 0x66, B 0x33; alpha is forced to opaque.
			Color pixelColor = Color.FromArgb((byte)255
				, (byte)((pixel & 0x000000FF))
				, (byte)((pixel & 0x0000FF00) >> 8),
				(byte)((pixel & 0x00FF0000) >> 16));
			return pixelColor;
		}

		private void StartHook()
		{
			if (_isStarted) return;
			_isStarted = true;
			Cursor = _dropperCursor;
			// The center of the color swatch, in screen coordinates, is where the picking gesture
			// starts.
			Point currentMouse = ColorView.PointToScreen(new Point(ColorView.ActualWidth / 2, ColorView.ActualHeight / 2));
			_mouse.LButtonDown((int)currentMouse.X, (int)currentMouse.Y);
			// Capture keeps MouseMove events coming while the pointer is outside this control, so
			// pixels anywhere on screen can be sampled.
			CaptureMouse();
			// Pending input is processed before the handlers are attached, so input already queued
			// does not reach ColorConverter_MouseDown and end picking at once.
			DispatcherHelper.DoEvents();
			MouseMove += new MouseEventHandler(ColorConverter_MouseMove);
			MouseLeftButtonDown += new MouseButtonEventHandler(ColorConverter_MouseDown);
		}

		private void ColorConverter_MouseDown(object sender, MouseButtonEventArgs e)
		{
			// Unchecking raises Picker_Unchecked, which calls StopHook; a click therefore ends
			// picking and keeps the last sampled color.
			Picker.IsChecked = false;
		}

		private void ColorConverter_MouseMove(object sender, MouseEventArgs e)
		{
			_cancellationTask.Continue(Update, null);
		}

		private void StopHook()
		{
			if (!_isStarted) return;
			_isStarted = false;
			// Removing through new delegate instances works because delegates compare equal by
			// target and method.
			MouseMove -= new MouseEventHandler(ColorConverter_MouseMove);
			MouseLeftButtonDown -= new MouseButtonEventHandler(ColorConverter_MouseDown);
			Cursor = null;
			if (IsMouseCaptured) ReleaseMouseCapture();
		}

		protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
		{
			base.OnPropertyChanged(e);
			// Both fields are bound again on every color change. Setting the same color a field
			// has just produced raises no change, because a dependency property ignores an equal
			// value, so updates between Hex, Rgb and SelectedColor do not loop.
			if (e.Property == SelectedColorProperty)
			{
				Hex.SetBinding(MELVOLIN.Common.Controls.ContentPresenters.TextBoxPresenter.TextProperty, new Binding { Source = this, Path = new PropertyPath(SelectedColorProperty), Mode = BindingMode.OneWay, Converter = new ColorToStringConverter() });
				Rgb.SetBinding(MELVOLIN.Common.Controls.ContentPresenters.TextBoxPresenter.TextProperty, new Binding { Source = this, Path = new PropertyPath(SelectedColorProperty), Mode = BindingMode.OneWay, Converter = new ColorToStringConverter(), ConverterParameter = "rgb" });
			}
		}
		#endregion
		public void Rgb_TextChanged(object sender, TextChangedEventArgs e)
		{
			var rgbArray = RgbTextToByteArray(Rgb.Text);
			if (rgbArray == null)
				return;
			try
			{
				Color converted = new Color { A = 255, R = rgbArray[0], G = rgbArray[1], B = rgbArray[2] };
				SelectedColor = converted;
			}
			catch { }
		}
		private static byte[] RgbTextToByteArray(string input)
		{
			// Accepts three comma-separated numbers of one to three digits with optional spaces,
			// as in " 12, 200 ,7 "; three digits allow up to 999, so values above 255 are rejected
			// below.
			string pattern = @"^\s*(\d{1,3})\s*,\s*(\d{1,3})\s*,\s*(\d{1,3})\s*$";
			var match = Regex.Match(input, pattern);
			if (match.Groups.Count != 4)
				return null;
			var rInt = int.Parse(match.Groups[1].Value);
			var gInt = int.Parse(match.Groups[2].Value);
			var bInt = int.Parse(match.Groups[3].Value);
			if (rInt > 255 || gInt > 255 || bInt > 255)
				return null;

			return new[] { (byte)rInt, (byte)gInt, (byte)bInt };
		}

		public void Hex_TextChanged(object sender, TextChangedEventArgs e)
		{
			// Text shorter than six characters is ignored, so shorthand such as FFF is never
			// parsed; with or without a leading #, exactly one # is put in front. Text that fails
			// to parse is dropped by the empty catch, and the color stays as it was.
			if (string.IsNullOrEmpty(Hex.Text) || Hex.Text.Length < 6)
				return;
			try
			{
				Color converted = (Color)ColorConverter.ConvertFromString("#" + Hex.Text.TrimStart('#'));
				SelectedColor = converted;
			}
			catch
			{
			}
		}

		protected override void OnInitialized(EventArgs e)
		{
			base.OnInitialized(e);
			// Setting Input to 0 after the handler is attached fills the result fields at start.
			Input.TextChanged += new TextChangedEventHandler(Input_TextChanged);
			Unit.SelectionChanged += new SelectionChangedEventHandler(Unit_SelectionChanged);
			Input.Text = "0";
		}

		private void Unit_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			DisplayResult();
		}

		private void Input_TextChanged(object sender, TextChangedEventArgs e)
		{
			DisplayResult();
		}

		private void DisplayResult()
		{
			if (string.IsNullOrEmpty(Input.Text))
			{
				// Clearing the input clears all twelve result fields.
				Pixel.Text = LDPI.Text = MDPI.Text = TVDPI.Text = HDPI.Text = XHDPI.Text = XXHDPI.Text = Centimeter.Text = Inch.Text = Millimeter.Text = Pica.Text = Point.Text = string.Empty;
				return;
			}
			// Text that is not a number yet, such as "-", leaves the results as they are.
			double value;
			if (!double.TryParse(Input.Text, out value)) return;
			var sourceUnit = (UnitType)Unit.SelectedItem;
			// Each result converts from the selected source unit; the LDPI to XXHDPI targets pass
			// 160 as the last argument, the other targets pass 96.
			var pixel = MELVOLIN.Common.Math.UnitConverter.Convert(value, sourceUnit, UnitType.Pixel, 96);
			var ldpi = MELVOLIN.Common.Math.UnitConverter.Convert(value, sourceUnit, UnitType.LDPI, 160);
			var mdpi = MELVOLIN.Common.Math.UnitConverter.Convert(value, sourceUnit, UnitType.MDPI, 160);
			var tvdpi = MELVOLIN.Common.Math.UnitConverter.Convert(value, sourceUnit, UnitType.TVDPI, 160);
			var hdpi = MELVOLIN.Common.Math.UnitConverter.Convert(value, sourceUnit, UnitType.HDPI, 160);
			var xhdpi = MELVOLIN.Common.Math.UnitConverter.Convert(value, sourceUnit, UnitType.XHDPI, 160);
			var xxhdpi = MELVOLIN.Common.Math.UnitConverter.Convert(value, sourceUnit, UnitType.XXHDPI, 160);
			var centimeter = MELVOLIN.Common.Math.UnitConverter.Convert(value, sourceUnit, UnitType.Centimeter, 96);
			var inch = MELVOLIN.Common.Math.UnitConverter.Convert(value, sourceUnit, UnitType.Inch, 96);
			var millimeter = MELVOLIN.Common.Math.UnitConverter.Convert(value, sourceUnit, UnitType.Millimeter, 96);
			var pica = MELVOLIN.Common.Math.UnitConverter.Convert(value, sourceUnit, UnitType.Pica, 96);
			var point = MELVOLIN.Common.Math.UnitConverter.Convert(value, sourceUnit, UnitType.Point, 96);
			// The format keeps at most three decimals and drops trailing zeros: 2.54 shows as
			// 2.54, one third as 0.333 and 12.0 as 12.
			Pixel.Text = pixel.ToString("0.###");
			LDPI.Text = ldpi.ToString("0.###");
			MDPI.Text = mdpi.ToString("0.###");
			TVDPI.Text = tvdpi.ToString("0.###");
			HDPI.Text = hdpi.ToString("0.###");
			XHDPI.Text = xhdpi.ToString("0.###");
			XXHDPI.Text = xxhdpi.ToString("0.###");
			Centimeter.Text = centimeter.ToString("0.###");
			Inch.Text = inch.ToString("0.###");
			Millimeter.Text = millimeter.ToString("0.###");
			Pica.Text = pica.ToString("0.###");
			Point.Text = point.ToString("0.###");
		}
	}
}
