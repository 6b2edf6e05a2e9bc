/*
 * Shows a loaded image as people with a chosen colour-vision deficiency would see it, as a tool
 * exported through MEF under the ILiteTool contract with name, icon and order metadata. An image
 * comes in by clicking the empty control, by the refresh button or by dropping a file; it is
 * converted to Bgra32 and kept in _originalSource. The filtered copy goes to Source, and it is
 * rebuilt from that original whenever SelectedDeficiencyType changes, so filters never stack. A
 * double-click on a loaded image writes one PNG per deficiency type to a temp folder and opens the
 * selected one, while the save button encodes the current Source.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using MELVOLIN.Common.Media;
using MELVOLIN.Common.Framework.Service;
using Microsoft.Win32;
using System.Diagnostics;

namespace MELVOLIN.Assistor.Lite.Tools
{
	/// <summary>
	/// Interaction logic for ColorVisionSimulator.xaml
	/// </summary>
	[System.ComponentModel.Composition.Export(typeof(ILiteTool))]
	[System.ComponentModel.Composition.ExportMetadata("Name", "Color Vision Simulator")]
	[System.ComponentModel.Composition.ExportMetadata("IconNormal", @"/MELVOLIN.Assistor.Lite;component/Resources/Tools/icon_colorvision_nor.png")]
	[System.ComponentModel.Composition.ExportMetadata("IconSelected", @"/MELVOLIN.Assistor.Lite;component/Resources/Tools/icon_colorvision_sel.png")]
	[System.ComponentModel.Composition.ExportMetadata("MEF_ENVIRONMENT_METADATA_ORDER", 5)]
	public partial class ColorVisionSimulator : UserControl, ILiteTool
	{
		#region Dependency Properties
		/// <summary>
		/// Defaults to Normal; every change reaches OnPropertyChanged, which rebuilds Source from
		/// the kept original.
		/// </summary>
		public static readonly DependencyProperty SelectedDeficiencyTypeProperty = DependencyProperty.Register("SelectedDeficiencyType", typeof(DeficiencyTypes), typeof(ColorVisionSimulator), new UIPropertyMetadata(DeficiencyTypes.Normal));

		/// <summary>
		/// Holds the filtered image that the save button encodes; null means nothing is loaded.
		/// </summary>
		public static readonly DependencyProperty SourceProperty = DependencyProperty.Register("Source", typeof(BitmapSource), typeof(ColorVisionSimulator), new UIPropertyMetadata(null));
		#endregion
		
		#region Instance Fields
		/// <summary>
		/// Unfiltered Bgra32 copy of the loaded file; each simulation starts from this, never from
		/// Source.
		/// </summary>
		private BitmapSource _originalSource;
		#endregion

		#region Public Properties
		public DeficiencyTypes SelectedDeficiencyType
		{
			get { return (DeficiencyTypes)GetValue(SelectedDeficiencyTypeProperty); }
			set { SetValue(SelectedDeficiencyTypeProperty, value); }
		}

		public BitmapSource Source
		{
			get { return (BitmapSource)GetValue(SourceProperty); }
			set { SetValue(SourceProperty, value); }
		}
		#endregion
		
		#region Constructor
		public ColorVisionSimulator()
		{
			InitializeComponent();

			AllowDrop = true;
			// DragOver shares the DragEnter handler so the Copy effect is set again on every move
			// while the drag is in progress.
			DragOver += ColorVisionSimulator_DragEnter;
			DragEnter += ColorVisionSimulator_DragEnter;
			Drop += ColorVisionSimulator_Drop;

			PART_Source.MouseLeftButtonDown += PART_Source_MouseLeftButtonDown;
			PART_SaveImage.Click += PART_SaveImage_Click;
			PART_Refresh.Click += PART_Refresh_Click;
		}

		private void PART_Refresh_Click(object sender, RoutedEventArgs e)
		{
			OpenFile();
		}

		private void PART_SaveImage_Click(object sender, RoutedEventArgs e)
		{
			if (Source != null)
			{
				var saveFileDialog = new SaveFileDialog();
				saveFileDialog.DefaultExt = ".jpg";
				saveFileDialog.Title = "Save AS";
				saveFileDialog.DefaultExt = "png";
				saveFileDialog.Filter = "PNG (*.png)|*.png|JPEG (*.jpg)|*.jpg|GIF (*.gif)|*.gif";
				saveFileDialog.RestoreDirectory = true;
				if (saveFileDialog.ShowDialog() == true)
				{
					BitmapEncoder bitmapEncoder = null;
					// The encoder follows the extension typed in the dialog, and anything else
					// falls back to PNG, so "shot.bmp" is written with PNG data.
					switch (Path.GetExtension(saveFileDialog.FileName).ToLower())
					{
						case ".jpg": bitmapEncoder = new JpegBitmapEncoder(); break;
						case ".gif": bitmapEncoder = new GifBitmapEncoder(); break;
						case ".png": bitmapEncoder = new PngBitmapEncoder(); break;
						default: bitmapEncoder = new PngBitmapEncoder(); break;
					}

					// File.Create replaces an existing file of the same name.
					using (var stream = File.Create(saveFileDialog.FileName))
					{
						bitmapEncoder.Frames.Add(BitmapFrame.Create(Source));
						bitmapEncoder.Save(stream);
					}
				}
			}
		}

		/// <summary>
		/// With nothing loaded, a single click opens the file dialog; once an image exists, only a
		/// double-click acts.
		/// </summary>
		private void PART_Source_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			if (_originalSource == null && Source == null)
			{
				OpenFile();
			}
			else
			{
				if (e.ClickCount == 2)
				{
					if (Source == null) return;
					try
					{
						// Input is blocked while the PNGs are written; the finally block
						// re-enables the control even when writing or launching throws.
						IsEnabled = false;
						var path = Path.GetTempPath() + "AssistorLite\\ColorVision\\";
						// CreateDirectory does nothing if the folder already exists, so repeated
						// exports reuse it.
						Directory.CreateDirectory(path);

						var allDeficiencyTypes = Enum.GetValues(typeof(DeficiencyTypes)).OfType<DeficiencyTypes>();
						foreach (var deficiencyType in allDeficiencyTypes)
						{
							// Files are named after the enum member, e.g. Normal.png, and are
							// overwritten on each export.
							var filename = path + deficiencyType + ".png";
							var bitmapEncoder = new PngBitmapEncoder();
							bitmapEncoder.Frames.Add(BitmapFrame.Create(ApplySimulation(_originalSource, deficiencyType)));
							using (var stream = File.Create(filename))
							{
								bitmapEncoder.Save(stream);
							}
						}

						var selectedFileName = path + SelectedDeficiencyType + ".png";
						// Hands the file to url.dll's FileProtocolHandler, which opens it in the
						// program associated with .png.
						Process.Start("rundll32", @"url.dll,FileProtocolHandler " + selectedFileName);
						IsEnabled = true;
					}
					catch (Exception)
					{
					}
					finally
					{
						IsEnabled = true;
					}
				}
			}
		}

		void ColorVisionSimulator_DragEnter(object sender, DragEventArgs e)
		{
			// Only file drops get the Copy effect; other data keeps the default effect.
			if (e.Data.GetDataPresent(DataFormats.FileDrop))
			{
				e.Effects = DragDropEffects.Copy;
			}
		}

		private void OpenFile()
		{
			var openFileDialog = new OpenFileDialog();
			openFileDialog.Filter = "Supported Image Formats (*.jpg, *.png, *.bmp, *.gif)|*.jpg;*.png;*.bmp;*.gif";
			openFileDialog.Multiselect = false;
			openFileDialog.RestoreDirectory = true;
			if (openFileDialog.ShowDialog() == true)
			{
				try
				{
					// Cleared before loading so that a file that fails to decode leaves the
					// control empty.
					_originalSource = null;
					Source = null;
					LoadSource(openFileDialog.FileName);
				}
				catch (Exception)
				{
				}
			}
		}

		void ColorVisionSimulator_Drop(object sender, DragEventArgs e)
		{
			if (!e.Data.GetDataPresent(DataFormats.FileDrop))
			{
				return;
			}

			var filePaths = e.Data.GetData(DataFormats.FileDrop) as string[];
			if (filePaths != null)
			{
				// Only the first dropped file is loaded; further files are ignored.
				var firstFilePath = filePaths.FirstOrDefault();
				try
				{
					LoadSource(firstFilePath);
				}
				catch (Exception)
				{
					// A file that is no image leaves the control empty, as a failed open does.
					_originalSource = null;
					Source = null;
				}
			}
		}

		protected void LoadSource(string filePath)
		{
			// A null or empty path returns without touching the current image.
			if (string.IsNullOrEmpty(filePath)) return;

			var bitmapDecoder = new BitmapImage(new Uri(filePath, UriKind.Absolute));
			// Converting to Bgra32 gives every pixel four bytes, matching the width*4 stride used
			// when pixels are copied.
			_originalSource = new FormatConvertedBitmap(bitmapDecoder, PixelFormats.Bgra32, null, 1);
			OnUpdateSource();
		}

		protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
		{
			base.OnPropertyChanged(e);
			// Only a deficiency change rebuilds; Source changes are not handled here, so setting
			// Source in OnUpdateSource causes no loop.
			if (e.Property == SelectedDeficiencyTypeProperty)
			{
				OnUpdateSource();
			}
		}

		protected void OnUpdateSource()
		{
			// Nothing loaded yet, so a deficiency change before any image simply does nothing.
			if (_originalSource == null) return;

			byte[] bits = new byte[_originalSource.PixelWidth * _originalSource.PixelHeight * 4];
			_originalSource.CopyPixels(bits, _originalSource.PixelWidth * 4, 0);

			Source = ApplySimulation(_originalSource, SelectedDeficiencyType);
		}

		/// <summary>
		/// Copies the original into a WriteableBitmap, locks its back buffer, lets ApplyColorVision
		/// rewrite the pixels in place, then unlocks; the original stays unchanged. Each call is
		/// logged, so an export logs once per deficiency type.
		/// </summary>
		private BitmapSource ApplySimulation(BitmapSource originalSource, DeficiencyTypes deficiencyType)
		{
			this.AppendLog(LogType.MIPS, LogSubType.TOOL, AssistorLogType.ColorVisionSimulator, "", "");
			var writeableBitmap = new WriteableBitmap(originalSource);
			writeableBitmap.Lock();
			MELVOLIN.Common.Media.ColorVisionSimulator.ApplyColorVision(writeableBitmap.BackBuffer, writeableBitmap.PixelWidth, writeableBitmap.PixelHeight, deficiencyType);
			writeableBitmap.Unlock();
			return writeableBitmap;
		}
		#endregion

	}
}
