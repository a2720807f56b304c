/*
 * Shows one image file, whose path is set through ImagePath before the form is shown. The image is
 * shown at its own size if it fits and zoomed otherwise.
 */
using System.Windows.Forms;
namespace i4ClientCore{
public partial class i4ClientImageViewer : Form
    {
        private string imagePath;

        public string ImagePath
        {
            get { return imagePath; }
            set { imagePath = value; }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public i4ClientImageViewer()
        {
            InitializeComponent();
        }



        private void buttonClose_Click(object sender, System.EventArgs e)
        {
            this.Close();
        }


        /// <summary>
        /// The file is read only when the form first appears, and a missing file leaves the picture
        /// box empty. An image no larger than the box in either dimension, such as 300x200 in a
        /// bigger box, is centered at its own size. Any larger image is zoomed to fit with its
        /// aspect ratio kept.
        /// </summary>
        private void i4ClientImageViewer_Shown(object sender, System.EventArgs e)
        {
            SuspendLayout();
            if (System.IO.File.Exists(imagePath))
            {
                pictureBox.Load(imagePath);
                if(pictureBox.Image.PhysicalDimension.Height  <= pictureBox.Height &&
                        pictureBox.Image.PhysicalDimension.Width <= pictureBox.Width)
                {
                    pictureBox.SizeMode = PictureBoxSizeMode.CenterImage;
                }
                else
                {
                    pictureBox.SizeMode = PictureBoxSizeMode.Zoom;
                }
            }
            ResumeLayout();
        }
    }
}
