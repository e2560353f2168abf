using System;
using System.Drawing;
using System.Windows.Forms;

namespace ColorVeil
{
    public class MainForm : Form
    {
        private const int WS_EX_TRANSPARENT = 0x20;
        private const int WS_EX_TOOLWINDOW = 0x80;
        private const int WS_EX_LAYERED = 0x80000;

        public static MainForm TheMainForm;

        private SettingsForm settingsForm;
        private bool settingsLoaded;

        private System.ComponentModel.IContainer components = null;
        internal NotifyIcon notifyIcon;

        public MainForm()
        {
            TheMainForm = this;

            InitializeComponent();

            settingsForm = new SettingsForm();
            settingsLoaded = settingsForm.LoadSettings();
        }

        protected override CreateParams CreateParams
        {
            get
            {
                // Layered and transparent let the mouse go through the veil to the windows below; a tool
                // window stays out of Alt+Tab.
                CreateParams createParams = base.CreateParams;
                createParams.ExStyle |= WS_EX_LAYERED | WS_EX_TRANSPARENT | WS_EX_TOOLWINDOW;
                return createParams;
            }
        }

        private void EventMainFormShown(object sender, EventArgs e)
        {
            // Without a settings file this is the first start: the settings window, shown after the veil
            // so that it stands above it, tells a new user where the veil is set.
            if (!settingsLoaded)
            {
                settingsForm.Show();
            }
        }

        private void EventMainFormFormClosed(object sender, FormClosedEventArgs e)
        {
            notifyIcon.Visible = false;
            // Closing reports UserClosing, which SettingsForm only hides; this handler runs after its
            // own and lets it close, so that its FormClosed saves the settings.
            settingsForm.FormClosing += new FormClosingEventHandler(this.EventSettingsFormFormClosing);
            settingsForm.Close();
        }

        private void EventSettingsFormFormClosing(object sender, FormClosingEventArgs e)
        {
            e.Cancel = false;
        }

        private void EventNotifyIconClick(object sender, EventArgs e)
        {
            settingsForm.Show();
            settingsForm.Activate();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.notifyIcon = new NotifyIcon(this.components);
            this.SuspendLayout();
            // 
            // notifyIcon
            // 
            this.notifyIcon.Icon = SystemIcons.Application;
            this.notifyIcon.Text = Application.ProductName;
            this.notifyIcon.Visible = true;
            this.notifyIcon.Click += new EventHandler(this.EventNotifyIconClick);
            // 
            // MainForm
            // 
            this.BackColor = Color.Black;
            this.FormBorderStyle = FormBorderStyle.None;
            this.Name = "MainForm";
            this.Opacity = 0.7;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.Manual;
            this.Bounds = SystemInformation.VirtualScreen;
            this.Text = "ColorVeil";
            this.TopMost = true;
            this.FormClosed += new FormClosedEventHandler(this.EventMainFormFormClosed);
            this.Shown += new EventHandler(this.EventMainFormShown);
            this.ResumeLayout(false);
        }
    }
}
