/*
 * Hosts content placed directly inside a Window and replaces that window's standard frame with a
 * WindowChrome whose settings are exposed as this control's own dependency properties. The
 * constructor creates the chrome from the property defaults. OnInitialized, after XAML has set the
 * properties, finds the parent window, two-way binds the four chrome properties to this control
 * and attaches the chrome to that window.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Shell;

namespace MELVOLIN.Common.Controls
{
    [ContentProperty("Content")]
    public class WindowFrame : ContentControl
    {
        public static readonly DependencyProperty CaptionHeightProperty;
        public static readonly DependencyProperty CornerRadiusProperty;
        public static readonly DependencyProperty GlassFrameThicknessProperty;
        public static readonly DependencyProperty ResizeBorderThicknessProperty;
        private static readonly DependencyPropertyKey ParentWindowPropertyKey;
        public static readonly DependencyProperty ParentWindowProperty;
        public static readonly DependencyProperty CustomTitleProperty;

        static WindowFrame()
        {
            // Defaults: caption height 36, resize border 4 on every side, zero corner radius and
            // zero glass frame thickness.
            CaptionHeightProperty = DependencyProperty.Register("CaptionHeight", typeof(double), typeof(WindowFrame), new UIPropertyMetadata(36d));
            CornerRadiusProperty = DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(WindowFrame), new UIPropertyMetadata(new CornerRadius()));
            GlassFrameThicknessProperty = DependencyProperty.Register("GlassFrameThickness", typeof(Thickness), typeof(WindowFrame), new UIPropertyMetadata(new Thickness()));
            ResizeBorderThicknessProperty = DependencyProperty.Register("ResizeBorderThickness", typeof(Thickness), typeof(WindowFrame), new UIPropertyMetadata(new Thickness(4)));
            // Read-only from outside: only this class can set it, through the key, which
            // OnInitialized does.
            ParentWindowPropertyKey = DependencyProperty.RegisterReadOnly("ParentWindow", typeof(Window), typeof(WindowFrame), new UIPropertyMetadata());
            ParentWindowProperty = ParentWindowPropertyKey.DependencyProperty;
            // Holds any object, null by default, with no change callback.
            CustomTitleProperty = DependencyProperty.Register("CustomTitle", typeof(object), typeof(WindowFrame), new UIPropertyMetadata());
        }

        /// <summary>
        /// Null in the designer; otherwise created once in the constructor and never replaced.
        /// </summary>
        protected WindowChrome WindowChrome { get; private set; }

        public double CaptionHeight
        {
            get { return (double) GetValue(CaptionHeightProperty); }
            set { SetValue(CaptionHeightProperty, value); }
        }

        public CornerRadius CornerRadius
        {
            get { return (CornerRadius) GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }

        public Thickness GlassFrameThickness
        {
            get { return (Thickness) GetValue(GlassFrameThicknessProperty); }
            set { SetValue(GlassFrameThicknessProperty, value); }
        }

        public Thickness ResizeBorderThickness
        {
            get { return (Thickness) GetValue(ResizeBorderThicknessProperty); }
            set { SetValue(ResizeBorderThicknessProperty, value); }
        }

        public Window ParentWindow
        {
            get { return (Window) GetValue(ParentWindowProperty); }
            private set { SetValue(ParentWindowPropertyKey, value); }
        }

        public object CustomTitle
        {
            get { return GetValue(CustomTitleProperty); }
            set { SetValue(CustomTitleProperty, value); }
        }

        public WindowFrame()
        {
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                // Built from the defaults, since XAML has not yet set any properties at
                // construction; the bindings in OnInitialized bring in later values.
                WindowChrome = new WindowChrome
                {
                    ResizeBorderThickness = ResizeBorderThickness,
                    CaptionHeight = CaptionHeight,
                    CornerRadius = CornerRadius,
                    GlassFrameThickness = GlassFrameThickness,
                };
            }
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            // In the designer the chrome is null, so this early return also keeps the bindings
            // below from running against it.
            if (DesignerProperties.GetIsInDesignMode(this)) return;
            // Without a logical parent no chrome is attached and ParentWindow stays null; any
            // parent other than a Window throws with its type name.
            if (Parent == null) return;
            if (!(Parent is Window)) throw new InvalidOperationException("parent is not window. Parent Type : " + Parent.GetType());

            ParentWindow = Parent as Window;

            // TwoWay keeps this control and the chrome in step: each binding first copies this
            // control's current value onto the chrome, and a later change on either side flows to
            // the other.
            BindingOperations.SetBinding(
                WindowChrome,
                WindowChrome.CaptionHeightProperty,
                new Binding { Source = this, Path = new PropertyPath(CaptionHeightProperty), Mode = BindingMode.TwoWay });

            BindingOperations.SetBinding(
                WindowChrome,
                WindowChrome.CornerRadiusProperty,
                new Binding { Source = this, Path = new PropertyPath(CornerRadiusProperty), Mode = BindingMode.TwoWay });

            BindingOperations.SetBinding(
                WindowChrome,
                WindowChrome.GlassFrameThicknessProperty,
                new Binding { Source = this, Path = new PropertyPath(GlassFrameThicknessProperty), Mode = BindingMode.TwoWay });

            BindingOperations.SetBinding(
                WindowChrome,
                WindowChrome.ResizeBorderThicknessProperty,
                new Binding { Source = this, Path = new PropertyPath(ResizeBorderThicknessProperty), Mode = BindingMode.TwoWay });

            // Attached last so the window receives the chrome with the bound values already in
            // place.
            WindowChrome.SetWindowChrome(ParentWindow, WindowChrome);
        }
    }
}
