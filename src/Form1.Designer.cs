namespace ChangeThemeTest
{
    partial class Form1
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Button btn_dark;
        private System.Windows.Forms.Button btn_light;
        private System.Windows.Forms.Button btn_light2;
        private System.Windows.Forms.Button btn_dark2;
        private System.Windows.Forms.Button btn_light3;
        private System.Windows.Forms.Button btn_dark3;
        private System.Windows.Forms.Button btn_light4;
        private System.Windows.Forms.Button btn_dark4;
        private System.Windows.Forms.Button btn_light5;
        private System.Windows.Forms.Button btn_dark5;
        private System.Windows.Forms.Button btn_refresh2;
        private System.Windows.Forms.Button btn_refresh1;
        private System.Windows.Forms.Button btn_refresh3;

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
            this.btn_dark = new System.Windows.Forms.Button();
            this.btn_light = new System.Windows.Forms.Button();
            this.btn_light2 = new System.Windows.Forms.Button();
            this.btn_dark2 = new System.Windows.Forms.Button();
            this.btn_light3 = new System.Windows.Forms.Button();
            this.btn_dark3 = new System.Windows.Forms.Button();
            this.btn_light4 = new System.Windows.Forms.Button();
            this.btn_dark4 = new System.Windows.Forms.Button();
            this.btn_light5 = new System.Windows.Forms.Button();
            this.btn_dark5 = new System.Windows.Forms.Button();
            this.btn_refresh2 = new System.Windows.Forms.Button();
            this.btn_refresh1 = new System.Windows.Forms.Button();
            this.btn_refresh3 = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // btn_dark
            // 
            this.btn_dark.Location = new System.Drawing.Point(55, 36);
            this.btn_dark.Name = "btn_dark";
            this.btn_dark.Size = new System.Drawing.Size(75, 23);
            this.btn_dark.TabIndex = 0;
            this.btn_dark.Text = "Dark";
            this.btn_dark.UseVisualStyleBackColor = true;
            this.btn_dark.Click += new System.EventHandler(this.btn_dark_Click);
            // 
            // btn_light
            // 
            this.btn_light.Location = new System.Drawing.Point(182, 36);
            this.btn_light.Name = "btn_light";
            this.btn_light.Size = new System.Drawing.Size(75, 23);
            this.btn_light.TabIndex = 1;
            this.btn_light.Text = "Light";
            this.btn_light.UseVisualStyleBackColor = true;
            this.btn_light.Click += new System.EventHandler(this.btn_light_Click);
            // 
            // btn_light2
            // 
            this.btn_light2.Location = new System.Drawing.Point(182, 105);
            this.btn_light2.Name = "btn_light2";
            this.btn_light2.Size = new System.Drawing.Size(75, 23);
            this.btn_light2.TabIndex = 3;
            this.btn_light2.Text = "Light";
            this.btn_light2.UseVisualStyleBackColor = true;
            this.btn_light2.Click += new System.EventHandler(this.btn_light2_Click);
            // 
            // btn_dark2
            // 
            this.btn_dark2.Location = new System.Drawing.Point(55, 105);
            this.btn_dark2.Name = "btn_dark2";
            this.btn_dark2.Size = new System.Drawing.Size(75, 23);
            this.btn_dark2.TabIndex = 2;
            this.btn_dark2.Text = "Dark";
            this.btn_dark2.UseVisualStyleBackColor = true;
            this.btn_dark2.Click += new System.EventHandler(this.btn_dark2_Click);
            // 
            // btn_light3
            // 
            this.btn_light3.Location = new System.Drawing.Point(182, 180);
            this.btn_light3.Name = "btn_light3";
            this.btn_light3.Size = new System.Drawing.Size(75, 23);
            this.btn_light3.TabIndex = 5;
            this.btn_light3.Text = "Light";
            this.btn_light3.UseVisualStyleBackColor = true;
            this.btn_light3.Click += new System.EventHandler(this.btn_light3_Click);
            // 
            // btn_dark3
            // 
            this.btn_dark3.Location = new System.Drawing.Point(55, 180);
            this.btn_dark3.Name = "btn_dark3";
            this.btn_dark3.Size = new System.Drawing.Size(75, 23);
            this.btn_dark3.TabIndex = 4;
            this.btn_dark3.Text = "Dark";
            this.btn_dark3.UseVisualStyleBackColor = true;
            this.btn_dark3.Click += new System.EventHandler(this.btn_dark3_Click);
            // 
            // btn_light4
            // 
            this.btn_light4.Location = new System.Drawing.Point(182, 261);
            this.btn_light4.Name = "btn_light4";
            this.btn_light4.Size = new System.Drawing.Size(75, 23);
            this.btn_light4.TabIndex = 7;
            this.btn_light4.Text = "Light";
            this.btn_light4.UseVisualStyleBackColor = true;
            this.btn_light4.Click += new System.EventHandler(this.btn_light4_Click);
            // 
            // btn_dark4
            // 
            this.btn_dark4.Location = new System.Drawing.Point(55, 261);
            this.btn_dark4.Name = "btn_dark4";
            this.btn_dark4.Size = new System.Drawing.Size(75, 23);
            this.btn_dark4.TabIndex = 6;
            this.btn_dark4.Text = "Dark";
            this.btn_dark4.UseVisualStyleBackColor = true;
            this.btn_dark4.Click += new System.EventHandler(this.btn_dark4_Click);
            // 
            // btn_light5
            // 
            this.btn_light5.Location = new System.Drawing.Point(182, 349);
            this.btn_light5.Name = "btn_light5";
            this.btn_light5.Size = new System.Drawing.Size(75, 23);
            this.btn_light5.TabIndex = 9;
            this.btn_light5.Text = "Light";
            this.btn_light5.UseVisualStyleBackColor = true;
            this.btn_light5.Click += new System.EventHandler(this.btn_light5_Click);
            // 
            // btn_dark5
            // 
            this.btn_dark5.Location = new System.Drawing.Point(55, 349);
            this.btn_dark5.Name = "btn_dark5";
            this.btn_dark5.Size = new System.Drawing.Size(75, 23);
            this.btn_dark5.TabIndex = 8;
            this.btn_dark5.Text = "Dark";
            this.btn_dark5.UseVisualStyleBackColor = true;
            this.btn_dark5.Click += new System.EventHandler(this.btn_dark5_Click);
            // 
            // btn_refresh2
            // 
            this.btn_refresh2.Location = new System.Drawing.Point(373, 105);
            this.btn_refresh2.Name = "btn_refresh2";
            this.btn_refresh2.Size = new System.Drawing.Size(211, 23);
            this.btn_refresh2.TabIndex = 11;
            this.btn_refresh2.Text = "Refresh Taskbar";
            this.btn_refresh2.UseVisualStyleBackColor = true;
            this.btn_refresh2.Click += new System.EventHandler(this.btn_refresh2_Click);
            // 
            // btn_refresh1
            // 
            this.btn_refresh1.Location = new System.Drawing.Point(373, 68);
            this.btn_refresh1.Name = "btn_refresh1";
            this.btn_refresh1.Size = new System.Drawing.Size(211, 23);
            this.btn_refresh1.TabIndex = 10;
            this.btn_refresh1.Text = "Refresh Explorer.exe";
            this.btn_refresh1.UseVisualStyleBackColor = true;
            this.btn_refresh1.Click += new System.EventHandler(this.btn_refresh1_Click);
            // 
            // btn_refresh3
            // 
            this.btn_refresh3.Location = new System.Drawing.Point(373, 147);
            this.btn_refresh3.Name = "btn_refresh3";
            this.btn_refresh3.Size = new System.Drawing.Size(211, 23);
            this.btn_refresh3.TabIndex = 12;
            this.btn_refresh3.Text = "Send Win key";
            this.btn_refresh3.UseVisualStyleBackColor = true;
            this.btn_refresh3.Click += new System.EventHandler(this.btn_refresh3_Click);
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(800, 450);
            this.Controls.Add(this.btn_refresh3);
            this.Controls.Add(this.btn_refresh2);
            this.Controls.Add(this.btn_refresh1);
            this.Controls.Add(this.btn_light5);
            this.Controls.Add(this.btn_dark5);
            this.Controls.Add(this.btn_light4);
            this.Controls.Add(this.btn_dark4);
            this.Controls.Add(this.btn_light3);
            this.Controls.Add(this.btn_dark3);
            this.Controls.Add(this.btn_light2);
            this.Controls.Add(this.btn_dark2);
            this.Controls.Add(this.btn_light);
            this.Controls.Add(this.btn_dark);
            this.Name = "Form1";
            this.Text = "Form1";
            this.ResumeLayout(false);

        }

        #endregion
    }
}
