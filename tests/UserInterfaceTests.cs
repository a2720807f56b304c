/*
 * Drives real forms and the static message event inside a throwaway temp folder. CaptureMessages
 * records the messages raised while an action runs. AddUser fills in and submits the add-IP dialog
 * and returns the users file it targets. ShowImage opens the image viewer and returns its picture
 * box, so tests can check what was saved, reported or shown.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace i4ClientCore.Tests
{
    /// <summary>
    /// Forms and user messages, one at a time; dialogs stay off, so messages are queued.
    /// </summary>
    [Collection("Forms")]
    public class UserInterfaceTests : IDisposable
    {
        /// <summary>
        /// Gets a random name under the temp path; xUnit builds a new instance for each test, so
        /// each test gets its own folder, removed with its contents in Dispose.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public UserInterfaceTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// Subscribes to the static MessageAdded event only while the action runs and returns the
        /// items in the order they were raised. The finally removes the handler even if the action
        /// throws, so later tests do not record into this list.
        /// </summary>
        private static List<MessageItem> CaptureMessages(Action action)
        {
            List<MessageItem> messages = new List<MessageItem>();
            MessageProvider.MessageAddedDelegate handler = item => messages.Add(item);
            MessageProvider.MessageAdded += handler;
            try
            {
                action();
            }
            finally
            {
                MessageProvider.MessageAdded -= handler;
            }
            return messages;
        }

        [Fact]
        public void ErrorMessageIsRaisedWithCaptionAndIcon()
        {
            List<MessageItem> messages = CaptureMessages(() => MessageProvider.ShowErrorMessage("Disk full", "Backup"));

            MessageItem item = Assert.Single(messages);
            Assert.Equal("Disk full", item.Message);
            Assert.Equal("Backup", item.Caption);
            Assert.Equal(MessageBoxIcon.Error, item.MessageIcon);
        }

        /// <summary>
        /// Fills in the dialog and presses Add IP; the dialog closes with OK or stays open.
        /// </summary>
        private string AddUser(string password, DialogResult result)
        {
            string usersFile = Path.Combine(folder, "users.xml");
            using (AddIPDialog dialog = new AddIPDialog())
            {
                dialog.pathToSave = usersFile;
                dialog.Show();
                // Lets the shown dialog process its pending window messages before its fields are
                // set.
                Application.DoEvents();
                dialog.textBoxClientIP.Text = "127.0.0.1";
                // Passing true makes Find search nested child controls as well, and the first
                // match is taken.
                dialog.Controls.Find("textBoxUsername", true)[0].Text = "alice";
                dialog.Controls.Find("textBoxPassword", true)[0].Text = password;
                dialog.Controls.Find("textBoxIFSHome", true)[0].Text = "/home/My Docs";
                ((Button)dialog.Controls.Find("buttonAddIP", true)[0]).PerformClick();
                Assert.Equal(result, dialog.DialogResult);
                // An OK result must hide the dialog, while None means it is still open.
                Assert.Equal(result == DialogResult.None, dialog.Visible);
            }
            return usersFile;
        }

        [Fact]
        public void AddIPWritesUserToUsersXml()
        {
            List<User> users = UsersXmlSerializer.DeserializeUsers(AddUser("secret", DialogResult.OK));

            User user = Assert.Single(users);
            Assert.Equal("127.0.0.1", user.IPAddress);
            Assert.Equal("alice", user.Username);
            Assert.Equal("secret", user.Password);
            // The home path is expected back wrapped in double quotes: /home/My Docs is stored
            // with a quote character at each end.
            Assert.Equal("\"/home/My Docs\"", user.IFSHome);
        }

        [Fact]
        public void AddIPWithoutPasswordReportsErrorAndStaysOpen()
        {
            string usersFile = null;
            // usersFile is assigned inside the lambda so the path is still known after the
            // capture. An empty password must leave the dialog open with None and yield no users
            // from the file.
            List<MessageItem> messages = CaptureMessages(() => usersFile = AddUser(string.Empty, DialogResult.None));

            Assert.Empty(UsersXmlSerializer.DeserializeUsers(usersFile));
            Assert.Equal("Registering user failure", Assert.Single(messages).Caption);
        }

        private PictureBox ShowImage(string imagePath)
        {
            i4ClientImageViewer viewer = new i4ClientImageViewer();
            viewer.ImagePath = imagePath;
            viewer.Show();
            Application.DoEvents();
            return (PictureBox)viewer.Controls.Find("pictureBox", true)[0];
        }

        [Fact]
        public void ImageViewerShowsSmallImageCentered()
        {
            string imagePath = Path.Combine(folder, "small.png");
            using (Bitmap bitmap = new Bitmap(8, 8))
                bitmap.Save(imagePath, ImageFormat.Png);

            PictureBox pictureBox = ShowImage(imagePath);
            // An 8 by 8 image keeps its own width of 8 and is centered, not stretched.
            Assert.Equal(8, pictureBox.Image.Width);
            Assert.Equal(PictureBoxSizeMode.CenterImage, pictureBox.SizeMode);
            pictureBox.FindForm().Close();
        }

        [Fact]
        public void ImageViewerOpensEmptyWithoutFile()
        {
            PictureBox pictureBox = ShowImage(Path.Combine(folder, "missing.png"));
            // A path to a file that does not exist leaves the picture box with no image instead of
            // failing.
            Assert.Null(pictureBox.Image);
            pictureBox.FindForm().Close();
        }
    }
}
