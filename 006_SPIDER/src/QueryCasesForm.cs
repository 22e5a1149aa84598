/*
 * A fixed-size Select Cases dialog with a column combo box that also takes typed text, a list-only
 * operator box and a value box. OK and Cancel close it through their DialogResult, and Enter and
 * Esc press them.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace SPIDER
{
    /// <summary>
    /// Asks for the column, comparison and value that CrimesGridForm's Select Cases turns into a
    /// filter on the Crimes rows.
    /// </summary>
    public class QueryCasesForm : Form
    {
        public QueryCasesForm()
        {
            InitializeComponent();
            // Selects "=" so the list-only operator box never opens blank; its items exist only
            // after InitializeComponent has run.
            this.cboOperator.SelectedIndex = 0;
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
        internal ComboBox cboColumns;
        internal ComboBox cboOperator;
        internal TextBox txtExpression;
        internal Button OK_Button;
        internal Button Cancel_Button;

        private void InitializeComponent()
        {
            this.cboColumns = new ComboBox();
            this.cboOperator = new ComboBox();
            this.txtExpression = new TextBox();
            this.OK_Button = new Button();
            this.Cancel_Button = new Button();
            this.SuspendLayout();
            // 
            // cboColumns
            // 
            this.cboColumns.Location = new Point(12, 12);
            this.cboColumns.Name = "cboColumns";
            this.cboColumns.Size = new Size(140, 21);
            this.cboColumns.TabIndex = 0;
            // 
            // cboOperator
            // 
            this.cboOperator.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cboOperator.Items.AddRange(new object[] { "=", "<>", "<", "<=", ">", ">=", "LIKE", "IN" });
            this.cboOperator.Location = new Point(158, 12);
            this.cboOperator.Name = "cboOperator";
            this.cboOperator.Size = new Size(60, 21);
            this.cboOperator.TabIndex = 1;
            // 
            // txtExpression
            // 
            this.txtExpression.Location = new Point(224, 12);
            this.txtExpression.Name = "txtExpression";
            this.txtExpression.Size = new Size(180, 20);
            this.txtExpression.TabIndex = 2;
            // 
            // OK_Button
            // 
            this.OK_Button.DialogResult = DialogResult.OK;
            this.OK_Button.Location = new Point(248, 44);
            this.OK_Button.Name = "OK_Button";
            this.OK_Button.Size = new Size(75, 23);
            this.OK_Button.TabIndex = 3;
            this.OK_Button.Text = "OK";
            // 
            // Cancel_Button
            // 
            this.Cancel_Button.DialogResult = DialogResult.Cancel;
            this.Cancel_Button.Location = new Point(329, 44);
            this.Cancel_Button.Name = "Cancel_Button";
            this.Cancel_Button.Size = new Size(75, 23);
            this.Cancel_Button.TabIndex = 4;
            this.Cancel_Button.Text = "Cancel";
            // 
            // QueryCasesForm
            // 
            this.AcceptButton = this.OK_Button;
            this.CancelButton = this.Cancel_Button;
            this.AutoScaleDimensions = new SizeF(6.0F, 13.0F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(416, 79);
            this.Controls.Add(this.cboColumns);
            this.Controls.Add(this.cboOperator);
            this.Controls.Add(this.txtExpression);
            this.Controls.Add(this.OK_Button);
            this.Controls.Add(this.Cancel_Button);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "QueryCasesForm";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Select Cases";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }

}
