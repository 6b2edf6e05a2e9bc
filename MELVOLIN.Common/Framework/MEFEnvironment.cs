/*
 * Keeps one shared MEF catalog, created lazily by EnsureCatalog, into which assemblies,
 * directories and other catalogs are merged and from which composition and type discovery read.
 * The root is an AggregateCatalogContainer whose GetExports sorts matching exports with
 * OrderOfExport, so imports resolved through a container built on it see exports in that order.
 * Each Register method calls EnsureCatalog first, so the calls may come in any order. ComposeParts
 * registers its caller's assembly, then builds a fresh CompositionContainer over the shared
 * catalog on every call. The single-type GetExportedTypes scans Parts directly, so that ordering
 * does not apply there.
 */
using System;
using System.Linq;
using System.IO;
using System.Reflection;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.ComponentModel.Composition.ReflectionModel;
using System.Collections.Generic;

namespace MELVOLIN.Common.Framework
{
    public static partial class MEFEnvironment
    {
        public const string ImportOrder = "MEF_ENVIRONMENT_METADATA_ORDER";

        static MEFEnvironment()
        {
            ExtensionDirectory = ".\\Extensions";
        }

        /// <summary>
        /// Root catalog; null until the first EnsureCatalog call, then returned by every later
        /// call.
        /// </summary>
        static AggregateCatalog _catalog;
        static MethodInfo _pipeline;
        static string ExtensionDirectory
        {
            get;
            set;
        }

        public static AggregateCatalog EnsureCatalog()
        {
            if (_catalog != null)
            {
                return _catalog;
            }

            // Using this subclass rather than a plain AggregateCatalog is what makes export
            // lookups ordered.
            var catalog = new AggregateCatalogContainer();

            // Composition from Extension directory
            if (Directory.Exists(AppDomain.CurrentDomain.BaseDirectory + ExtensionDirectory))
            {
                catalog.Catalogs.Add(new DirectoryCatalog(ExtensionDirectory, "MELVOLIN.Common.Extension.*.dll"));
            }

            _catalog = catalog;

            return _catalog;
        }

        public static void ComposeParts(object target, object parameter = null)
        {
            // GetCallingAssembly is the assembly whose code called ComposeParts; RegisterAssembly
            // skips it if it is already present, so repeated calls add it once.
            RegisterAssembly(Assembly.GetCallingAssembly());

            var catalog = EnsureCatalog();
            // A new container per call means shared part instances created here are not shared
            // with other ComposeParts calls.
            var container = new CompositionContainer(catalog);

            if (parameter != null)
            {
                // Because parameter is typed object, the generic ComposeExportedValue call infers
                // T as object, so the value is exported under the object contract.
                container.ComposeExportedValue(parameter);
            }

            container.ComposeParts(target);
        }

        public static void RegisterDirectory(string extensionDirectory, string searchPattern)
        {
            if (Directory.Exists(extensionDirectory) == false)
            {
                return;
            }

            var catalog = EnsureCatalog();

            // The check compares both the pattern and the absolute path, so the same folder given
            // by a different relative path is still caught, while the same folder with another
            // pattern gets a second catalog.
            if (catalog.Catalogs.OfType<DirectoryCatalog>().Any(_ => _.SearchPattern == searchPattern && _.FullPath == Path.GetFullPath(extensionDirectory)) == false)
            {
                catalog.Catalogs.Add(new DirectoryCatalog(extensionDirectory, searchPattern));
            }
        }

        public static void RegisterAssembly(Assembly assembly)
        {
            if (assembly == null)
            {
                return;
            }

            var catalog = EnsureCatalog();
            // Assemblies are compared by reference; a null assembly was already ignored above.
            if (catalog.Catalogs.OfType<AssemblyCatalog>().Any(_ => _.Assembly == assembly) == false)
            {
                catalog.Catalogs.Add(new AssemblyCatalog(assembly));
            }
        }

        public static void RegisterCatalog(ComposablePartCatalog catalog)
        {
            var root = EnsureCatalog();

            // Unlike the other Register methods, no duplicate check is made here.
            root.Catalogs.Add(catalog);
        }

        public static IEnumerable<Type> GetExportedTypes<T>()
        {
            var catalog = EnsureCatalog();

            return catalog.PartsForType<T>();
        }

        public static Dictionary<Type, TMetadata> GetExportedTypes<T, TMetadata>()
        {
            var catalog = EnsureCatalog();

            // ToDictionary throws if the same part type is listed twice, for example when one
            // assembly is reachable through two catalogs.
            return catalog.PartsForType<T, TMetadata>().ToDictionary(_ => _.Item1, _ => _.Item2);
        }

        sealed class AggregateCatalogContainer : AggregateCatalog
        {
            public override IEnumerable<Tuple<ComposablePartDefinition, ExportDefinition>> GetExports(ImportDefinition definition)
            {
                var exports = base.GetExports(definition);

                // OrderBy is a stable sort, so exports with equal OrderOfExport keys keep the base
                // catalog's order; ToList evaluates the sorted sequence once.
                exports = exports.OrderBy(OrderOfExport);

                return exports.ToList();
            }
        }

        static IEnumerable<Type> PartsForType<T>(this ComposablePartCatalog catalog)
        {
            // Keeps each part that exports T and yields its part type; parts that export only
            // other contracts are dropped.
            return catalog.Parts
                          .Select(_ => _.TryPart<T>())
                          .Where(_ => _ != null)
                          .Select(_ => _.Item1);
        }

        static Tuple<Type, IDictionary<string, object>> TryPart<T>(this ComposablePartDefinition definition)
        {
            EnsureCatalog();

            // Only the first matching export definition counts, so a part exporting T twice
            // contributes one entry with that export's metadata.
            var exportDefinition = definition.ExportDefinitions.FirstOrDefault(_ => IsExportedTypeOf<T>(_));

            if (exportDefinition != null)
            {
                return new Tuple<Type, IDictionary<string, object>>(ReflectionModelServices.GetPartType(definition).Value, exportDefinition.Metadata);
            }

            return null;
        }

        static bool IsExportedTypeOf<T>(ExportDefinition definition)
        {
            // Compares the ExportTypeIdentity metadata MEF attaches to each export with
            // typeof(T).FullName; an export without that key never matches.
            return definition.Metadata.ContainsKey("ExportTypeIdentity")
                && definition.Metadata["ExportTypeIdentity"].Equals(typeof(T).FullName);
        }
    }
}
