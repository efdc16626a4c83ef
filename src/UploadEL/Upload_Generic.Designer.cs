namespace UploadEL
{
    partial class Upload_Generic
    {
        /// <summary>
        ///  Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        ///  Clean up any resources being used.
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

        #region Windows Form Designer generated code

        /// <summary>
        ///  Required method for Designer support - do not modify
        ///  the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Upload_Generic));
            this.btnExit = new System.Windows.Forms.Button();
            this.rtxSerialNbr = new System.Windows.Forms.RichTextBox();
            this.lbl_EL_Grade = new System.Windows.Forms.Label();
            this.lbl_WKS_ID = new System.Windows.Forms.Label();
            this.ELbadness= new System.Windows.Forms.Button();
            this.checkBox1 = new System.Windows.Forms.CheckBox();
            this.lbl_EL_PMAX = new System.Windows.Forms.Label();
            this.lbl_EL_IPM = new System.Windows.Forms.Label();
            this.wksId = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // btnExit
            // 
            this.btnExit.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.btnExit.Image = ((System.Drawing.Image)(resources.GetObject("btnExit.Image")));
            this.btnExit.Location = new System.Drawing.Point(325, 3);
            this.btnExit.Name = "btnExit";
            this.btnExit.Size = new System.Drawing.Size(21, 21);
            this.btnExit.TabIndex = 10;
            this.btnExit.TabStop = false;
            this.btnExit.UseVisualStyleBackColor = true;
            this.btnExit.Click += new System.EventHandler(this.btnExit_Click);
            // 
            // rtxSerialNbr
            // 
            this.rtxSerialNbr.BackColor = System.Drawing.Color.Honeydew;
            this.rtxSerialNbr.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.rtxSerialNbr.Font = new System.Drawing.Font("宋体", 18F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.rtxSerialNbr.ForeColor = System.Drawing.Color.Black;
            this.rtxSerialNbr.Location = new System.Drawing.Point(12, 32);
            this.rtxSerialNbr.Multiline = false;
            this.rtxSerialNbr.Name = "rtxSerialNbr";
            this.rtxSerialNbr.ReadOnly = true;
            this.rtxSerialNbr.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.None;
            this.rtxSerialNbr.ShowSelectionMargin = true;
            this.rtxSerialNbr.Size = new System.Drawing.Size(334, 28);
            this.rtxSerialNbr.TabIndex = 16;
            this.rtxSerialNbr.TabStop = false;
            this.rtxSerialNbr.Text = "SERIAL NUMBER";
            this.rtxSerialNbr.WordWrap = false;
            // 
            // lbl_EL_Grade
            // 
            this.lbl_EL_Grade.AutoSize = true;
            this.lbl_EL_Grade.Font = new System.Drawing.Font("宋体", 18F, System.Drawing.FontStyle.Bold);
            this.lbl_EL_Grade.ForeColor = System.Drawing.Color.Sienna;
            this.lbl_EL_Grade.Location = new System.Drawing.Point(38, 3);
            this.lbl_EL_Grade.Name = "lbl_EL_Grade";
            this.lbl_EL_Grade.Size = new System.Drawing.Size(23, 24);
            this.lbl_EL_Grade.TabIndex = 17;
            this.lbl_EL_Grade.Text = "A";
            // 
            // lbl_WKS_ID
            // 
            this.lbl_WKS_ID.AutoSize = true;
            this.lbl_WKS_ID.BackColor = System.Drawing.Color.Cyan;
            this.lbl_WKS_ID.Font = new System.Drawing.Font("宋体", 12F, System.Drawing.FontStyle.Bold);
            this.lbl_WKS_ID.ForeColor = System.Drawing.Color.Black;
            this.lbl_WKS_ID.Location = new System.Drawing.Point(143, 9);
            this.lbl_WKS_ID.Name = "lbl_WKS_ID";
            this.lbl_WKS_ID.Size = new System.Drawing.Size(62, 16);
            this.lbl_WKS_ID.TabIndex = 19;
            this.lbl_WKS_ID.Text = "WKS ID";
            // 
            // ELbadness
            // 
            this.ELbadness.Location = new System.Drawing.Point(291, 93);
            this.ELbadness.Margin = new System.Windows.Forms.Padding(2);
            this.ELbadness.Name = "badness";
            this.ELbadness.Size = new System.Drawing.Size(56, 20);
            this.ELbadness.TabIndex = 20;
            this.ELbadness.Text = "EL扣留";
            this.ELbadness.UseVisualStyleBackColor = true;
            this.ELbadness.Click += new System.EventHandler(this.ELbadness_Click);
            // 
            // checkBox1
            // 
            this.checkBox1.AutoSize = true;
            this.checkBox1.Location = new System.Drawing.Point(274, 96);
            this.checkBox1.Margin = new System.Windows.Forms.Padding(2);
            this.checkBox1.Name = "checkBox1";
            this.checkBox1.Size = new System.Drawing.Size(15, 14);
            this.checkBox1.TabIndex = 21;
            this.checkBox1.UseVisualStyleBackColor = true;
            this.checkBox1.CheckedChanged += new System.EventHandler(this.checkBox1_CheckedChanged);
            // 
            // lbl_EL_PMAX
            // 
            this.lbl_EL_PMAX.AutoSize = true;
            this.lbl_EL_PMAX.Font = new System.Drawing.Font("宋体", 18F, System.Drawing.FontStyle.Bold);
            this.lbl_EL_PMAX.ForeColor = System.Drawing.Color.Blue;
            this.lbl_EL_PMAX.Location = new System.Drawing.Point(61, 63);
            this.lbl_EL_PMAX.Name = "lbl_EL_PMAX";
            this.lbl_EL_PMAX.Size = new System.Drawing.Size(62, 24);
            this.lbl_EL_PMAX.TabIndex = 22;
            this.lbl_EL_PMAX.Text = "PMAX";
            // 
            // lbl_EL_IPM
            // 
            this.lbl_EL_IPM.AutoSize = true;
            this.lbl_EL_IPM.Font = new System.Drawing.Font("宋体", 18F, System.Drawing.FontStyle.Bold);
            this.lbl_EL_IPM.ForeColor = System.Drawing.Color.DarkGreen;
            this.lbl_EL_IPM.Location = new System.Drawing.Point(220, 63);
            this.lbl_EL_IPM.Name = "lbl_EL_IPM";
            this.lbl_EL_IPM.Size = new System.Drawing.Size(49, 24);
            this.lbl_EL_IPM.TabIndex = 23;
            this.lbl_EL_IPM.Text = "IPM";
            // 
            // wksId
            // 
            this.wksId.AutoSize = true;
            this.wksId.Font = new System.Drawing.Font("宋体", 15F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.wksId.ForeColor = System.Drawing.Color.Black;
            this.wksId.Location = new System.Drawing.Point(7, 92);
            this.wksId.Name = "wksId";
            this.wksId.Size = new System.Drawing.Size(114, 20);
            this.wksId.TabIndex = 24;
            this.wksId.Text = "焊接机台号";
            // 
            // Upload_Generic
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.AliceBlue;
            this.ClientSize = new System.Drawing.Size(358, 123);
            this.Controls.Add(this.wksId);
            this.Controls.Add(this.lbl_EL_IPM);
            this.Controls.Add(this.lbl_EL_PMAX);
            this.Controls.Add(this.checkBox1);
            this.Controls.Add(this.ELbadness);
            this.Controls.Add(this.lbl_WKS_ID);
            this.Controls.Add(this.lbl_EL_Grade);
            this.Controls.Add(this.rtxSerialNbr);
            this.Controls.Add(this.btnExit);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Upload_Generic";
            this.Opacity = 0.85D;
            this.TopMost = true;
            this.Load += new System.EventHandler(this.Trans_Generic_Load);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.MainForm_MouseDown);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button btnExit;
        private System.Windows.Forms.RichTextBox rtxSerialNbr;
        private System.Windows.Forms.Label lbl_EL_Grade;
        private System.Windows.Forms.Label lbl_WKS_ID;
        private System.Windows.Forms.Button ELbadness;
        private System.Windows.Forms.CheckBox checkBox1;
        private System.Windows.Forms.Label lbl_EL_PMAX;
        private System.Windows.Forms.Label lbl_EL_IPM;
        private System.Windows.Forms.Label wksId;
    }
}
