using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using MELVOLIN.Common.Framework;
using MELVOLIN.Common.Settings;

namespace MELVOLIN.Assistor.Lite
{
    /// <summary>
    /// The exported tools in MEF_ENVIRONMENT_METADATA_ORDER, each with metadata whose visibility
    /// the user chooses and SaveVisibleTools keeps.
    /// </summary>
    public class ToolContext : IContext
    {
        private readonly VisibilitySettings _visibility = new VisibilitySettings();
        private List<Lazy<ILiteTool, ILiteToolMetadata>> _tools;

        public event EventHandler Loaded;

        public IContextManager Owner { get; private set; }

        [ImportMany]
        private IEnumerable<Lazy<ILiteTool, ILiteToolMetadata>> Imports { get; set; }

        public IEnumerable<Lazy<ILiteTool, ILiteToolMetadata>> Tools
        {
            get { return _tools; }
        }

        public void Initialize(IContextManager contextManager)
        {
            Owner = contextManager;
            // Fills Imports, so it must run before the projection below.
            MEFEnvironment.ComposeParts(this);
            // Each import is wrapped so that its Value is still created only on first use. Its
            // metadata becomes a ToolMetadata whose IsVisible starts from the stored visibility.
            // The list is built once, and Tools is null until this runs.
            _tools = Imports.Select(_ => new Lazy<ILiteTool, ILiteToolMetadata>(() => _.Value, new ToolMetadata(_.Metadata, _visibility))).ToList();
            if (Loaded != null) Loaded(this, EventArgs.Empty);
        }

        public void SaveVisibleTools()
        {
            // Every entry in _tools holds a ToolMetadata, so none is skipped. The user's current
            // IsVisible is written back by name.
            foreach (var metadata in _tools.Select(_ => _.Metadata).OfType<ToolMetadata>())
            {
                // If two tools share a name, the later one's value wins.
                _visibility.Values[metadata.Name] = metadata.IsVisible;
            }
            _visibility.Save();
        }

        /// <summary>
        /// The stored visibility of each tool, by name.
        /// </summary>
        private class VisibilitySettings : SettingsBase
        {
            public VisibilitySettings()
                : base(true)
            {
            }
        }

        /// <summary>
        /// A tool's exported metadata with a settable IsVisible, read first from the stored
        /// visibility.
        /// </summary>
        public class ToolMetadata : ILiteToolMetadata
        {
            private readonly ILiteToolMetadata _metadata;

            internal ToolMetadata(ILiteToolMetadata metadata, SettingsBase visibility)
            {
                _metadata = metadata;
                object stored;
                // A stored value is used only when it exists and is a bool; otherwise the exported
                // default applies. A null name is looked up as the empty string.
                IsVisible = visibility.Values.TryGetValue(metadata.Name ?? string.Empty, out stored) && stored is bool ? (bool)stored : metadata.IsVisible;
            }

            public string Name { get { return _metadata.Name; } }

            public string IconNormal { get { return _metadata.IconNormal; } }

            public string IconSelected { get { return _metadata.IconSelected; } }

            public bool IsEnabled { get { return _metadata.IsEnabled; } }

            public bool IsVisible { get; set; }

            public double Width { get { return _metadata.Width; } }

            public double Height { get { return _metadata.Height; } }
        }
    }
}
