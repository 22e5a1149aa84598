using System;
using System.Windows.Forms;
using System.Drawing;

namespace SPIDER
{
    public class ExportDialog : Form
    {
        public ExportDialog()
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
        //NOTE: The following procedure is required by the Windows Form Designer
        //It can be modified using the Windows Form Designer.  
        //Do not modify it using the code editor.
        internal Label Label1;

        private void InitializeComponent()
        {
            this.Label1 = new Label();
            this.SuspendLayout();
            // 
            // Label1
            // 
            this.Label1.AutoSize = true;
            this.Label1.Font = new Font("Microsoft Sans Serif", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.Label1.Location = new Point(4, 4);
            this.Label1.Name = "Label1";
            this.Label1.Size = new Size(245, 25);
            this.Label1.TabIndex = 1;
            this.Label1.Text = "Exporting file, please wait...";
            // 
            // ExportDialog
            // 
            this.AutoScaleDimensions = new SizeF(6.0F, 13.0F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(252, 32);
            this.Controls.Add(this.Label1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ExportDialog";
            this.ShowInTaskbar = false;
            this.Text = "Export";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        //OK button
        private void OK_Button_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.OK;
            Close();
        }
        //Cancel button
        private void Cancel_Button_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            Close();
        }
    }

}
