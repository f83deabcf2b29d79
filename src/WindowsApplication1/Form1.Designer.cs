namespace WindowsApplication1
{
    partial class Form1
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.backups = new System.Windows.Forms.ListView();
            this.elenco = new System.Windows.Forms.ListView();
            this.selectall = new System.Windows.Forms.CheckBox();
            this.preview = new System.Windows.Forms.WebBrowser();
            this.export_button = new System.Windows.Forms.Button();
            this.print_button = new System.Windows.Forms.Button();
            this.nameLabel = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel2 = new System.Windows.Forms.Panel();
            this.panel3 = new System.Windows.Forms.Panel();
            this.help = new System.Windows.Forms.Button();
            this.unlock = new System.Windows.Forms.Button();
            this.contactus = new System.Windows.Forms.Button();
            this.spinner2 = new System.Windows.Forms.PictureBox();
            this.spinner = new System.Windows.Forms.PictureBox();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.panel3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.spinner2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spinner)).BeginInit();
            this.SuspendLayout();
            // 
            // backups
            // 
            this.backups.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.backups.BackColor = System.Drawing.Color.Lavender;
            this.backups.Location = new System.Drawing.Point(0, 1);
            this.backups.Name = "backups";
            this.backups.Size = new System.Drawing.Size(121, 465);
            this.backups.TabIndex = 15;
            this.backups.UseCompatibleStateImageBehavior = false;
            this.backups.Click += new System.EventHandler(this.importSMSFromItunes_Click);
            // 
            // elenco
            // 
            this.elenco.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.elenco.BackColor = System.Drawing.Color.Gainsboro;
            this.elenco.CheckBoxes = true;
            this.elenco.Location = new System.Drawing.Point(120, 22);
            this.elenco.Name = "elenco";
            this.elenco.Size = new System.Drawing.Size(219, 484);
            this.elenco.TabIndex = 16;
            this.elenco.UseCompatibleStateImageBehavior = false;
            this.elenco.View = System.Windows.Forms.View.SmallIcon;
            this.elenco.SelectedIndexChanged += new System.EventHandler(this.elenco_SelectedIndexChanged);
            // 
            // selectall
            // 
            this.selectall.AutoSize = true;
            this.selectall.BackColor = System.Drawing.Color.Transparent;
            this.selectall.Enabled = false;
            this.selectall.Location = new System.Drawing.Point(5, 3);
            this.selectall.Name = "selectall";
            this.selectall.Size = new System.Drawing.Size(69, 17);
            this.selectall.TabIndex = 17;
            this.selectall.Text = "Select all";
            this.selectall.UseVisualStyleBackColor = false;
            this.selectall.CheckedChanged += new System.EventHandler(this.selectall_CheckedChanged);
            // 
            // preview
            // 
            this.preview.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.preview.Location = new System.Drawing.Point(339, 1);
            this.preview.MinimumSize = new System.Drawing.Size(20, 20);
            this.preview.Name = "preview";
            this.preview.Size = new System.Drawing.Size(503, 464);
            this.preview.TabIndex = 18;
            this.preview.DocumentCompleted += new System.Windows.Forms.WebBrowserDocumentCompletedEventHandler(this.preview_DocumentCompleted);
            // 
            // export_button
            // 
            this.export_button.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.export_button.BackColor = System.Drawing.Color.White;
            this.export_button.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.export_button.Location = new System.Drawing.Point(272, 9);
            this.export_button.Name = "export_button";
            this.export_button.Size = new System.Drawing.Size(197, 22);
            this.export_button.TabIndex = 19;
            this.export_button.Text = "Save to PDF";
            this.export_button.UseVisualStyleBackColor = false;
            this.export_button.Click += new System.EventHandler(this.export_button_Click);
            // 
            // print_button
            // 
            this.print_button.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.print_button.BackColor = System.Drawing.Color.WhiteSmoke;
            this.print_button.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.print_button.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224))))) ;
            this.print_button.FlatAppearance.BorderSize = 0;
            this.print_button.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.print_button.Location = new System.Drawing.Point(30, 9);
            this.print_button.Name = "print_button";
            this.print_button.Size = new System.Drawing.Size(197, 22);
            this.print_button.TabIndex = 20;
            this.print_button.Text = "Print";
            this.print_button.UseVisualStyleBackColor = false;
            this.print_button.Click += new System.EventHandler(this.print_button_Click);
            // 
            // nameLabel
            // 
            this.nameLabel.AutoSize = true;
            this.nameLabel.BackColor = System.Drawing.Color.Transparent;
            this.nameLabel.Location = new System.Drawing.Point(512, 2);
            this.nameLabel.Name = "nameLabel";
            this.nameLabel.Size = new System.Drawing.Size(0, 13);
            this.nameLabel.TabIndex = 21;
            // 
            // panel1
            // 
            this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panel1.BackColor = System.Drawing.Color.LightGray;
            this.panel1.Controls.Add(this.print_button);
            this.panel1.Controls.Add(this.export_button);
            this.panel1.Location = new System.Drawing.Point(339, 466);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(503, 39);
            this.panel1.TabIndex = 23;
            // 
            // panel2
            // 
            this.panel2.BackColor = System.Drawing.Color.LightGray;
            this.panel2.Controls.Add(this.selectall);
            this.panel2.Location = new System.Drawing.Point(121, 1);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(217, 22);
            this.panel2.TabIndex = 24;
            // 
            // panel3
            // 
            this.panel3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.panel3.BackColor = System.Drawing.Color.LightGray;
            this.panel3.Controls.Add(this.help);
            this.panel3.Controls.Add(this.unlock);
            this.panel3.Controls.Add(this.contactus);
            this.panel3.Location = new System.Drawing.Point(1, 466);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(120, 40);
            this.panel3.TabIndex = 25;
            // 
            // help
            // 
            this.help.BackColor = System.Drawing.Color.Transparent;
            this.help.BackgroundImage = global::IphoneSMS.Properties.Resources.icon_help;
            this.help.FlatAppearance.BorderSize = 0;
            this.help.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.help.Font = new System.Drawing.Font("Arial Black", 26.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            this.help.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64))))) ;
            this.help.Location = new System.Drawing.Point(80, 5);
            this.help.Margin = new System.Windows.Forms.Padding(0);
            this.help.Name = "help";
            this.help.Size = new System.Drawing.Size(32, 32);
            this.help.TabIndex = 2;
            this.help.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            this.help.UseVisualStyleBackColor = false;
            this.help.Click += new System.EventHandler(this.help_Click);
            // 
            // unlock
            // 
            this.unlock.BackColor = System.Drawing.Color.Transparent;
            this.unlock.BackgroundImage = global::IphoneSMS.Properties.Resources.icon_contact;
            this.unlock.FlatAppearance.BorderSize = 0;
            this.unlock.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.unlock.Location = new System.Drawing.Point(43, 4);
            this.unlock.Margin = new System.Windows.Forms.Padding(0);
            this.unlock.Name = "unlock";
            this.unlock.Size = new System.Drawing.Size(32, 32);
            this.unlock.TabIndex = 1;
            this.unlock.UseVisualStyleBackColor = false;
            this.unlock.Click += new System.EventHandler(this.unlock_Click);
            // 
            // contactus
            // 
            this.contactus.BackColor = System.Drawing.Color.Transparent;
            this.contactus.BackgroundImage = global::IphoneSMS.Properties.Resources.icon_mail;
            this.contactus.FlatAppearance.BorderSize = 0;
            this.contactus.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.contactus.Location = new System.Drawing.Point(5, 5);
            this.contactus.Margin = new System.Windows.Forms.Padding(0);
            this.contactus.Name = "contactus";
            this.contactus.Size = new System.Drawing.Size(31, 32);
            this.contactus.TabIndex = 0;
            this.contactus.UseVisualStyleBackColor = false;
            this.contactus.Click += new System.EventHandler(this.contactus_Click);
            // 
            // spinner2
            // 
            this.spinner2.BackColor = System.Drawing.Color.Gainsboro;
            this.spinner2.Enabled = false;
            this.spinner2.Image = global::IphoneSMS.Properties.Resources.spinner2;
            this.spinner2.Location = new System.Drawing.Point(214, 214);
            this.spinner2.Name = "spinner2";
            this.spinner2.Size = new System.Drawing.Size(36, 41);
            this.spinner2.TabIndex = 27;
            this.spinner2.TabStop = false;
            this.spinner2.Visible = false;
            // 
            // spinner
            // 
            this.spinner.BackColor = System.Drawing.Color.Lavender;
            this.spinner.Image = ((System.Drawing.Image)(resources.GetObject("spinner.Image")));
            this.spinner.Location = new System.Drawing.Point(40, 214);
            this.spinner.Name = "spinner";
            this.spinner.Size = new System.Drawing.Size(36, 41);
            this.spinner.TabIndex = 26;
            this.spinner.TabStop = false;
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Silver;
            this.ClientSize = new System.Drawing.Size(843, 505);
            this.Controls.Add(this.spinner2);
            this.Controls.Add(this.spinner);
            this.Controls.Add(this.panel3);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.nameLabel);
            this.Controls.Add(this.preview);
            this.Controls.Add(this.elenco);
            this.Controls.Add(this.backups);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimumSize = new System.Drawing.Size(859, 543);
            this.Name = "Form1";
            this.Load += new System.EventHandler(this.Form1_Load);
            this.Shown += new System.EventHandler(this.Form1_Shown);
            this.panel1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.panel3.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.spinner2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spinner)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        private System.Windows.Forms.ListView backups;
        private System.Windows.Forms.ListView elenco;
        private System.Windows.Forms.CheckBox selectall;
        private System.Windows.Forms.WebBrowser preview;
        private System.Windows.Forms.Button export_button;
        private System.Windows.Forms.Button print_button;
        private System.Windows.Forms.Label nameLabel;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.Button contactus;
        private System.Windows.Forms.Button unlock;
        private System.Windows.Forms.Button help;
        private System.Windows.Forms.PictureBox spinner;
        private System.Windows.Forms.PictureBox spinner2;
    }
}
