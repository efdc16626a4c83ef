namespace UploadEL
{
    partial class badness
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.lblSerialNbr = new System.Windows.Forms.Label();
            this.txtSerialNbr = new System.Windows.Forms.TextBox();
            this.btnHold = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblSerialNbr
            // 
            this.lblSerialNbr.AutoSize = true;
            this.lblSerialNbr.Location = new System.Drawing.Point(12, 18);
            this.lblSerialNbr.Name = "lblSerialNbr";
            this.lblSerialNbr.Text = "序列号";
            // 
            // txtSerialNbr
            // 
            this.txtSerialNbr.Location = new System.Drawing.Point(64, 15);
            this.txtSerialNbr.Name = "txtSerialNbr";
            this.txtSerialNbr.Size = new System.Drawing.Size(200, 21);
            this.txtSerialNbr.TabIndex = 0;
            // 
            // btnHold
            // 
            this.btnHold.Location = new System.Drawing.Point(110, 48);
            this.btnHold.Name = "btnHold";
            this.btnHold.Size = new System.Drawing.Size(70, 26);
            this.btnHold.TabIndex = 1;
            this.btnHold.Text = "扣留";
            this.btnHold.UseVisualStyleBackColor = true;
            this.btnHold.Click += new System.EventHandler(this.btnHold_Click);
            // 
            // badness
            // 
            this.AcceptButton = this.btnHold;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(284, 88);
            this.Controls.Add(this.lblSerialNbr);
            this.Controls.Add(this.txtSerialNbr);
            this.Controls.Add(this.btnHold);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "badness";
            this.Text = "EL扣留";
            this.TopMost = true;
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label lblSerialNbr;
        private System.Windows.Forms.TextBox txtSerialNbr;
        private System.Windows.Forms.Button btnHold;
    }
}
