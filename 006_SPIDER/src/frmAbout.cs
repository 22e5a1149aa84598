/*
 * A fixed, centred dialog with no taskbar entry. Its only control is a label docked to fill it,
 * showing the title in 24-point bold, and it has no logic beyond building and disposing that
 * control.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace SPIDER
{
    /// <summary>
    /// The splash shown while SPIDER starts: a plain form with the program's name.
    /// </summary>
    public class frmAbout : Form
    {
        public frmAbout()
        {
            InitializeComponent();
        }

        //From Form overrides dispose to clean up the component list.
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (!(components == null))
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        //Required by the Windows Form Designer

        private System.ComponentModel.IContainer components = null;
        internal Label lblTitle;

        private void InitializeComponent()
        {
            this.lblTitle = new Label();
            this.SuspendLayout();
            // 
            // lblTitle
            // 
            this.lblTitle.Dock = DockStyle.Fill;
            this.lblTitle.Font = new Font("Microsoft Sans Serif", 24F, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Text = "SPIDER";
            this.lblTitle.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // frmAbout
            // 
            this.AutoScaleDimensions = new SizeF(6.0F, 13.0F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(320, 120);
            this.Controls.Add(this.lblTitle);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmAbout";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "SPIDER";
            this.ResumeLayout(false);
        }
    }

}
