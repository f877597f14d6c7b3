namespace IpimpProfilerInstall
{
    partial class InstallSetup
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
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
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.buttonExit = new System.Windows.Forms.Button();
            this.buttoninstall = new System.Windows.Forms.Button();
            this.buttonTVP = new System.Windows.Forms.Button();
            this.listBox1 = new System.Windows.Forms.ListBox();
            this.textBoxTVP = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.button1 = new System.Windows.Forms.Button();
            this.buttonuninstall = new System.Windows.Forms.Button();
            this.checkBoxautostartsingleuser = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // buttonExit
            // 
            this.buttonExit.Location = new System.Drawing.Point(285, 339);
            this.buttonExit.Name = "buttonExit";
            this.buttonExit.Size = new System.Drawing.Size(56, 22);
            this.buttonExit.TabIndex = 0;
            this.buttonExit.Text = "Exit";
            this.buttonExit.UseVisualStyleBackColor = true;
            this.buttonExit.Click += new System.EventHandler(this.buttonExit_Click);
            // 
            // buttoninstall
            // 
            this.buttoninstall.Location = new System.Drawing.Point(105, 339);
            this.buttoninstall.Name = "buttoninstall";
            this.buttoninstall.Size = new System.Drawing.Size(56, 22);
            this.buttoninstall.TabIndex = 1;
            this.buttoninstall.Text = "Install";
            this.buttoninstall.UseVisualStyleBackColor = true;
            this.buttoninstall.Click += new System.EventHandler(this.buttoninstall_Click);
            // 
            // buttonTVP
            // 
            this.buttonTVP.Location = new System.Drawing.Point(347, 262);
            this.buttonTVP.Name = "buttonTVP";
            this.buttonTVP.Size = new System.Drawing.Size(28, 24);
            this.buttonTVP.TabIndex = 2;
            this.buttonTVP.Text = "...";
            this.buttonTVP.UseVisualStyleBackColor = true;
            this.buttonTVP.Click += new System.EventHandler(this.buttonTVP_Click);
            // 
            // listBox1
            // 
            this.listBox1.FormattingEnabled = true;
            this.listBox1.Location = new System.Drawing.Point(24, 12);
            this.listBox1.Name = "listBox1";
            this.listBox1.Size = new System.Drawing.Size(351, 173);
            this.listBox1.TabIndex = 3;
            // 
            // textBoxTVP
            // 
            this.textBoxTVP.Location = new System.Drawing.Point(24, 265);
            this.textBoxTVP.Name = "textBoxTVP";
            this.textBoxTVP.Size = new System.Drawing.Size(317, 20);
            this.textBoxTVP.TabIndex = 4;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(21, 249);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(66, 13);
            this.label3.TabIndex = 13;
            this.label3.Text = "iPiMP Folder";
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(24, 339);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(56, 22);
            this.button1.TabIndex = 15;
            this.button1.Text = "ReadMe";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // buttonuninstall
            // 
            this.buttonuninstall.Location = new System.Drawing.Point(194, 339);
            this.buttonuninstall.Name = "buttonuninstall";
            this.buttonuninstall.Size = new System.Drawing.Size(56, 22);
            this.buttonuninstall.TabIndex = 16;
            this.buttonuninstall.Text = "Uninstall";
            this.buttonuninstall.UseVisualStyleBackColor = true;
            this.buttonuninstall.Click += new System.EventHandler(this.buttonuninstall_Click);
            // 
            // checkBoxautostartsingleuser
            // 
            this.checkBoxautostartsingleuser.AutoSize = true;
            this.checkBoxautostartsingleuser.Location = new System.Drawing.Point(24, 200);
            this.checkBoxautostartsingleuser.Name = "checkBoxautostartsingleuser";
            this.checkBoxautostartsingleuser.Size = new System.Drawing.Size(210, 17);
            this.checkBoxautostartsingleuser.TabIndex = 18;
            this.checkBoxautostartsingleuser.Text = "AutoStart IpimpProfiler For Current User";
            this.checkBoxautostartsingleuser.UseVisualStyleBackColor = true;
            this.checkBoxautostartsingleuser.CheckedChanged += new System.EventHandler(this.checkBoxautostartsingleuser_CheckedChanged);
            // 
            // InstallSetup
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(404, 373);
            this.Controls.Add(this.checkBoxautostartsingleuser);
            this.Controls.Add(this.buttonuninstall);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.textBoxTVP);
            this.Controls.Add(this.listBox1);
            this.Controls.Add(this.buttonTVP);
            this.Controls.Add(this.buttoninstall);
            this.Controls.Add(this.buttonExit);
            this.Name = "InstallSetup";
            this.Text = "IpimpProfilerInstaller V0.0.0.3";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button buttonExit;
        private System.Windows.Forms.Button buttoninstall;
        private System.Windows.Forms.Button buttonTVP;
        private System.Windows.Forms.ListBox listBox1;
        private System.Windows.Forms.TextBox textBoxTVP;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Button buttonuninstall;
        private System.Windows.Forms.CheckBox checkBoxautostartsingleuser;
    }
}
