/*
 * Shows a fixed dialog that lets the operator register a client IP, filled in by the caller
 * through the public read-only text box, with a username, password and IFS home. When the dialog
 * is shown, it loads the user list from the XML file at pathToSave and starts a countdown that
 * closes the dialog with Cancel unless the operator edits a field. Add IP checks the fields,
 * appends a User to that list and rewrites the whole file. The caller must set textBoxClientIP,
 * and may set pathToSave, before the dialog is shown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace i4ClientCore
{
    public class AddIPDialog : Form
    {
        private IContainer components;
        private Button buttonClose;
        private Button buttonAddIP;
        private Panel panel1;
        private TableLayoutPanel tableLayoutPanel1;
        private Label label4;
        private Label label2;
        private Label label1;
        private Label label3;
        private TextBox textBoxPassword;
        public TextBox textBoxClientIP;
        private Timer timerClose;
        private TextBox textBoxUsername;
        private TextBox textBoxIFSHome;
        /// <summary>
        /// Holds the list read from the file in the Shown handler; the add handler appends to it
        /// and writes every entry back, so any earlier entries stay in the file.
        /// </summary>
        public List<User> users;
        /// <summary>
        /// If this is null or empty when the dialog is shown, it becomes users.xml under the
        /// application's run path.
        /// </summary>
        public string pathToSave;
        /// <summary>
        /// Gives the number of one-second ticks left before the dialog closes itself; it is
        /// displayed on the Close button and counted down to zero.
        /// </summary>
        private int tickCounter = 15;

        public AddIPDialog()
        {
            this.InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
                this.components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new Container();
            this.textBoxUsername = new TextBox();
            this.textBoxIFSHome = new TextBox();
            this.buttonClose = new Button();
            this.buttonAddIP = new Button();
            this.panel1 = new Panel();
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.label4 = new Label();
            this.label2 = new Label();
            this.label1 = new Label();
            this.textBoxClientIP = new TextBox();
            this.label3 = new Label();
            this.textBoxPassword = new TextBox();
            this.timerClose = new Timer(this.components);
            this.panel1.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            this.textBoxUsername.Dock = DockStyle.Fill;
            this.textBoxUsername.Location = new Point(99, 32);
            this.textBoxUsername.Name = "textBoxUsername";
            this.textBoxUsername.Size = new Size(226, 20);
            this.textBoxUsername.TabIndex = 2;
            this.textBoxUsername.TextChanged += new EventHandler(this.textBox_TextChanged);
            this.textBoxIFSHome.Dock = DockStyle.Fill;
            this.textBoxIFSHome.Location = new Point(99, 84);
            this.textBoxIFSHome.Name = "textBoxIFSHome";
            this.textBoxIFSHome.Size = new Size(226, 20);
            this.textBoxIFSHome.TabIndex = 4;
            this.textBoxIFSHome.TextChanged += new EventHandler(this.textBox_TextChanged);
            this.buttonClose.DialogResult = DialogResult.Cancel;
            this.buttonClose.Location = new Point(250, 3);
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.Size = new Size(75, 23);
            this.buttonClose.TabIndex = 6;
            this.buttonClose.Text = "Close";
            this.buttonClose.UseVisualStyleBackColor = true;
            this.buttonClose.Click += new EventHandler(this.buttonClose_Click);
            this.buttonAddIP.DialogResult = DialogResult.OK;
            this.buttonAddIP.Location = new Point(169, 3);
            this.buttonAddIP.Name = "buttonAddIP";
            this.buttonAddIP.Size = new Size(75, 23);
            this.buttonAddIP.TabIndex = 5;
            this.buttonAddIP.Text = "Add IP";
            this.buttonAddIP.UseVisualStyleBackColor = true;
            this.buttonAddIP.Click += new EventHandler(this.buttonAddIP_Click);
            this.panel1.Controls.Add(this.buttonAddIP);
            this.panel1.Controls.Add(this.buttonClose);
            this.panel1.Dock = DockStyle.Bottom;
            this.panel1.Location = new Point(3, 114);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(331, 32);
            this.panel1.TabIndex = 6;
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.label4, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.textBoxUsername, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.label2, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.label1, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.textBoxClientIP, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.label3, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.textBoxPassword, 1, 2);
            this.tableLayoutPanel1.Controls.Add(this.textBoxIFSHome, 1, 3);
            this.tableLayoutPanel1.Dock = DockStyle.Fill;
            this.tableLayoutPanel1.Location = new Point(3, 3);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.Padding = new Padding(3);
            this.tableLayoutPanel1.RowCount = 4;
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel1.Size = new Size(331, 111);
            this.tableLayoutPanel1.TabIndex = 7;
            this.label4.AutoSize = true;
            this.label4.Location = new Point(6, 81);
            this.label4.Name = "label4";
            this.label4.Padding = new Padding(0, 5, 0, 0);
            this.label4.Size = new Size(84, 18);
            this.label4.TabIndex = 6;
            this.label4.Text = "Client IFS home:";
            this.label2.AutoSize = true;
            this.label2.Location = new Point(6, 29);
            this.label2.Name = "label2";
            this.label2.Padding = new Padding(0, 5, 0, 0);
            this.label2.Size = new Size(87, 18);
            this.label2.TabIndex = 2;
            this.label2.Text = "Client Username:";
            this.label1.AutoSize = true;
            this.label1.Location = new Point(6, 3);
            this.label1.Name = "label1";
            this.label1.Padding = new Padding(0, 5, 0, 0);
            this.label1.Size = new Size(49, 18);
            this.label1.TabIndex = 0;
            this.label1.Text = "Client IP:";
            this.textBoxClientIP.Dock = DockStyle.Fill;
            this.textBoxClientIP.Location = new Point(99, 6);
            this.textBoxClientIP.Name = "textBoxClientIP";
            this.textBoxClientIP.ReadOnly = true;
            this.textBoxClientIP.Size = new Size(226, 20);
            this.textBoxClientIP.TabIndex = 1;
            this.label3.AutoSize = true;
            this.label3.Location = new Point(6, 55);
            this.label3.Name = "label3";
            this.label3.Padding = new Padding(0, 5, 0, 0);
            this.label3.Size = new Size(85, 18);
            this.label3.TabIndex = 4;
            this.label3.Text = "Client Password:";
            this.textBoxPassword.Dock = DockStyle.Fill;
            this.textBoxPassword.Location = new Point(99, 58);
            this.textBoxPassword.Name = "textBoxPassword";
            this.textBoxPassword.PasswordChar = '*';
            this.textBoxPassword.Size = new Size(226, 20);
            this.textBoxPassword.TabIndex = 3;
            this.textBoxPassword.TextChanged += new EventHandler(this.textBox_TextChanged);
            this.timerClose.Interval = 1000;
            this.timerClose.Tick += new EventHandler(this.timerClose_Tick);
            this.AcceptButton = this.buttonAddIP;
            this.AutoScaleDimensions = new SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.buttonClose;
            this.ClientSize = new Size(337, 149);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "AddIPDialog";
            this.Padding = new Padding(3);
            this.ShowIcon = false;
            this.SizeGripStyle = SizeGripStyle.Hide;
            this.Text = "Unregistered client attempting to connect";
            this.Shown += new EventHandler(this.AddIPDialog_Shown);
            this.panel1.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// If reading fails, the error is shown and users keeps its earlier value.
        /// </summary>
        private void DeserializeUsers()
        {
            try
            {
                this.users = UsersXmlSerializer.DeserializeUsers(this.pathToSave);
            }
            catch (Exception ex)
            {
                MessageProvider.ShowErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Only the IP, username and password must be non-empty; the IFS home may be left blank.
        /// </summary>
        private bool ValidateUI()
        {
            if (this.textBoxClientIP.Text != string.Empty && this.textBoxUsername.Text != string.Empty && this.textBoxPassword.Text != string.Empty)
                return true;
            MessageProvider.ShowErrorMessage("Please fill in username and password", "Registering user failure");
            return false;
        }

        private void buttonAddIP_Click(object sender, EventArgs e)
        {
            if (this.ValidateUI())
            {
                try
                {
                    this.users.Add(new User(this.textBoxClientIP.Text, this.textBoxUsername.Text, this.textBoxPassword.Text, this.textBoxIFSHome.Text));
                    // The file is rewritten from the in-memory list, so it ends up with exactly
                    // the entries in users.
                    UsersXmlSerializer.SerializeUsers(this.pathToSave, this.users);
                }
                catch (Exception ex)
                {
                    MessageProvider.ShowErrorMessage("Failed to register user. Error:" + ex.Message);
                }
                // The dialog closes with OK whether or not saving succeeded; a failure shows only
                // the message box first.
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
            else
            {
                // Keeps the dialog open, which the button's own DialogResult would close.
                this.DialogResult = DialogResult.None;
            }
        }

        private void buttonClose_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// With the counter at 15, the first tick shows "Close(15)". Later ticks count down to
        /// "Close(1)", and the next tick stops the timer, so the dialog closes about 16 seconds
        /// after it is shown.
        /// </summary>
        private void timerClose_Tick(object sender, EventArgs e)
        {
            if (this.tickCounter > 0)
            {
                this.buttonClose.Text = "Close(" + this.tickCounter.ToString() + ")";
                --this.tickCounter;
            }
            else
            {
                this.timerClose.Stop();
                // Clicking the button runs buttonClose_Click, so the dialog closes with Cancel.
                this.buttonClose.PerformClick();
            }
        }

        /// <summary>
        /// Editing the username, password or IFS home stops the countdown; nothing starts it again.
        /// The client IP box is read-only and is not wired to this handler.
        /// </summary>
        private void textBox_TextChanged(object sender, EventArgs e)
        {
            this.timerClose.Stop();
            this.buttonClose.Text = "Close";
        }

        /// <summary>
        /// The path is resolved before loading, and the timer starts only after the list has been
        /// read.
        /// </summary>
        private void AddIPDialog_Shown(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(this.pathToSave))
                this.pathToSave = Path.Combine(SettingsManager.AppSettings.RunPath, "users.xml");
            this.DeserializeUsers();
            this.timerClose.Start();
        }
    }
}
