/*
 * Runs a settings form whose text boxes and check box are bound, through an XmlBindingManager set
 * up in InitializeComponent, to dotted paths in the file named at construction. The manager is
 * told to treat repeated "add" tags as told apart by their "key" attribute. Save and Cancel only
 * hand off to the manager's Save and Cancel.
 */
using System;
using System.Windows.Forms;

namespace Example
{
    public class SettingsForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Container passed to the manager's constructor; Dispose disposes it when disposing is
        /// true.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private XmlBindingManager.XmlBindingManager xmlBindingManager1;
        private System.Windows.Forms.Label serverLabel;
        private System.Windows.Forms.TextBox serverTextBox;
        private System.Windows.Forms.Label portLabel;
        private System.Windows.Forms.TextBox portTextBox;
        private System.Windows.Forms.Label userLabel;
        private System.Windows.Forms.TextBox userTextBox;
        private System.Windows.Forms.Label titleLabel;
        private System.Windows.Forms.TextBox titleTextBox;
        private System.Windows.Forms.Label themeLabel;
        private System.Windows.Forms.TextBox themeTextBox;
        private System.Windows.Forms.CheckBox loggingCheckBox;
        private System.Windows.Forms.Button saveButton;
        private System.Windows.Forms.Button cancelButton;
        private readonly string filename;

        public SettingsForm(string filename)
        {
            // Must be stored before InitializeComponent runs, because that method copies it into
            // the manager's Filename.
            this.filename = filename;
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Each bound control gets an XmlBinding pairing a control property with a dotted path,
        /// e.g. Checked with Logging.Enabled; BeginInit and EndInit bracket the manager's settings.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.xmlBindingManager1 = new XmlBindingManager.XmlBindingManager(this.components);
            this.serverLabel = new System.Windows.Forms.Label();
            this.serverTextBox = new System.Windows.Forms.TextBox();
            this.portLabel = new System.Windows.Forms.Label();
            this.portTextBox = new System.Windows.Forms.TextBox();
            this.userLabel = new System.Windows.Forms.Label();
            this.userTextBox = new System.Windows.Forms.TextBox();
            this.titleLabel = new System.Windows.Forms.Label();
            this.titleTextBox = new System.Windows.Forms.TextBox();
            this.themeLabel = new System.Windows.Forms.Label();
            this.themeTextBox = new System.Windows.Forms.TextBox();
            this.loggingCheckBox = new System.Windows.Forms.CheckBox();
            this.saveButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.xmlBindingManager1)).BeginInit();
            this.SuspendLayout();
            // 
            // xmlBindingManager1
            // 
            this.xmlBindingManager1.Filename = this.filename;
            this.xmlBindingManager1.Parent = this;
            this.xmlBindingManager1.TagSettings.Add(new XmlBindingManager.TagSetting("add", "key"));
            // 
            // serverLabel
            // 
            this.serverLabel.Location = new System.Drawing.Point(12, 15);
            this.serverLabel.Name = "serverLabel";
            this.serverLabel.Size = new System.Drawing.Size(100, 20);
            this.serverLabel.Text = "Database server";
            // 
            // serverTextBox
            // 
            this.serverTextBox.Location = new System.Drawing.Point(120, 12);
            this.serverTextBox.Name = "serverTextBox";
            this.serverTextBox.Size = new System.Drawing.Size(200, 20);
            this.serverTextBox.TabIndex = 0;
            this.xmlBindingManager1.SetXmlDataBinding(this.serverTextBox, new XmlBindingManager.XmlBinding("Text", "Database.Server"));
            // 
            // portLabel
            // 
            this.portLabel.Location = new System.Drawing.Point(12, 41);
            this.portLabel.Name = "portLabel";
            this.portLabel.Size = new System.Drawing.Size(100, 20);
            this.portLabel.Text = "Database port";
            // 
            // portTextBox
            // 
            this.portTextBox.Location = new System.Drawing.Point(120, 38);
            this.portTextBox.Name = "portTextBox";
            this.portTextBox.Size = new System.Drawing.Size(200, 20);
            this.portTextBox.TabIndex = 1;
            this.xmlBindingManager1.SetXmlDataBinding(this.portTextBox, new XmlBindingManager.XmlBinding("Text", "Database.Port"));
            // 
            // userLabel
            // 
            this.userLabel.Location = new System.Drawing.Point(12, 67);
            this.userLabel.Name = "userLabel";
            this.userLabel.Size = new System.Drawing.Size(100, 20);
            this.userLabel.Text = "User name";
            // 
            // userTextBox
            // 
            this.userTextBox.Location = new System.Drawing.Point(120, 64);
            this.userTextBox.Name = "userTextBox";
            this.userTextBox.Size = new System.Drawing.Size(200, 20);
            this.userTextBox.TabIndex = 2;
            this.xmlBindingManager1.SetXmlDataBinding(this.userTextBox, new XmlBindingManager.XmlBinding("Text", "User.Text"));
            // 
            // titleLabel
            // 
            this.titleLabel.Location = new System.Drawing.Point(12, 93);
            this.titleLabel.Name = "titleLabel";
            this.titleLabel.Size = new System.Drawing.Size(100, 20);
            this.titleLabel.Text = "Title";
            // 
            // titleTextBox
            // 
            this.titleTextBox.Location = new System.Drawing.Point(120, 90);
            this.titleTextBox.Name = "titleTextBox";
            this.titleTextBox.Size = new System.Drawing.Size(200, 20);
            this.titleTextBox.TabIndex = 3;
            this.xmlBindingManager1.SetXmlDataBinding(this.titleTextBox, new XmlBindingManager.XmlBinding("Text", "AppSettings.Title.Value"));
            // 
            // themeLabel
            // 
            this.themeLabel.Location = new System.Drawing.Point(12, 119);
            this.themeLabel.Name = "themeLabel";
            this.themeLabel.Size = new System.Drawing.Size(100, 20);
            this.themeLabel.Text = "Theme";
            // 
            // themeTextBox
            // 
            this.themeTextBox.Location = new System.Drawing.Point(120, 116);
            this.themeTextBox.Name = "themeTextBox";
            this.themeTextBox.Size = new System.Drawing.Size(200, 20);
            this.themeTextBox.TabIndex = 4;
            this.xmlBindingManager1.SetXmlDataBinding(this.themeTextBox, new XmlBindingManager.XmlBinding("Text", "AppSettings.Theme.Value"));
            // 
            // loggingCheckBox
            // 
            this.loggingCheckBox.Location = new System.Drawing.Point(120, 142);
            this.loggingCheckBox.Name = "loggingCheckBox";
            this.loggingCheckBox.Size = new System.Drawing.Size(200, 20);
            this.loggingCheckBox.TabIndex = 5;
            this.loggingCheckBox.Text = "Logging enabled";
            this.xmlBindingManager1.SetXmlDataBinding(this.loggingCheckBox, new XmlBindingManager.XmlBinding("Checked", "Logging.Enabled"));
            // 
            // saveButton
            // 
            this.saveButton.Location = new System.Drawing.Point(164, 172);
            this.saveButton.Name = "saveButton";
            this.saveButton.Size = new System.Drawing.Size(75, 23);
            this.saveButton.TabIndex = 6;
            this.saveButton.Text = "Save";
            this.saveButton.Click += new System.EventHandler(this.saveButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.CausesValidation = false;
            this.cancelButton.Location = new System.Drawing.Point(245, 172);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 7;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // SettingsForm
            // 
            this.ClientSize = new System.Drawing.Size(334, 207);
            this.Controls.Add(this.serverLabel);
            this.Controls.Add(this.serverTextBox);
            this.Controls.Add(this.portLabel);
            this.Controls.Add(this.portTextBox);
            this.Controls.Add(this.userLabel);
            this.Controls.Add(this.userTextBox);
            this.Controls.Add(this.titleLabel);
            this.Controls.Add(this.titleTextBox);
            this.Controls.Add(this.themeLabel);
            this.Controls.Add(this.themeTextBox);
            this.Controls.Add(this.loggingCheckBox);
            this.Controls.Add(this.saveButton);
            this.Controls.Add(this.cancelButton);
            this.Name = "SettingsForm";
            this.Text = "Settings";
            ((System.ComponentModel.ISupportInitialize)(this.xmlBindingManager1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void saveButton_Click(object sender, EventArgs e)
        {
            this.xmlBindingManager1.Save();
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            this.xmlBindingManager1.Cancel();
        }
    }
}
