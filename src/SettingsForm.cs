/*
 * Provides a base settings dialog with three buttons, which derived forms extend by overriding
 * SaveSettings and setting IsDirty whenever a value changes. IsDirty drives whether Save is
 * enabled, so Save is enabled only while there are unsaved changes. Save stores the settings and
 * clears the flag. Save and Close stores them only if dirty, then closes with DialogResult.OK.
 * Cancel closes without saving and, through the designer setting, returns DialogResult.Cancel.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace i4ClientCore
{
    public class SettingsForm : System.Windows.Forms.Form
    {
        #region Declarations

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #endregion

        #region Dispose
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SettingsForm));
            this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.panel1 = new System.Windows.Forms.Panel();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonApply = new System.Windows.Forms.Button();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // openFileDialog
            // 
            this.openFileDialog.CheckFileExists = false;
            this.openFileDialog.DefaultExt = "log";
            this.openFileDialog.FileName = "i4Client";
            this.openFileDialog.Filter = "Log files(*.log)|*.log|All files (*.*)|*.*";
            this.openFileDialog.InitialDirectory = ".";
            this.openFileDialog.SupportMultiDottedExtensions = true;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.buttonOK);
            this.panel1.Controls.Add(this.buttonCancel);
            this.panel1.Controls.Add(this.buttonApply);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(3, 316);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(446, 26);
            this.panel1.TabIndex = 0;
            // 
            // buttonOK
            // 
            this.buttonOK.Location = new System.Drawing.Point(176, 0);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(97, 26);
            this.buttonOK.TabIndex = 0;
            this.buttonOK.Text = "Save and Close";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(360, 0);
            this.buttonCancel.Margin = new System.Windows.Forms.Padding(6, 3, 6, 3);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Padding = new System.Windows.Forms.Padding(3, 0, 3, 0);
            this.buttonCancel.Size = new System.Drawing.Size(83, 26);
            this.buttonCancel.TabIndex = 2;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // buttonApply
            // 
            this.buttonApply.Enabled = false;
            this.buttonApply.Location = new System.Drawing.Point(280, 0);
            this.buttonApply.Margin = new System.Windows.Forms.Padding(6, 3, 6, 3);
            this.buttonApply.Name = "buttonApply";
            this.buttonApply.Size = new System.Drawing.Size(75, 26);
            this.buttonApply.TabIndex = 1;
            this.buttonApply.Text = "Save";
            this.buttonApply.UseVisualStyleBackColor = true;
            this.buttonApply.Click += new System.EventHandler(this.buttonApply_Click);
            // 
            // SettingsForm
            // 
            this.AcceptButton = this.buttonOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(452, 345);
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SettingsForm";
            this.Padding = new System.Windows.Forms.Padding(3);
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Settings default form";
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion

        #region Declarations

        /// <summary>
        /// These buttons are protected so derived forms can reach them.
        /// </summary>
        protected System.Windows.Forms.Button buttonApply;
        protected System.Windows.Forms.Button buttonCancel;
        protected System.Windows.Forms.Button buttonOK;

        private OpenFileDialog openFileDialog;
        private System.Windows.Forms.Panel panel1;
        /// <summary>
        /// Starts false, and the designer starts the Save button disabled to match.
        /// </summary>
        private bool isDirty = false;

        #endregion

        #region Constructor

        public SettingsForm()
        {
            InitializeComponent();
        }

        #endregion

        #region Properties

        protected bool IsDirty
        {
            get { return isDirty; }
            // The setter also toggles the Save button, which keeps the button's state in step with
            // the flag.
            set
            {
                isDirty = value;
                buttonApply.Enabled = value;
            }
        }

        #endregion

        #region Methods

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            // The designer gives this button DialogResult.Cancel, so ShowDialog returns Cancel.
            Close();
        }

        /// <summary>
        /// Saves the settings. Derived forms override it; the base form has nothing to save.
        /// </summary>
        protected virtual void SaveSettings()
        {
        }

        /// <summary>
        /// Save and Close is the form's AcceptButton, so pressing Enter also lands here. It saves
        /// only when a value has changed.
        /// </summary>
        private void buttonOK_Click(object sender, EventArgs e)
        {
            if (IsDirty)
                SaveSettings();
            // The result is set before Close, so a caller using ShowDialog sees OK.
            DialogResult = DialogResult.OK;
            Close();
        }

        private void buttonApply_Click(object sender, EventArgs e)
        {
            SaveSettings();
            // Clearing the flag disables Save again until the next change.
            IsDirty = false;
        }

        #endregion

    }
}
