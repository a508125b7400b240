/*
 * Shows an image in a modal tool window at its natural size, shrinking the window to fit the
 * primary screen's working area when the image is larger. Clicking the picture or the form closes
 * the window. The form and the picture box live in static fields that are rebuilt on every call:
 * ShowDialog creates them, lays them out and sizes them, then blocks until the window is closed.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Structure {
    // required due to naming conflict
    using Image = Image;

    public static class OriginalImageView {
        static PictureBox _pbImage;

        static Form _form;

        public static void ShowDialog(Image img) {
            // A null image shows nothing and creates no form.
            if (img == null)
                return;
            
            _form = new Form();
            _form.Size = Size.Empty;

            InitializeComponent();
            _pbImage.Image = img;
            // Mono sizes an AutoSize picture box at the next layout, .NET when the image is set.
            _form.PerformLayout();

            // Runs after the layout pass, so the AutoSize picture box already has the image's
            // dimensions.
            MyResize();

            _form.StartPosition = FormStartPosition.CenterParent;
            _form.ShowIcon = false;
            _form.ShowInTaskbar = false;
            _form.Cursor = Cursors.Hand;

            _form.ShowDialog();
        }

        static void LargeImageView_Load(object sender, EventArgs e) {
        }

        static void MyResize() {
            _pbImage.SizeMode = PictureBoxSizeMode.AutoSize;
            _pbImage.Anchor = AnchorStyles.Top | AnchorStyles.Left;

            // The client size is the picture box's right and bottom edges plus both sets of
            // margins. For example, with margins of 3 on every side, a 400x300 image at (12,12)
            // gives 412+6+6 = 424 by 312+6+6 = 324.
            Size newFormsize = new Size(_pbImage.Right + _pbImage.Margin.Horizontal + _form.Margin.Horizontal,
                                        _pbImage.Bottom + _pbImage.Margin.Vertical + _form.Margin.Vertical);

            var myResized = false;

            // When the height exceeds the working area, both sides are scaled by the same factor;
            // for example, a working height of 1000 and a form height of 1250 give 0.8. The width
            // check then runs on the already scaled size, so both limits hold and the aspect ratio
            // is kept.
            var intTemp = (float)Screen.PrimaryScreen.WorkingArea.Height / newFormsize.Height;
            if (intTemp < 1) {
                newFormsize.Height = (int)(newFormsize.Height * intTemp);
                newFormsize.Width = (int)(newFormsize.Width * intTemp);
                myResized = true;
            }

            intTemp = (float)Screen.PrimaryScreen.WorkingArea.Width / newFormsize.Width;
            if (intTemp < 1) {
                newFormsize.Width = (int)(newFormsize.Width * intTemp);
                newFormsize.Height = (int)(newFormsize.Height * intTemp);
                myResized = true;
            }

            // Zoom with all four anchors lets the picture box shrink with the form and draw the
            // image scaled without distortion.
            if (myResized) {
                _pbImage.SizeMode = PictureBoxSizeMode.Zoom;
                _pbImage.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Bottom;
            }

            _form.ClientSize = newFormsize;
        }

        /// <summary>
        /// Designer-style setup. The starting sizes of 114x73 and 138x97 are replaced once the
        /// image is set and MyResize runs.
        /// </summary>
        static void InitializeComponent() {
            _pbImage = new PictureBox();
            ((System.ComponentModel.ISupportInitialize)_pbImage).BeginInit();
            _form.SuspendLayout();
            _pbImage.Location = new Point(12, 12);
            _pbImage.Name = "_pbImage";
            _pbImage.Size = new Size(114, 73);
            _pbImage.SizeMode = PictureBoxSizeMode.AutoSize;
            _pbImage.TabIndex = 0;
            _pbImage.TabStop = false;
            _pbImage.Click += MyClick;
            //
            // LargeImageView
            //
            _form.AutoScaleDimensions = new SizeF(6F, 13F);
            _form.AutoScaleMode = AutoScaleMode.Font;
            _form.ClientSize = new Size(138, 97);
            _form.Controls.Add(_pbImage);
            _form.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            _form.MaximizeBox = false;
            _form.Name = "OriginalImageView";
            _form.Load += LargeImageView_Load;
            _form.Click += MyClick;
            ((System.ComponentModel.ISupportInitialize)_pbImage).EndInit();
            _form.ResumeLayout(false);
            _form.PerformLayout();
        }

        /// <summary>
        /// Wired to both the picture box and the form, so a click on either closes the window and
        /// ShowDialog returns.
        /// </summary>
        static void MyClick(object sender, EventArgs e) {
            _form.Close();
        }
    }
}
