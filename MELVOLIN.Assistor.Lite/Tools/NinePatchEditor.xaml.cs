/*
 * A MEF-exported tool, with its IsEnabled metadata set to false, loads one image into a
 * NinePatchElement held in the Source property. Dropping a file, clicking the PART_Source area and
 * pressing Reload all lead to Open, which disposes the previous element first. A file ending in
 * .9.png is loaded directly. Other images are wrapped with all-false patch lists and passed to
 * AutoPatch. Save writes the element's underlying image to a path the user picks.
 */
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using MELVOLIN.Common.Extension;
using System.ComponentModel.Composition;

namespace MELVOLIN.Assistor.Lite.Tools
{
    [Export(typeof(ILiteTool))]
    [ExportMetadata("Name", "Nine Patch")]
    [ExportMetadata("MEF_ENVIRONMENT_METADATA_ORDER", 3)]
    [ExportMetadata("IsEnabled", false)]
    [ExportMetadata("Height", 400d)]
    [ExportMetadata("IconSelected", "/MELVOLIN.Assistor.Lite;component/Resources/Tools/icon_patch_sel.png")]
    [ExportMetadata("IconNormal", "/MELVOLIN.Assistor.Lite;component/Resources/Tools/icon_patch_nor.png")]
    public partial class NinePatchEditor : UserControl, ILiteTool
    {
        /// <summary>
        /// This is a dependency property so the XAML can bind to the loaded element. It defaults to
        /// null, which means no image is loaded.
        /// </summary>
        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.Register("Source", typeof(NinePatchElement), typeof(NinePatchEditor), new UIPropertyMetadata(null));

        public NinePatchElement Source
        {
            get { return (NinePatchElement)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        public NinePatchEditor()
        {
            InitializeComponent();

            this.AllowDrop = true;
            // DragOver and DragEnter share one handler, so the Copy effect is reapplied as the
            // pointer moves over the control.
            this.DragOver += new System.Windows.DragEventHandler(NinePatchEditor_DragEnter);            
            this.DragEnter += new System.Windows.DragEventHandler(NinePatchEditor_DragEnter);
            this.Drop += new DragEventHandler(NinePatchEditor_Drop);

            PART_Source.MouseLeftButtonDown += new MouseButtonEventHandler(PART_Source_MouseLeftButtonDown);
            PART_SaveImage.Click += new RoutedEventHandler(PART_SaveImage_Click);
            PART_Reload.Click += new RoutedEventHandler(PART_Reload_Click);
        }

        void PART_Reload_Click(object sender, RoutedEventArgs e)
        {
            OpenFile();
        }

        void NinePatchEditor_Drop(object sender, System.Windows.DragEventArgs e)
        {
            // Only file drops are handled; any other dragged data is ignored.
            if (!e.Data.GetDataPresent(System.Windows.DataFormats.FileDrop)) return;



            var files = e.Data.GetData(System.Windows.DataFormats.FileDrop) as string[];

            if (files != null)
            {
                // Only the first dropped file is opened. An empty array gives null, which Open
                // ignores.
                var file = files.FirstOrDefault();

                Open(file);
            }

        }

         void NinePatchEditor_DragEnter(object sender, System.Windows.DragEventArgs e)
        {
            if (e.Data.GetDataPresent(System.Windows.DataFormats.FileDrop))
            {
                // Only drags that carry files get the Copy cursor effect.
                e.Effects = System.Windows.DragDropEffects.Copy;
            }
        }


        void PART_SaveImage_Click(object sender, RoutedEventArgs e)
        {
            // Saving needs both a loaded element and the image inside it.
            if (Source == null || Source.Source == null) return;

            SaveFileDialog fd = new SaveFileDialog();
            fd.Filter = "9 Patch Image(*.9.png)|*.9.png";

            var result = fd.ShowDialog();

            // A null or false result means the dialog was cancelled, and nothing is written.
            if (result!=null && result==true)
            {

                Source.Source.Save(fd.FileName);
            }
        }

        void PART_Source_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            OpenFile();
        }

        private void OpenFile()
        {
            var fd = new OpenFileDialog();

            fd.Filter = "Supported Image Formats (*.jpg, *.png, *.9.png)|*.jpg;*.png;*.9.png";
            fd.Multiselect = false;
            fd.RestoreDirectory = true;

            var result = fd.ShowDialog();

            if (result != null && result == true)
            {
                  Open(fd.FileName);
            }
        }

        private void Open(string path)
        {
            // A null path, for example from an empty drop list, leaves the current element
            // untouched.
            if (path == null) return;

            // The old element is disposed and cleared before loading begins, so a failed load
            // leaves no stale image behind.
            if (Source != null)
            {
                Source.Dispose();
                Source = null;
            }
            
            // The extension check ignores case through ToUpper, so "icon.9.png" and "ICON.9.PNG"
            // both take this path.
            if (path.ToUpper().EndsWith(".9.PNG"))
            {
                Source = NinePatchElement.Create(path);
            }
            else
            {
                try
                {
                    var source = new BitmapImage(new Uri(path));

                    using (var bitmap = source.ToBitmap())
                    {
                        // Each marker list has one more entry than the pixel count on its axis,
                        // all false. A 100×40 bitmap gives lists of 101 and 41 entries, followed
                        // by 0, 0, 100 and 40.
                        Source = NinePatchElement.Create(bitmap,
                                                         new bool[bitmap.Width + 1].ToList(),
                                                         new bool[bitmap.Height + 1].ToList(),
                                                         0,
                                                         0,
                                                         bitmap.Width,
                                                         bitmap.Height);
                        // AutoPatch runs while the converted bitmap is still inside its using
                        // block.
                        Source.AutoPatch(); 
                    }
                }
                catch(Exception e)
                {
                    // Load failures are only written to trace output; the user sees no message.
                    Trace.WriteLine(e.ToString());
                }
            }
        }
    }
}
