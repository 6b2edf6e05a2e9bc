/*
 * Loads a theme assembly's compiled XAML resource dictionaries, caches them by assembly name, and
 * merges them into an element's or the application's resources. Setting the attached Assembly
 * value runs OnAssemblyChanged, which gets the list from GetThemeResourceDictionaries and appends
 * it through ApplyThemeResource. On a FrameworkElement the merge happens at once. Through
 * ApplyTheme the value lands on a shared static object, so the list is only cached and merged into
 * Application.Current.Resources on Startup. ColorTable must be set before Assembly, because
 * loading reads it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Windows;
using System.Windows.Baml2006;
using System.Xaml;

namespace MELVOLIN.Common.Controls
{
    /// <summary>
    /// Theme Helper
    /// </summary>
    public class Theme
    {
        /// <summary>
        /// Static holder for the application-wide Assembly and ColorTable values; it is not a
        /// FrameworkElement, so changes on it take the deferred Startup path in OnAssemblyChanged.
        /// </summary>
        private static readonly DependencyObject ThemeTarget = new DependencyObject();
        /// <summary>
        /// Keyed by assembly name and filled only after a successful load; later calls with that
        /// name reuse the same instances, including the color table that was current at first load.
        /// </summary>
        private static readonly Dictionary<string, List<ResourceDictionary>> ThemeResourceDictionaries = new Dictionary<string, List<ResourceDictionary>>();

        /// <summary>
        /// Get Assembly Name
        /// </summary>
        public static string GetAssembly(FrameworkElement obj)
        {
            return (string)obj.GetValue(AssemblyProperty);
        }

        /// <summary>
        /// Set Assembly Name
        /// </summary>
        public static void SetAssembly(FrameworkElement obj, string value)
        {
            obj.SetValue(AssemblyProperty, value);
        }

        /// <summary>
        /// Set Theme 
        /// </summary>
        public static void ApplyTheme(Application obj, Assembly value)
        {
            // Setting a value equal to the current one raises no change callback, so a repeated
            // call with the same assembly neither reloads nor subscribes to Startup again.
            ThemeTarget.SetValue(AssemblyProperty, value.GetName().Name);
        }

        /// <summary>
        /// Set Theme &amp; ColorTable
        /// </summary>
        public static void ApplyTheme(Application obj, Assembly value, Uri colorTable)
        {
            // ColorTable goes first because the Assembly change below loads at once and
            // LoadColorTable reads this value then.
            ThemeTarget.SetValue(ColorTableProperty, colorTable);
            ThemeTarget.SetValue(AssemblyProperty, value.GetName().Name);
        }

        /// <summary>
        /// Get Theme 
        /// </summary>
        public static string GetTheme(Application obj)
        {
            return (string)ThemeTarget.GetValue(AssemblyProperty);
        }

        /// <summary>
        /// 색상값메핑테이블향 Uri
        /// </summary>
        public static Uri GetColorTable()
        {
            return (Uri)ThemeTarget.GetValue(ColorTableProperty);
        }
    
        public static readonly DependencyProperty AssemblyProperty = DependencyProperty.RegisterAttached("Assembly", typeof(string), typeof(Theme), new UIPropertyMetadata(null, OnAssemblyChanged));

        /// <summary>
        /// Has no change callback; a new value matters only on the next uncached load.
        /// </summary>
        public static readonly DependencyProperty ColorTableProperty = DependencyProperty.RegisterAttached("ColorTable", typeof(Uri), typeof(Theme), new PropertyMetadata());

        private static void OnAssemblyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                if (sender == null) return;

                var isDesignTime = DesignerProperties.GetIsInDesignMode(ThemeTarget);

                // Null, non-string or empty values throw here, and the catch below rewraps this
                // like any other failure.
                if (!(e.NewValue is string) || string.IsNullOrEmpty(e.NewValue as string))
                    throw new FileNotFoundException("Invalid Assembly Name");

                var assemblyName = e.NewValue as string;

                // An element gets the theme merged into its own Resources immediately, and each
                // change appends the whole list again.
                if (sender is FrameworkElement)
                {
                    var themeDictionaries = GetThemeResourceDictionaries(assemblyName);
                    ApplyThemeResource((sender as FrameworkElement).Resources, themeDictionaries);
                }
                else if (!isDesignTime)
                {
                    // This path only fills the cache; the merge happens in Application_Startup, so
                    // it takes effect only if Startup is raised after this subscription.
                    GetThemeResourceDictionaries(assemblyName);
                    Application.Current.Startup += Application_Startup;
                }
            }
            catch(Exception ex)
            {
                // Every failure, including a missing assembly or resource, surfaces as
                // FileNotFoundException carrying the original as inner exception.
                throw new FileNotFoundException("Invalid Theme ResourceAssembly", ex);
            }
        }

        /// <summary>
        /// 테마에서 사용될 리소스 정보 및 색상값 맵핑
        /// </summary>
        public static List<ResourceDictionary> GetThemeResourceDictionaries(string themeAssemblyName)
        {
            if (ThemeResourceDictionaries.ContainsKey(themeAssemblyName))
                return ThemeResourceDictionaries[themeAssemblyName];

            // Example: name "Dark.Theme" loads that assembly and reads manifest resource
            // "Dark.Theme.g.resources", where WPF stores an assembly's compiled XAML.
            var assembly = Assembly.Load(themeAssemblyName);
            var resourceName = assembly.GetName().Name + ".g.resources";
            var baseResourceStream = assembly.GetManifestResourceStream(resourceName);

            if (baseResourceStream == null)
                throw new InvalidOperationException("Resource Not Found.");

            var resourceDictionaries = new List<ResourceDictionary>();
            using (var reader = new ResourceReader(baseResourceStream))
            {
                foreach (System.Collections.DictionaryEntry entry in reader)
                {
                    var key = entry.Key as string;

                    if (key != null && key.ToLower().EndsWith(".baml"))
                    {
                        var stream = entry.Value as Stream;

                        if (stream != null)
                        {
                            using (var bamlReader = new Baml2006Reader(stream))
                            {
                                var writer = new XamlObjectWriter(bamlReader.SchemaContext);
                                while (bamlReader.Read())
                                {
                                    writer.WriteNode(bamlReader);
                                }
                                // Each BAML entry is fully instantiated; roots that are not a
                                // ResourceDictionary, such as windows or controls, are dropped.
                                var resourceDictionary = writer.Result as ResourceDictionary;
                                if (resourceDictionary == null) continue;
                                resourceDictionaries.Add(resourceDictionary);
                            }
                        }
                    }
                }
            }

            // Appended last; later merged dictionaries win key lookup, so color-table entries
            // override same-keyed theme resources.
            var colorTable = LoadColorTable();
            if (colorTable != null)
                resourceDictionaries.Add(colorTable);

            ThemeResourceDictionaries[themeAssemblyName] = resourceDictionaries;

            return resourceDictionaries;
        }

        private static ResourceDictionary LoadColorTable()
        {
            try
            {
                var colorTable = GetColorTable();

                if (colorTable == null)
                    return null;

                // A bad URI or a root that is not a ResourceDictionary yields null, so the theme
                // still loads without a color table.
                return Application.LoadComponent(colorTable) as ResourceDictionary;
            }
            catch
            {
                return null;
            }
        }

        private static void Application_Startup(object sender, StartupEventArgs e)
        {
            var theme = GetTheme(Application.Current);
            if (!ThemeResourceDictionaries.ContainsKey(theme)) return;
            var themeDictionaries = ThemeResourceDictionaries[theme];
            ApplyThemeResource(Application.Current.Resources, themeDictionaries);
        }

        private static void ApplyThemeResource(ResourceDictionary target, IEnumerable<ResourceDictionary> loadedThemeResourceDictionary)
        {
            // Appends without removing earlier merged dictionaries; a null target or list makes
            // this a no-op.
            if (target == null) return;
            if(loadedThemeResourceDictionary == null) return;
            foreach (var resourceDictionary in loadedThemeResourceDictionary)
            {
                target.MergedDictionaries.Add(resourceDictionary);
            }
        }
    }
}
