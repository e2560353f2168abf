/*
 * Drives the veil and its settings window the way a user would and checks the effect on the veil.
 * Each test starts a fresh MainForm under an empty temporary configuration folder, so it sees a
 * first start. Private fields and handlers are reached by reflection, and controls are found by
 * name. Dialogs opened from buttons are answered by a timer that runs inside their modal loop.
 * Quitting and starting again checks what the settings file carries from one start to the next.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ColorVeil;
using ColorVeil.Properties;
using Xunit;

// The settings file's folder is set for the whole process, so the tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ColorVeil.Tests
{
    public sealed class VeilTests : IDisposable
    {
        private string configFolder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private MainForm mainForm;
        private SettingsForm settingsForm;

        public VeilTests()
        {
            // Under Mono the application data folder is XDG_CONFIG_HOME: never the user's own settings.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", configFolder);
            StartVeil();
        }

        public void Dispose()
        {
            // The settings window is not among the veil's components, so it is disposed on its
            // own.
            mainForm.Dispose();
            settingsForm.Dispose();
            // The folder may not exist, as in tests that never save or write settings.
            if (Directory.Exists(configFolder))
            {
                Directory.Delete(configFolder, true);
            }
        }

        private void StartVeil()
        {
            mainForm = new MainForm();
            // The settings window is a private field of MainForm, reached by reflection.
            settingsForm = Field<SettingsForm>(mainForm, "settingsForm");
            mainForm.Show();
            // Processes pending messages so that the Shown handler runs and, with no settings
            // file, opens the settings window before the test looks at it.
            Application.DoEvents();
        }

        private static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        private T Find<T>(string name) where T : Control
        {
            // Searches nested containers too; Single fails unless exactly one control has the
            // name.
            return (T)settingsForm.Controls.Find(name, true).Single();
        }

        private void ClickTrayIcon()
        {
            // NotifyIcon offers no way to raise Click, so the private handler is called with the
            // arguments the event would pass.
            typeof(MainForm).GetMethod("EventNotifyIconClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(mainForm, new object[] { mainForm.notifyIcon, EventArgs.Empty });
        }

        /// <summary>
        /// Clicks the button and answers the dialog that it opens. Under Mono the dialog is a Form listed
        /// in Application.OpenForms; a Timer started before the click reaches it inside the modal loop.
        /// </summary>
        private void ClickAndAnswer(string buttonName, DialogResult result, Action beforeAnswer)
        {
            using (Timer timer = new Timer())
            {
                // Ticks every 50 ms on the UI thread until a dialog appears.
                timer.Interval = 50;
                timer.Tick += (sender, e) =>
                {
                    // Copied, since closing the dialog changes OpenForms.
                    Form dialog = Application.OpenForms.Cast<Form>().ToArray().FirstOrDefault(form => form != mainForm && form != settingsForm);
                    if (dialog != null)
                    {
                        timer.Stop();
                        // Runs before the answer, so that changes such as a chosen color are in
                        // place when the dialog closes.
                        beforeAnswer?.Invoke();
                        // Setting DialogResult on a modal form closes it and makes ShowDialog
                        // return that result.
                        dialog.DialogResult = result;
                    }
                };
                timer.Start();
                // PerformClick returns only after the modal dialog has been answered and closed.
                Find<Button>(buttonName).PerformClick();
            }
        }

        [Fact]
        public void FirstStartShowsBlackVeilTrayIconAndSettings()
        {
            // With no settings file present, the settings window opens and the veil keeps its
            // built-in black at 0.7 opacity.
            Assert.True(mainForm.Visible);
            Assert.Equal(Color.Black.ToArgb(), mainForm.BackColor.ToArgb());
            Assert.Equal(0.7, mainForm.Opacity, 2);
            Assert.True(mainForm.notifyIcon.Visible);
            Assert.True(settingsForm.Visible);
        }

        [Fact]
        public void TrayIconClickShowsSettings()
        {
            settingsForm.Hide();
            ClickTrayIcon();
            Assert.True(settingsForm.Visible);
        }

        [Fact]
        public void VisibilityButtonsHideAndShowTheVeilAndFollowIt()
        {
            Find<RadioButton>("invisibleRadioButton").PerformClick();
            Assert.False(mainForm.Visible);
            Find<RadioButton>("visibleRadioButton").PerformClick();
            Assert.True(mainForm.Visible);

            settingsForm.Hide();
            // The veil is hidden without the settings window knowing. This checks that the radio
            // buttons are set from the veil when the window is shown again.
            mainForm.Visible = false;
            ClickTrayIcon();
            Assert.True(Find<RadioButton>("invisibleRadioButton").Checked);
            Assert.False(Find<RadioButton>("visibleRadioButton").Checked);
        }

        [Fact]
        public void RandomGivesVeilAndSampleTheSameNewColor()
        {
            Find<Button>("randomColorButton").PerformClick();
            Assert.NotEqual(Color.Black.ToArgb(), mainForm.BackColor.ToArgb());
            // The sample panel shows exactly the veil's new color.
            Assert.Equal(mainForm.BackColor, Find<Panel>("colorSamplePanel").BackColor);
        }

        [Fact]
        public void TrackBarSetsOpacityAndLabel()
        {
            // A value of 45 reads as 0.45 opacity and as 45% in the label, where & marks the O as
            // the access key.
            Find<TrackBar>("opacityTrackBar").Value = 45;
            Assert.Equal(0.45, mainForm.Opacity, 2);
            Assert.Equal("&Opacity:\r\n45%", Find<Label>("opacityLabel").Text);
        }

        [Fact]
        public void BrowseSetsTheColorOnOkOnly()
        {
            ColorDialog colorDialog = Field<ColorDialog>(settingsForm, "colorDialog");
            ClickAndAnswer("browseColorButton", DialogResult.OK, () => colorDialog.Color = Color.Red);
            Assert.Equal(Color.Red.ToArgb(), mainForm.BackColor.ToArgb());
            Assert.Equal(Color.Red.ToArgb(), Find<Panel>("colorSamplePanel").BackColor.ToArgb());

            // Cancel must discard the blue picked in the dialog and keep red on both the veil and
            // the sample.
            ClickAndAnswer("browseColorButton", DialogResult.Cancel, () => colorDialog.Color = Color.Blue);
            Assert.Equal(Color.Red.ToArgb(), mainForm.BackColor.ToArgb());
            Assert.Equal(Color.Red.ToArgb(), Find<Panel>("colorSamplePanel").BackColor.ToArgb());
        }

        [Fact]
        public void GoStealthHidesTrayIconOnYesOnly()
        {
            // No keeps both the tray icon and the button; Yes removes both.
            ClickAndAnswer("goStealthButton", DialogResult.No, null);
            Assert.True(mainForm.notifyIcon.Visible);
            Assert.True(Find<Button>("goStealthButton").Visible);

            ClickAndAnswer("goStealthButton", DialogResult.Yes, null);
            Assert.False(mainForm.notifyIcon.Visible);
            Assert.False(Find<Button>("goStealthButton").Visible);
        }

        [Fact]
        public void CloseSettingsLeavesTheVeilAndAboutNamesTheProduct()
        {
            // Close only hides the settings window, and the veil keeps running.
            Find<Button>("closeButton").PerformClick();
            Assert.False(settingsForm.Visible);
            Assert.True(mainForm.Visible);

            // The context menu's first two items name the product and its version.
            Menu.MenuItemCollection items = Field<ContextMenu>(settingsForm, "contextMenu").MenuItems;
            Assert.Equal("ColorVeil", items[0].Text);
            Assert.Equal("Version 1.0.0", items[1].Text);
        }

        [Fact]
        public void QuitSavesColorAndOpacityForTheNextStart()
        {
            Find<Button>("randomColorButton").PerformClick();
            Color color = mainForm.BackColor;
            // 0.29 * 100 is 28.999...: the next start must not truncate it to 28.
            Find<TrackBar>("opacityTrackBar").Value = 29;
            // Quitting disposes the settings window and hides the tray icon, saving the settings
            // on the way.
            Find<Button>("quitButton").PerformClick();
            Assert.True(settingsForm.IsDisposed);
            Assert.False(mainForm.notifyIcon.Visible);

            // A new veil reads the saved file, so color and opacity come back. The settings window
            // stays hidden because the settings were loaded.
            StartVeil();
            Assert.Equal(color.ToArgb(), mainForm.BackColor.ToArgb());
            Assert.Equal(color.ToArgb(), Find<Panel>("colorSamplePanel").BackColor.ToArgb());
            Assert.Equal(29, Find<TrackBar>("opacityTrackBar").Value);
            Assert.Equal(0.29, mainForm.Opacity, 2);
            Assert.False(settingsForm.Visible);
        }

        [Fact]
        public void LoadSettingsLeavesTheVeilOnValuesItCannotRead()
        {
            string folder = Path.Combine(configFolder, "Torlevex", "ColorVeil");
            Directory.CreateDirectory(folder);
            // Neither value can be read. The file still counts as loaded, yet the veil keeps black
            // and 0.7.
            File.WriteAllLines(Path.Combine(folder, Resources.IniFileName), new[] { "BackColor=#nocolor", "Opacity=half" });

            Assert.True(settingsForm.LoadSettings());
            Assert.Equal(Color.Black.ToArgb(), mainForm.BackColor.ToArgb());
            Assert.Equal(0.7, mainForm.Opacity, 2);
        }
    }
}
