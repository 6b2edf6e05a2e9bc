/*
 * Declares three sample exports of ISamplePart with names, import orders and an IsEnabled flag.
 * The tests check how MEFEnvironment composes them, lists their types with metadata, and registers
 * directories. The parts are declared out of order on purpose, so the ordering test is meaningful.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using MELVOLIN.Common.Framework;
using Xunit;

namespace MELVOLIN.Tests
{
    public interface ISamplePart
    {
    }

    public interface ISamplePartMetadata
    {
        string Name { get; }

        /// <summary>
        /// DefaultValue gives IsEnabled = true to exports that don't set it; without it, MEF would
        /// skip those exports for this metadata view.
        /// </summary>
        [DefaultValue(true)]
        bool IsEnabled { get; }
    }

    [Export(typeof(ISamplePart))]
    [ExportMetadata("Name", "second")]
    [ExportMetadata(MEFEnvironment.ImportOrder, 2)]
    public class SecondPart : ISamplePart
    {
    }

    /// <summary>
    /// With no ImportOrder, this part ranks as int.MaxValue and so comes after both ordered parts.
    /// </summary>
    [Export(typeof(ISamplePart))]
    [ExportMetadata("Name", "last")]
    [ExportMetadata("IsEnabled", false)]
    public class UnorderedPart : ISamplePart
    {
    }

    [Export(typeof(ISamplePart))]
    [ExportMetadata("Name", "first")]
    [ExportMetadata(MEFEnvironment.ImportOrder, 1)]
    public class FirstPart : ISamplePart
    {
    }

    public class SampleHost
    {
        [ImportMany]
        public IEnumerable<Lazy<ISamplePart, ISamplePartMetadata>> Parts { get; set; }
    }

    public class MEFEnvironmentTests
    {
        [Fact]
        public void ComposesExportsInOrderWithTheirMetadata()
        {
            var host = new SampleHost();
            MEFEnvironment.ComposeParts(host);

            // The expected order is ImportOrder 1, then 2, then the unordered part, while the
            // declaration order is second, last, first.
            Assert.Equal(new[] { "first", "second", "last" }, host.Parts.Select(p => p.Metadata.Name));
            Assert.Equal(new[] { true, true, false }, host.Parts.Select(p => p.Metadata.IsEnabled));
            // Value creates the part lazily; here it must be a FirstPart instance.
            Assert.IsType<FirstPart>(host.Parts.First().Value);
        }

        [Fact]
        public void ListsExportedTypesWithMetadataViews()
        {
            MEFEnvironment.RegisterAssembly(typeof(MEFEnvironmentTests).Assembly);

            // The result is expected to be keyed by part type, with each type's metadata view as
            // its value.
            var types = MEFEnvironment.GetExportedTypes<ISamplePart, ISamplePartMetadata>();

            Assert.Equal(3, types.Count);
            Assert.Equal("second", types[typeof(SecondPart)].Name);
            Assert.Contains(typeof(UnorderedPart), MEFEnvironment.GetExportedTypes<ISamplePart>());
        }

        [Fact]
        public void RegistersEachDirectoryEvenWithTheSameSearchPattern()
        {
            var first = System.IO.Directory.CreateDirectory(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "mef-" + Guid.NewGuid())).FullName;
            var second = System.IO.Directory.CreateDirectory(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "mef-" + Guid.NewGuid())).FullName;

            // Both directories use the same pattern and are empty, yet each must get its own
            // DirectoryCatalog.
            MEFEnvironment.RegisterDirectory(first, "Sample.*.dll");
            MEFEnvironment.RegisterDirectory(second, "Sample.*.dll");

            var paths = MEFEnvironment.EnsureCatalog().Catalogs.OfType<System.ComponentModel.Composition.Hosting.DirectoryCatalog>().Select(c => c.FullPath).ToList();
            Assert.Contains(first, paths);
            Assert.Contains(second, paths);
        }
    }
}
