/*
 * Tests the settings file and the two string parsers that read its values. Each test gets its own
 * temporary folder, with a bin folder standing for the executable's place and a config folder set
 * as XDG_CONFIG_HOME. The per-user copy of the file lives under that config folder in
 * Torlevex/ColorVeil. Dispose removes the whole tree afterward.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Threading;
using Torlevex.Reuse.WinForms.Sys;
using Xunit;

namespace ColorVeil.Tests
{
    public sealed class SettingsFileTests : IDisposable
    {
        private string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private string executablePath;
        private string appDataFolder;

        public SettingsFileTests()
        {
            executablePath = Path.Combine(folder, "bin", "ColorVeil.exe");
            appDataFolder = Path.Combine(folder, "config", "Torlevex", "ColorVeil");
            Directory.CreateDirectory(Path.GetDirectoryName(executablePath));
            // Points the application data folder into the temporary tree, so the tests never touch
            // the user's own settings.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(folder, "config"));
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// With create set to true, the ini makes its per-user folder when that folder is missing.
        /// </summary>
        private VerySimpleIni Ini(bool create)
        {
            return new VerySimpleIni("Settings.ini", executablePath, "Torlevex", "ColorVeil", create);
        }

        [Fact]
        public void IniFindsCreatesAndReadsItsFile()
        {
            // Neither file exists yet, so the ini is not ready and Load reports false.
            Assert.False(Ini(false).IsReady);
            Assert.False(Ini(false).Load());

            Assert.True(Ini(true).IsReady);
            Assert.True(Directory.Exists(appDataFolder));
            File.WriteAllLines(Path.Combine(appDataFolder, "Settings.ini"), new[] { "no value here", "Opacity=0.5" });
            VerySimpleIni ini = Ini(false);
            Assert.True(ini.Load());
            Assert.Equal("0.5", ini.GetValue("Opacity"));
            // A line without an equals sign yields no key, and an absent key reads as null.
            Assert.Null(ini.GetValue("no value here"));
            Assert.Null(ini.GetValue("BackColor"));

            // A file beside the executable is a portable copy and wins.
            File.WriteAllLines(Path.Combine(folder, "bin", "Settings.ini"), new[] { "Opacity=0.25" });
            ini = Ini(false);
            Assert.True(ini.Load());
            Assert.Equal("0.25", ini.GetValue("Opacity"));
        }

        [Fact]
        public void IfHtmlColorCallsTheActionForColorsOnly()
        {
            Color found = Color.Empty;
            int otherwiseCalls = 0;
            "#FF8000".IfHtmlColor(color => found = color, () => otherwiseCalls++);
            Assert.Equal(Color.FromArgb(255, 128, 0), found);
            "Red".IfHtmlColor(color => found = color, () => otherwiseCalls++);
            Assert.Equal(Color.Red, found);
            // For each text, the first call runs otherwise once and the second skips its null
            // otherwise. That gives four calls in all, and found keeps Red.
            foreach (string text in new[] { null, "", "#GGGGGG", "nocolor" })
            {
                text.IfHtmlColor(color => found = color, () => otherwiseCalls++);
                text.IfHtmlColor(color => found = color, null);
            }
            Assert.Equal(4, otherwiseCalls);
            Assert.Equal(Color.Red, found);
        }

        [Fact]
        public void IfDoubleReadsTheInvariantCultureOnly()
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            double found = 0;
            int otherwiseCalls = 0;
            try
            {
                // German culture uses a comma as its decimal separator, so only an invariant parse
                // turns "0.5" into 0.5.
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                "0.5".IfDouble(x => found = x, () => otherwiseCalls++);
                Assert.Equal(0.5, found);
            }
            finally
            {
                // Restored in finally, so that a failed assertion leaves no German culture behind
                // for later tests.
                Thread.CurrentThread.CurrentCulture = culture;
            }
            // TryParse fails for both null and a word. That gives two otherwise calls and leaves
            // found at 0.5.
            foreach (string text in new[] { null, "half" })
            {
                text.IfDouble(x => found = x, () => otherwiseCalls++);
                text.IfDouble(x => found = x, null);
            }
            Assert.Equal(2, otherwiseCalls);
            Assert.Equal(0.5, found);
        }
    }
}
