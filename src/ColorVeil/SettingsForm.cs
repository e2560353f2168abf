/*
 * Settings window that controls the shared veil form, MainForm.TheMainForm: it sets the veil's
 * background color, opacity and visibility, and mirrors the color in colorSamplePanel.
 * LoadSettings reads color and opacity from a name=value file, either beside the executable or in
 * the user's application data folder, and pushes them into the controls and the veil. A close by
 * the user only hides the window, so the instance and its state stay alive. Any other close lets
 * FormClosed write the veil's current color and opacity back to the file. Opacity always reaches
 * the veil through the trackbar's ValueChanged handler, so loading sets the trackbar position
 * rather than the veil directly.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;
using System.Globalization;
using Torlevex.Reuse.WinForms.Sys;
using ColorVeil.Properties;

namespace ColorVeil
{
    public class SettingsForm : Form
    {
        private Random random;

        private System.ComponentModel.IContainer components = null;
        private Button quitButton;
        private FlowLayoutPanel flowLayoutPanel1;
        private Label visibilityLabel;
        private RadioButton visibleRadioButton;
        private RadioButton invisibleRadioButton;
        private Label colorLabel;
        private Button browseColorButton;
        private Button randomColorButton;
        private Label opacityLabel;
        private TrackBar opacityTrackBar;
        private Panel colorSamplePanel;
        private TableLayoutPanel tableLayoutPanel1;
        private Button goStealthButton;
        private ColorDialog colorDialog;
        private Button aboutButton;
        private ContextMenu contextMenu;
        private MenuItem nameMenuItem;
        private MenuItem versionMenuItem;
        private MenuItem copyrightMenuItem;
        private MenuItem urlMenuItem;
        private MenuItem developerMenuItem;
        private MenuItem separatorMenuItem;
        private Button closeButton;

        public SettingsForm()
        {
            // So the fonts are rendered correctly when moving the Settings Form to another computer system
            // with a different font size. Otherwise, they would be rendered as the size with which the program
            // was created.
            Font = SystemFonts.MessageBoxFont;
            
            // InitializeComponent must run first, because it creates the menu items and gives them
            // the "{0}" and "Version {0}" templates that the next lines fill in.
            InitializeComponent();

            random = new Random();
            nameMenuItem.Text = String.Format(CultureInfo.CurrentCulture, nameMenuItem.Text, Application.ProductName);
            versionMenuItem.Text = String.Format(CultureInfo.CurrentCulture, versionMenuItem.Text, Application.ProductVersion);
        }

        public void SetRandomColor()
        {
            // Each channel is random.Next(256), so 0 to 255, and FromArgb with three arguments
            // gives a fully opaque color. The sample panel and the veil are set in one statement
            // so they always match.
            MainForm.TheMainForm.BackColor = colorSamplePanel.BackColor = Color.FromArgb(random.Next(256), random.Next(256), random.Next(256));
        }

        public bool LoadSettings()
        {
            VerySimpleIni iniSettings;

            // Passing false means a missing application data folder is not created just to read
            // settings.
            iniSettings = new VerySimpleIni(Resources.IniFileName, Application.ExecutablePath, Application.CompanyName, Application.ProductName, false);
            // Load returns false only when the file can't be read, and then nothing is applied. A
            // readable file returns true even if a key is missing, because each value is applied
            // only inside its own callback.
            if (iniSettings.Load())
            {
                string hexColor = iniSettings.GetValue(Resources.IniBackColorName);
                hexColor.IfHtmlColor(color =>
                    {
                        MainForm.TheMainForm.BackColor = colorSamplePanel.BackColor = color;
                    }, null);

                string opacity = iniSettings.GetValue(Resources.IniOpacityName);
                opacity.IfDouble(x =>
                    {
                        // Trackbar positions 0..100 are hundredths of opacity; e.g. a saved 0.7
                        // becomes 70. A stored value outside 0..1 gives a position the trackbar
                        // rejects, since its range is 0..100. Rounded, since 0.29 * 100 is
                        // 28.999..., which would truncate to 28.
                        opacityTrackBar.Value = (int)Math.Round(x * 100);
                    }, null);
                
                return true;
            }
            return false;
        }

        private void EventSettingsFormVisibleChanged(object sender, EventArgs e)
        {
            // The veil's visibility is read again each time this form appears, since it may have
            // changed while the form was hidden.
            if (Visible)
            {
                visibleRadioButton.Checked = MainForm.TheMainForm.Visible;
                invisibleRadioButton.Checked = !MainForm.TheMainForm.Visible;                
            }
        }

        private void EventSettingsFormFormClosing(object sender, FormClosingEventArgs e)
        {
            // Only a user close is cancelled and turned into a hide. Other close reasons go
            // through, which raises FormClosed and saves the settings.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                Visible = false;
                e.Cancel = true;
            }
        }

        private void EventSettingsFormFormClosed(object sender, FormClosedEventArgs e)
        {
            VerySimpleIni iniSettings;

            // Passing true creates the application data folder first, so IsReady can succeed even
            // when no file exists yet.
            iniSettings = new VerySimpleIni(Resources.IniFileName, Application.ExecutablePath, Application.CompanyName, Application.ProductName, true);
            if (iniSettings.IsReady)
            {
                iniSettings.SetValue(Resources.IniBackColorName, ColorTranslator.ToHtml(MainForm.TheMainForm.BackColor));
                // Invariant culture always writes a period as the decimal separator, e.g. "0.7",
                // whatever the user's locale.
                iniSettings.SetValue(Resources.IniOpacityName, MainForm.TheMainForm.Opacity.ToString(CultureInfo.InvariantCulture));
                iniSettings.Save();
            }
        }

        /// <summary>
        /// Both radio buttons share this handler, so one switch runs it twice. Both runs read
        /// visibleRadioButton.Checked and set the same value, and Activate then brings this form
        /// back to the front.
        /// </summary>
        private void EventVisibleRadioButtonCheckedChanged(object sender, EventArgs e)
        {
            MainForm.TheMainForm.Visible = visibleRadioButton.Checked;

            // invisibleRadioButton automatically changes.

            Activate();
        }

        private void EventBrowseColorButtonClick(object sender, EventArgs e)
        {
            // The dialog opens on the current color, and Cancel leaves both the sample panel and
            // the veil unchanged.
            colorDialog.Color = colorSamplePanel.BackColor;
            if (colorDialog.ShowDialog() == DialogResult.OK)
            {
                MainForm.TheMainForm.BackColor = colorSamplePanel.BackColor = colorDialog.Color;
            }
        }

        private void EventRandomColorButtonClick(object sender, EventArgs e)
        {
            SetRandomColor();
        }

        private void EventOpacityTrackBarValueChanged(object sender, EventArgs e)
        {
            // Position 70 divided by 100d gives an opacity of 0.7. The d suffix forces
            // floating-point division; integer division would give 0.
            MainForm.TheMainForm.Opacity = opacityTrackBar.Value / 100d;
            opacityLabel.Text = String.Format(CultureInfo.CurrentCulture, Resources.OpacityLabelText, MainForm.TheMainForm.Opacity); 
        }

        private void EventAboutButtonClick(object sender, EventArgs e)
        {
            // The menu opens at the button's bottom-left corner, just below it.
            contextMenu.Show(aboutButton, new Point(0, aboutButton.Height));
        }

        private void EventUrlMenuItemClick(object sender, EventArgs e)
        {
            Process.Start(Resources.DeveloperUrl);
        }

        private void EventGoStealthButtonClick(object sender, EventArgs e)
        {
            // Only Yes goes ahead; No and Cancel both leave everything as it was.
            if (MessageBox.Show(this, Resources.StealthModeWarning, Application.ProductName, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                // Disappear
                MainForm.TheMainForm.notifyIcon.Visible = false;
                // The button is hidden as well, so stealth can't be chosen twice.
                goStealthButton.Visible = false;
            }
        }

        private void EventCloseButtonClick(object sender, EventArgs e)
        {
            Hide();
        }

        private void EventQuitButtonClick(object sender, EventArgs e)
        {
            // This closes the veil form, not this one; closing this form by the user only hides
            // it.
            MainForm.TheMainForm.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout. closeButton is both AcceptButton and CancelButton, so Enter and
        /// Escape hide the form as well. The trackbar's ValueChanged is wired after its Value is
        /// set to 70, so that initial value doesn't run the handler.
        /// </summary>
        private void InitializeComponent()
        {
            this.quitButton = new Button();
            this.flowLayoutPanel1 = new FlowLayoutPanel();
            this.visibilityLabel = new Label();
            this.visibleRadioButton = new RadioButton();
            this.invisibleRadioButton = new RadioButton();
            this.colorLabel = new Label();
            this.colorSamplePanel = new Panel();
            this.browseColorButton = new Button();
            this.randomColorButton = new Button();
            this.opacityLabel = new Label();
            this.opacityTrackBar = new TrackBar();
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.goStealthButton = new Button();
            this.closeButton = new Button();
            this.aboutButton = new Button();
            this.colorDialog = new ColorDialog();
            this.contextMenu = new ContextMenu();
            this.nameMenuItem = new MenuItem();
            this.versionMenuItem = new MenuItem();
            this.copyrightMenuItem = new MenuItem();
            this.developerMenuItem = new MenuItem();
            this.separatorMenuItem = new MenuItem();
            this.urlMenuItem = new MenuItem();
            this.flowLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.opacityTrackBar)).BeginInit();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // quitButton
            // 
            this.quitButton.Anchor = AnchorStyles.None;
            this.quitButton.Location = new Point(194, 11);
            this.quitButton.Name = "quitButton";
            this.quitButton.Size = new Size(128, 36);
            this.quitButton.TabIndex = 1;
            this.quitButton.Text = "&Quit ColorVeil";
            this.quitButton.UseVisualStyleBackColor = true;
            this.quitButton.Click += new EventHandler(this.EventQuitButtonClick);
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.AutoSize = true;
            this.flowLayoutPanel1.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.flowLayoutPanel1.Controls.Add(this.visibilityLabel);
            this.flowLayoutPanel1.Controls.Add(this.visibleRadioButton);
            this.flowLayoutPanel1.Controls.Add(this.invisibleRadioButton);
            this.flowLayoutPanel1.Controls.Add(this.colorLabel);
            this.flowLayoutPanel1.Controls.Add(this.colorSamplePanel);
            this.flowLayoutPanel1.Controls.Add(this.browseColorButton);
            this.flowLayoutPanel1.Controls.Add(this.randomColorButton);
            this.flowLayoutPanel1.Controls.Add(this.opacityLabel);
            this.flowLayoutPanel1.Controls.Add(this.opacityTrackBar);
            this.flowLayoutPanel1.Dock = DockStyle.Top;
            this.flowLayoutPanel1.Location = new Point(0, 0);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Padding = new Padding(20, 40, 0, 0);
            this.flowLayoutPanel1.Size = new Size(516, 183);
            this.flowLayoutPanel1.TabIndex = 0;
            // 
            // visibilityLabel
            // 
            this.visibilityLabel.AutoSize = true;
            this.visibilityLabel.Location = new Point(23, 40);
            this.visibilityLabel.MinimumSize = new Size(100, 0);
            this.visibilityLabel.Name = "visibilityLabel";
            this.visibilityLabel.Size = new Size(100, 17);
            this.visibilityLabel.TabIndex = 0;
            this.visibilityLabel.Text = "The veil is";
            // 
            // visibleRadioButton
            // 
            this.visibleRadioButton.AutoSize = true;
            this.visibleRadioButton.Checked = true;
            this.visibleRadioButton.Location = new Point(129, 40);
            this.visibleRadioButton.Margin = new Padding(3, 0, 3, 0);
            this.visibleRadioButton.Name = "visibleRadioButton";
            this.visibleRadioButton.Size = new Size(70, 21);
            this.visibleRadioButton.TabIndex = 1;
            this.visibleRadioButton.TabStop = true;
            this.visibleRadioButton.Text = "&Visible";
            this.visibleRadioButton.UseVisualStyleBackColor = true;
            this.visibleRadioButton.CheckedChanged += new EventHandler(this.EventVisibleRadioButtonCheckedChanged);
            // 
            // invisibleRadioButton
            // 
            this.invisibleRadioButton.AutoSize = true;
            this.flowLayoutPanel1.SetFlowBreak(this.invisibleRadioButton, true);
            this.invisibleRadioButton.Location = new Point(217, 40);
            this.invisibleRadioButton.Margin = new Padding(15, 0, 3, 15);
            this.invisibleRadioButton.Name = "invisibleRadioButton";
            this.invisibleRadioButton.Size = new Size(79, 21);
            this.invisibleRadioButton.TabIndex = 2;
            this.invisibleRadioButton.Text = "&Invisible";
            this.invisibleRadioButton.UseVisualStyleBackColor = true;
            this.invisibleRadioButton.CheckedChanged += new EventHandler(this.EventVisibleRadioButtonCheckedChanged);
            // 
            // colorLabel
            // 
            this.colorLabel.AutoSize = true;
            this.colorLabel.Location = new Point(23, 76);
            this.colorLabel.MinimumSize = new Size(100, 36);
            this.colorLabel.Name = "colorLabel";
            this.colorLabel.Size = new Size(100, 36);
            this.colorLabel.TabIndex = 3;
            this.colorLabel.Text = "Color:";
            this.colorLabel.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // colorSamplePanel
            // 
            this.colorSamplePanel.BackColor = Color.Black;
            this.colorSamplePanel.Location = new Point(129, 76);
            this.colorSamplePanel.Margin = new Padding(3, 0, 3, 0);
            this.colorSamplePanel.Name = "colorSamplePanel";
            this.colorSamplePanel.Size = new Size(158, 35);
            this.colorSamplePanel.TabIndex = 4;
            // 
            // browseColorButton
            // 
            this.browseColorButton.Location = new Point(293, 76);
            this.browseColorButton.Margin = new Padding(3, 0, 3, 0);
            this.browseColorButton.Name = "browseColorButton";
            this.browseColorButton.Size = new Size(91, 36);
            this.browseColorButton.TabIndex = 5;
            this.browseColorButton.Text = "&Browse...";
            this.browseColorButton.UseVisualStyleBackColor = true;
            this.browseColorButton.Click += new EventHandler(this.EventBrowseColorButtonClick);
            // 
            // randomColorButton
            // 
            this.flowLayoutPanel1.SetFlowBreak(this.randomColorButton, true);
            this.randomColorButton.Location = new Point(390, 76);
            this.randomColorButton.Margin = new Padding(3, 0, 3, 15);
            this.randomColorButton.Name = "randomColorButton";
            this.randomColorButton.Size = new Size(91, 36);
            this.randomColorButton.TabIndex = 6;
            this.randomColorButton.Text = "&Random";
            this.randomColorButton.UseVisualStyleBackColor = true;
            this.randomColorButton.Click += new EventHandler(this.EventRandomColorButtonClick);
            // 
            // opacityLabel
            // 
            this.opacityLabel.AutoSize = true;
            this.opacityLabel.Location = new Point(23, 127);
            this.opacityLabel.Margin = new Padding(3, 0, 0, 0);
            this.opacityLabel.MinimumSize = new Size(100, 36);
            this.opacityLabel.Name = "opacityLabel";
            this.opacityLabel.Size = new Size(100, 36);
            this.opacityLabel.TabIndex = 7;
            this.opacityLabel.Text = "&Opacity:\r\n70%";
            this.opacityLabel.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // opacityTrackBar
            // 
            this.opacityTrackBar.Location = new Point(123, 127);
            this.opacityTrackBar.Margin = new Padding(0);
            this.opacityTrackBar.Maximum = 100;
            this.opacityTrackBar.Name = "opacityTrackBar";
            this.opacityTrackBar.Size = new Size(366, 56);
            this.opacityTrackBar.TabIndex = 8;
            this.opacityTrackBar.TickFrequency = 2;
            this.opacityTrackBar.Value = 70;
            this.opacityTrackBar.ValueChanged += new EventHandler(this.EventOpacityTrackBarValueChanged);
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.BackColor = SystemColors.ControlDark;
            this.tableLayoutPanel1.ColumnCount = 3;
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33.33333F));
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33.33333F));
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33.33333F));
            this.tableLayoutPanel1.Controls.Add(this.goStealthButton, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.closeButton, 2, 0);
            this.tableLayoutPanel1.Controls.Add(this.quitButton, 1, 0);
            this.tableLayoutPanel1.Dock = DockStyle.Bottom;
            this.tableLayoutPanel1.Location = new Point(0, 185);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new Size(516, 59);
            this.tableLayoutPanel1.TabIndex = 1;
            // 
            // goStealthButton
            // 
            this.goStealthButton.Anchor = AnchorStyles.None;
            this.goStealthButton.Location = new Point(22, 11);
            this.goStealthButton.Name = "goStealthButton";
            this.goStealthButton.Size = new Size(128, 36);
            this.goStealthButton.TabIndex = 0;
            this.goStealthButton.Text = "Go &Stealth";
            this.goStealthButton.UseVisualStyleBackColor = true;
            this.goStealthButton.Click += new EventHandler(this.EventGoStealthButtonClick);
            // 
            // closeButton
            // 
            this.closeButton.Anchor = AnchorStyles.None;
            this.closeButton.DialogResult = DialogResult.Cancel;
            this.closeButton.Location = new Point(366, 11);
            this.closeButton.Name = "closeButton";
            this.closeButton.Size = new Size(128, 36);
            this.closeButton.TabIndex = 2;
            this.closeButton.Text = "&Close Settings";
            this.closeButton.UseVisualStyleBackColor = true;
            this.closeButton.Click += new EventHandler(this.EventCloseButtonClick);
            // 
            // aboutButton
            // 
            this.aboutButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.aboutButton.FlatAppearance.BorderSize = 0;
            this.aboutButton.FlatStyle = FlatStyle.Flat;
            this.aboutButton.ForeColor = SystemColors.ControlDarkDark;
            this.aboutButton.Location = new Point(441, 0);
            this.aboutButton.Name = "aboutButton";
            this.aboutButton.Size = new Size(67, 36);
            this.aboutButton.TabIndex = 2;
            this.aboutButton.Text = "&About";
            this.aboutButton.UseVisualStyleBackColor = true;
            this.aboutButton.Click += new EventHandler(this.EventAboutButtonClick);
            // 
            // colorDialog
            // 
            this.colorDialog.AnyColor = true;
            this.colorDialog.FullOpen = true;
            // 
            // contextMenu
            // 
            this.contextMenu.MenuItems.AddRange(new MenuItem[] {
                this.nameMenuItem,
                this.versionMenuItem,
                this.copyrightMenuItem,
                this.developerMenuItem,
                this.separatorMenuItem,
                this.urlMenuItem});
            // 
            // nameMenuItem
            // 
            this.nameMenuItem.Enabled = false;
            this.nameMenuItem.Index = 0;
            this.nameMenuItem.Text = "{0}";
            // 
            // versionMenuItem
            // 
            this.versionMenuItem.Enabled = false;
            this.versionMenuItem.Index = 1;
            this.versionMenuItem.Text = "Version {0}";
            // 
            // copyrightMenuItem
            // 
            this.copyrightMenuItem.Enabled = false;
            this.copyrightMenuItem.Index = 2;
            this.copyrightMenuItem.Text = "Copyright © 2012-2013";
            // 
            // developerMenuItem
            // 
            this.developerMenuItem.Enabled = false;
            this.developerMenuItem.Index = 3;
            this.developerMenuItem.Text = "Torlevex";
            // 
            // separatorMenuItem
            // 
            this.separatorMenuItem.Index = 4;
            this.separatorMenuItem.Text = "-";
            // 
            // urlMenuItem
            // 
            this.urlMenuItem.Index = 5;
            this.urlMenuItem.Text = "www.torlevex.example";
            this.urlMenuItem.Click += new EventHandler(this.EventUrlMenuItemClick);
            // 
            // SettingsForm
            // 
            this.AcceptButton = this.closeButton;
            this.AutoScaleDimensions = new SizeF(8F, 16F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.closeButton;
            this.ClientSize = new Size(516, 244);
            this.Controls.Add(this.aboutButton);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Controls.Add(this.flowLayoutPanel1);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SettingsForm";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "ColorVeil Settings";
            this.TopMost = true;
            this.FormClosing += new FormClosingEventHandler(this.EventSettingsFormFormClosing);
            this.FormClosed += new FormClosedEventHandler(this.EventSettingsFormFormClosed);
            this.VisibleChanged += new EventHandler(this.EventSettingsFormVisibleChanged);
            this.flowLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.opacityTrackBar)).EndInit();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
