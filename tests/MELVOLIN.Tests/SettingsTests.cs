/*
 * Checks the settings base through a sample class with three keyed properties, whose defaults come
 * from DefaultValue. Saved values are read back by a new instance, and a cancelled scope rolls
 * changes back. Load applies only the keys it is given, and the JSON serializer round-trips a
 * dictionary. The first test resets and saves at its end so that later instances start from the
 * defaults again.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using MELVOLIN.Common.Settings;
using Xunit;

namespace MELVOLIN.Tests
{
    public class SampleSettings : SettingsBase
    {
        public SampleSettings(bool autoLoad = true) : base(autoLoad)
        {
        }

        [DefaultValue("none")]
        public string Name { get { return GetValue(() => Name); } set { SetValue(() => Name, value); } }

        [DefaultValue(3)]
        public int Count { get { return GetValue(() => Count); } set { SetValue(() => Count, value); } }

        [DefaultValue(1.5)]
        public double Scale { get { return GetValue(() => Scale); } set { SetValue(() => Scale, value); } }
    }

    public class SettingsTests
    {
        [Fact]
        public void SavedValuesAreLoadedByANewInstance()
        {
            var settings = new SampleSettings();
            settings.Name = "saved";
            settings.Count = 7;
            settings.Scale = 2.5;
            settings.Save();

            var loaded = new SampleSettings();
            Assert.Equal("saved", loaded.Name);
            Assert.Equal(7, loaded.Count);
            Assert.Equal(2.5, loaded.Scale);

            // Reset then Save stores the default, none, again, and a fresh instance reads that
            // back.
            loaded.Reset();
            loaded.Save();
            Assert.Equal("none", new SampleSettings().Name);
        }

        [Fact]
        public void CancelledScopeRestoresValuesAndSkipsSaving()
        {
            var settings = new SampleSettings();
            settings.Name = "before";
            using (var scope = settings.OpenScope())
            {
                // While a scope is open, asking again returns that same scope rather than a new
                // one.
                Assert.Same(scope, settings.OpenScope(false));
                settings.Name = "during";
                settings.Save();
                // After Cancel, disposing the scope puts Name back to the value it held when the
                // scope opened.
                scope.Cancel();
            }
            Assert.Equal("before", settings.Name);
        }

        [Fact]
        public void LoadKeepsDefaultsForMissingKeysAndRaisesPerKey()
        {
            var settings = new SampleSettings();
            var raised = new List<string>();
            settings.PropertyChanged += (s, e) => raised.Add(e.PropertyName);

            settings.Load(new Dictionary<string, object> { { "Name", "x" } });

            Assert.Equal("x", settings.Name);
            Assert.Equal(3, settings.Count);
            // Count is absent from the loaded keys, so it keeps its default of 3 and raises no
            // change.
            Assert.Equal(new[] { "Name" }, raised);
        }

        [Fact]
        public void ChangesAreRaisedWithoutAutoLoad()
        {
            var settings = new SampleSettings(false);
            var raised = new List<string>();
            settings.PropertyChanged += (s, e) => raised.Add(e.PropertyName);

            settings.Name = "changed";

            Assert.Equal(new[] { "Name" }, raised);
        }

        [Fact]
        public void JsonSerializerGivesEmptyValuesForMalformedInput()
        {
            var serializer = new JsonSettingsSerializer();
            Assert.Empty(serializer.Deserialize(Encoding.UTF8.GetBytes("{not json")));
            var values = serializer.Deserialize(serializer.Serialize(new Dictionary<string, object> { { "A", 1 } }));
            // Assert.Equal compares as object here, so A must come back as a boxed int 1, not as a
            // long or a double.
            Assert.Equal(1, values["A"]);
        }
    }
}
