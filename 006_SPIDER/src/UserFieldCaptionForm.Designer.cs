using System.Windows.Forms;


namespace SPIDER
{
    public class UserFieldCaptionForm : Form
    {
        public UserFieldCaptionForm()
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
        private Label lblUser1;
        private Label lblUser2;
        private Label lblUser3;
        private Label lblUser4;
        private Label lblUser5;
        private Label lblUser6;
        private Label lblUser7;
        private Label lblUser8;
        private Label lblUser9;
        private Label lblUser10;
        internal TextBox txtUser1;
        internal TextBox txtUser2;
        internal TextBox txtUser3;
        internal TextBox txtUser4;
        internal TextBox txtUser5;
        internal TextBox txtUser6;
        internal TextBox txtUser7;
        internal TextBox txtUser8;
        internal TextBox txtUser9;
        internal TextBox txtUser10;
        private Button btnCancel;
        private Button btnOK;
        internal CheckBox chkVisibleUser1;
        internal CheckBox chkVisibleUser2;
        internal CheckBox chkVisibleUser3;
        internal CheckBox chkVisibleUser4;
        internal CheckBox chkVisibleUser5;
        internal CheckBox chkVisibleUser6;
        internal CheckBox chkVisibleUser7;
        internal CheckBox chkVisibleUser8;
        internal CheckBox chkVisibleUser9;
        internal CheckBox chkVisibleUser10;
        private void InitializeComponent()
        {
            this.lblUser1 = new Label();
            this.lblUser2 = new Label();
            this.lblUser3 = new Label();
            this.lblUser4 = new Label();
            this.lblUser5 = new Label();
            this.lblUser6 = new Label();
            this.lblUser7 = new Label();
            this.lblUser8 = new Label();
            this.lblUser9 = new Label();
            this.lblUser10 = new Label();
            this.txtUser1 = new TextBox();
            this.txtUser2 = new TextBox();
            this.txtUser3 = new TextBox();
            this.txtUser4 = new TextBox();
            this.txtUser5 = new TextBox();
            this.txtUser6 = new TextBox();
            this.txtUser7 = new TextBox();
            this.txtUser8 = new TextBox();
            this.txtUser9 = new TextBox();
            this.txtUser10 = new TextBox();
            this.btnCancel = new Button();
            this.btnOK = new Button();
            this.chkVisibleUser1 = new CheckBox();
            this.chkVisibleUser2 = new CheckBox();
            this.chkVisibleUser3 = new CheckBox();
            this.chkVisibleUser4 = new CheckBox();
            this.chkVisibleUser5 = new CheckBox();
            this.chkVisibleUser6 = new CheckBox();
            this.chkVisibleUser7 = new CheckBox();
            this.chkVisibleUser8 = new CheckBox();
            this.chkVisibleUser9 = new CheckBox();
            this.chkVisibleUser10 = new CheckBox();
            this.SuspendLayout();
            // 
            // lblUser1
            // 
            this.lblUser1.AutoSize = true;
            this.lblUser1.Location = new System.Drawing.Point(33, 35);
            this.lblUser1.Name = "lblUser1";
            this.lblUser1.Size = new System.Drawing.Size(35, 13);
            this.lblUser1.TabIndex = 0;
            this.lblUser1.Text = "User1";
            // 
            // lblUser2
            // 
            this.lblUser2.AutoSize = true;
            this.lblUser2.Location = new System.Drawing.Point(33, 63);
            this.lblUser2.Name = "lblUser2";
            this.lblUser2.Size = new System.Drawing.Size(35, 13);
            this.lblUser2.TabIndex = 1;
            this.lblUser2.Text = "User2";
            // 
            // lblUser3
            // 
            this.lblUser3.AutoSize = true;
            this.lblUser3.Location = new System.Drawing.Point(33, 91);
            this.lblUser3.Name = "lblUser3";
            this.lblUser3.Size = new System.Drawing.Size(35, 13);
            this.lblUser3.TabIndex = 2;
            this.lblUser3.Text = "User3";
            // 
            // lblUser4
            // 
            this.lblUser4.AutoSize = true;
            this.lblUser4.Location = new System.Drawing.Point(33, 119);
            this.lblUser4.Name = "lblUser4";
            this.lblUser4.Size = new System.Drawing.Size(35, 13);
            this.lblUser4.TabIndex = 3;
            this.lblUser4.Text = "User4";
            // 
            // lblUser5
            // 
            this.lblUser5.AutoSize = true;
            this.lblUser5.Location = new System.Drawing.Point(33, 147);
            this.lblUser5.Name = "lblUser5";
            this.lblUser5.Size = new System.Drawing.Size(35, 13);
            this.lblUser5.TabIndex = 4;
            this.lblUser5.Text = "User5";
            // 
            // lblUser6
            // 
            this.lblUser6.AutoSize = true;
            this.lblUser6.Location = new System.Drawing.Point(33, 175);
            this.lblUser6.Name = "lblUser6";
            this.lblUser6.Size = new System.Drawing.Size(35, 13);
            this.lblUser6.TabIndex = 5;
            this.lblUser6.Text = "User6";
            // 
            // lblUser7
            // 
            this.lblUser7.AutoSize = true;
            this.lblUser7.Location = new System.Drawing.Point(33, 203);
            this.lblUser7.Name = "lblUser7";
            this.lblUser7.Size = new System.Drawing.Size(35, 13);
            this.lblUser7.TabIndex = 6;
            this.lblUser7.Text = "User7";
            // 
            // lblUser8
            // 
            this.lblUser8.AutoSize = true;
            this.lblUser8.Location = new System.Drawing.Point(33, 231);
            this.lblUser8.Name = "lblUser8";
            this.lblUser8.Size = new System.Drawing.Size(35, 13);
            this.lblUser8.TabIndex = 7;
            this.lblUser8.Text = "User8";
            // 
            // lblUser9
            // 
            this.lblUser9.AutoSize = true;
            this.lblUser9.Location = new System.Drawing.Point(33, 259);
            this.lblUser9.Name = "lblUser9";
            this.lblUser9.Size = new System.Drawing.Size(35, 13);
            this.lblUser9.TabIndex = 8;
            this.lblUser9.Text = "User9";
            // 
            // lblUser10
            // 
            this.lblUser10.AutoSize = true;
            this.lblUser10.Location = new System.Drawing.Point(33, 287);
            this.lblUser10.Name = "lblUser10";
            this.lblUser10.Size = new System.Drawing.Size(41, 13);
            this.lblUser10.TabIndex = 9;
            this.lblUser10.Text = "User10";
            // 
            // txtUser1
            // 
            this.txtUser1.Location = new System.Drawing.Point(74, 32);
            this.txtUser1.Name = "txtUser1";
            this.txtUser1.Size = new System.Drawing.Size(168, 20);
            this.txtUser1.TabIndex = 10;
            // 
            // txtUser2
            // 
            this.txtUser2.Location = new System.Drawing.Point(74, 60);
            this.txtUser2.Name = "txtUser2";
            this.txtUser2.Size = new System.Drawing.Size(168, 20);
            this.txtUser2.TabIndex = 11;
            // 
            // txtUser3
            // 
            this.txtUser3.Location = new System.Drawing.Point(74, 88);
            this.txtUser3.Name = "txtUser3";
            this.txtUser3.Size = new System.Drawing.Size(168, 20);
            this.txtUser3.TabIndex = 12;
            // 
            // txtUser4
            // 
            this.txtUser4.Location = new System.Drawing.Point(74, 116);
            this.txtUser4.Name = "txtUser4";
            this.txtUser4.Size = new System.Drawing.Size(168, 20);
            this.txtUser4.TabIndex = 13;
            // 
            // txtUser5
            // 
            this.txtUser5.Location = new System.Drawing.Point(74, 144);
            this.txtUser5.Name = "txtUser5";
            this.txtUser5.Size = new System.Drawing.Size(168, 20);
            this.txtUser5.TabIndex = 14;
            // 
            // txtUser6
            // 
            this.txtUser6.Location = new System.Drawing.Point(74, 172);
            this.txtUser6.Name = "txtUser6";
            this.txtUser6.Size = new System.Drawing.Size(168, 20);
            this.txtUser6.TabIndex = 15;
            // 
            // txtUser7
            // 
            this.txtUser7.Location = new System.Drawing.Point(74, 200);
            this.txtUser7.Name = "txtUser7";
            this.txtUser7.Size = new System.Drawing.Size(168, 20);
            this.txtUser7.TabIndex = 16;
            // 
            // txtUser8
            // 
            this.txtUser8.Location = new System.Drawing.Point(74, 228);
            this.txtUser8.Name = "txtUser8";
            this.txtUser8.Size = new System.Drawing.Size(168, 20);
            this.txtUser8.TabIndex = 17;
            // 
            // txtUser9
            // 
            this.txtUser9.Location = new System.Drawing.Point(74, 256);
            this.txtUser9.Name = "txtUser9";
            this.txtUser9.Size = new System.Drawing.Size(168, 20);
            this.txtUser9.TabIndex = 18;
            // 
            // txtUser10
            // 
            this.txtUser10.Location = new System.Drawing.Point(74, 284);
            this.txtUser10.Name = "txtUser10";
            this.txtUser10.Size = new System.Drawing.Size(168, 20);
            this.txtUser10.TabIndex = 19;
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(229, 322);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 20;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(148, 322);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 21;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            // 
            // chkVisibleUser1
            // 
            this.chkVisibleUser1.AutoSize = true;
            this.chkVisibleUser1.Location = new System.Drawing.Point(248, 34);
            this.chkVisibleUser1.Name = "chkVisibleUser1";
            this.chkVisibleUser1.Size = new System.Drawing.Size(56, 17);
            this.chkVisibleUser1.TabIndex = 22;
            this.chkVisibleUser1.Text = "Visible";
            this.chkVisibleUser1.UseVisualStyleBackColor = true;
            // 
            // chkVisibleUser2
            // 
            this.chkVisibleUser2.AutoSize = true;
            this.chkVisibleUser2.Location = new System.Drawing.Point(248, 62);
            this.chkVisibleUser2.Name = "chkVisibleUser2";
            this.chkVisibleUser2.Size = new System.Drawing.Size(56, 17);
            this.chkVisibleUser2.TabIndex = 23;
            this.chkVisibleUser2.Text = "Visible";
            this.chkVisibleUser2.UseVisualStyleBackColor = true;
            // 
            // chkVisibleUser3
            // 
            this.chkVisibleUser3.AutoSize = true;
            this.chkVisibleUser3.Location = new System.Drawing.Point(248, 90);
            this.chkVisibleUser3.Name = "chkVisibleUser3";
            this.chkVisibleUser3.Size = new System.Drawing.Size(56, 17);
            this.chkVisibleUser3.TabIndex = 24;
            this.chkVisibleUser3.Text = "Visible";
            this.chkVisibleUser3.UseVisualStyleBackColor = true;
            // 
            // chkVisibleUser4
            // 
            this.chkVisibleUser4.AutoSize = true;
            this.chkVisibleUser4.Location = new System.Drawing.Point(248, 118);
            this.chkVisibleUser4.Name = "chkVisibleUser4";
            this.chkVisibleUser4.Size = new System.Drawing.Size(56, 17);
            this.chkVisibleUser4.TabIndex = 25;
            this.chkVisibleUser4.Text = "Visible";
            this.chkVisibleUser4.UseVisualStyleBackColor = true;
            // 
            // chkVisibleUser5
            // 
            this.chkVisibleUser5.AutoSize = true;
            this.chkVisibleUser5.Location = new System.Drawing.Point(248, 146);
            this.chkVisibleUser5.Name = "chkVisibleUser5";
            this.chkVisibleUser5.Size = new System.Drawing.Size(56, 17);
            this.chkVisibleUser5.TabIndex = 26;
            this.chkVisibleUser5.Text = "Visible";
            this.chkVisibleUser5.UseVisualStyleBackColor = true;
            // 
            // chkVisibleUser6
            // 
            this.chkVisibleUser6.AutoSize = true;
            this.chkVisibleUser6.Location = new System.Drawing.Point(248, 174);
            this.chkVisibleUser6.Name = "chkVisibleUser6";
            this.chkVisibleUser6.Size = new System.Drawing.Size(56, 17);
            this.chkVisibleUser6.TabIndex = 27;
            this.chkVisibleUser6.Text = "Visible";
            this.chkVisibleUser6.UseVisualStyleBackColor = true;
            // 
            // chkVisibleUser7
            // 
            this.chkVisibleUser7.AutoSize = true;
            this.chkVisibleUser7.Location = new System.Drawing.Point(248, 202);
            this.chkVisibleUser7.Name = "chkVisibleUser7";
            this.chkVisibleUser7.Size = new System.Drawing.Size(56, 17);
            this.chkVisibleUser7.TabIndex = 28;
            this.chkVisibleUser7.Text = "Visible";
            this.chkVisibleUser7.UseVisualStyleBackColor = true;
            // 
            // chkVisibleUser8
            // 
            this.chkVisibleUser8.AutoSize = true;
            this.chkVisibleUser8.Location = new System.Drawing.Point(248, 230);
            this.chkVisibleUser8.Name = "chkVisibleUser8";
            this.chkVisibleUser8.Size = new System.Drawing.Size(56, 17);
            this.chkVisibleUser8.TabIndex = 29;
            this.chkVisibleUser8.Text = "Visible";
            this.chkVisibleUser8.UseVisualStyleBackColor = true;
            // 
            // chkVisibleUser9
            // 
            this.chkVisibleUser9.AutoSize = true;
            this.chkVisibleUser9.Location = new System.Drawing.Point(248, 258);
            this.chkVisibleUser9.Name = "chkVisibleUser9";
            this.chkVisibleUser9.Size = new System.Drawing.Size(56, 17);
            this.chkVisibleUser9.TabIndex = 30;
            this.chkVisibleUser9.Text = "Visible";
            this.chkVisibleUser9.UseVisualStyleBackColor = true;
            // 
            // chkVisibleUser10
            // 
            this.chkVisibleUser10.AutoSize = true;
            this.chkVisibleUser10.Location = new System.Drawing.Point(248, 286);
            this.chkVisibleUser10.Name = "chkVisibleUser10";
            this.chkVisibleUser10.Size = new System.Drawing.Size(56, 17);
            this.chkVisibleUser10.TabIndex = 31;
            this.chkVisibleUser10.Text = "Visible";
            this.chkVisibleUser10.UseVisualStyleBackColor = true;
            // 
            // UserFieldCaptionForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(319, 357);
            this.Controls.Add(this.chkVisibleUser10);
            this.Controls.Add(this.chkVisibleUser9);
            this.Controls.Add(this.chkVisibleUser8);
            this.Controls.Add(this.chkVisibleUser7);
            this.Controls.Add(this.chkVisibleUser6);
            this.Controls.Add(this.chkVisibleUser5);
            this.Controls.Add(this.chkVisibleUser4);
            this.Controls.Add(this.chkVisibleUser3);
            this.Controls.Add(this.chkVisibleUser2);
            this.Controls.Add(this.chkVisibleUser1);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.txtUser10);
            this.Controls.Add(this.txtUser9);
            this.Controls.Add(this.txtUser8);
            this.Controls.Add(this.txtUser7);
            this.Controls.Add(this.txtUser6);
            this.Controls.Add(this.txtUser5);
            this.Controls.Add(this.txtUser4);
            this.Controls.Add(this.txtUser3);
            this.Controls.Add(this.txtUser2);
            this.Controls.Add(this.txtUser1);
            this.Controls.Add(this.lblUser10);
            this.Controls.Add(this.lblUser9);
            this.Controls.Add(this.lblUser8);
            this.Controls.Add(this.lblUser7);
            this.Controls.Add(this.lblUser6);
            this.Controls.Add(this.lblUser5);
            this.Controls.Add(this.lblUser4);
            this.Controls.Add(this.lblUser3);
            this.Controls.Add(this.lblUser2);
            this.Controls.Add(this.lblUser1);
            this.Name = "UserFieldCaptionForm";
            this.Text = "Edit User Field Captions";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }

}
