namespace P11_Demo
{
    partial class settings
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
            this.settingBtnClose = new System.Windows.Forms.Button();
            this.settingsBtnSave = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this.btnCertificate = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.txtCertificateFile = new System.Windows.Forms.TextBox();
            this.openFileDialogForm = new System.Windows.Forms.OpenFileDialog();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // settingBtnClose
            // 
            this.settingBtnClose.Location = new System.Drawing.Point(354, 151);
            this.settingBtnClose.Name = "settingBtnClose";
            this.settingBtnClose.Size = new System.Drawing.Size(141, 44);
            this.settingBtnClose.TabIndex = 7;
            this.settingBtnClose.Text = "Закрыть";
            this.settingBtnClose.UseVisualStyleBackColor = true;
            this.settingBtnClose.Click += new System.EventHandler(this.settingBtnClose_Click);
            // 
            // settingsBtnSave
            // 
            this.settingsBtnSave.Location = new System.Drawing.Point(174, 150);
            this.settingsBtnSave.Name = "settingsBtnSave";
            this.settingsBtnSave.Size = new System.Drawing.Size(150, 46);
            this.settingsBtnSave.TabIndex = 6;
            this.settingsBtnSave.Text = "Сохранить";
            this.settingsBtnSave.UseVisualStyleBackColor = true;
            this.settingsBtnSave.Click += new System.EventHandler(this.settingsBtnSave_Click);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.btnCertificate);
            this.panel1.Controls.Add(this.label1);
            this.panel1.Controls.Add(this.txtCertificateFile);
            this.panel1.Location = new System.Drawing.Point(23, 24);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(743, 101);
            this.panel1.TabIndex = 5;
            // 
            // btnCertificate
            // 
            this.btnCertificate.Location = new System.Drawing.Point(197, 15);
            this.btnCertificate.Name = "btnCertificate";
            this.btnCertificate.Size = new System.Drawing.Size(138, 29);
            this.btnCertificate.TabIndex = 5;
            this.btnCertificate.Text = "Выбрать файл";
            this.btnCertificate.UseVisualStyleBackColor = true;
            this.btnCertificate.Click += new System.EventHandler(this.btnCertificate_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(17, 21);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(162, 17);
            this.label1.TabIndex = 4;
            this.label1.Text = " Файл сертификата pfx";
            // 
            // txtCertificateFile
            // 
            this.txtCertificateFile.Location = new System.Drawing.Point(20, 50);
            this.txtCertificateFile.Name = "txtCertificateFile";
            this.txtCertificateFile.Size = new System.Drawing.Size(720, 22);
            this.txtCertificateFile.TabIndex = 3;
            // 
            // settings
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(817, 247);
            this.Controls.Add(this.settingBtnClose);
            this.Controls.Add(this.settingsBtnSave);
            this.Controls.Add(this.panel1);
            this.Name = "settings";
            this.Text = " Настройки";
            this.Load += new System.EventHandler(this.settings_Load);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button settingBtnClose;
        private System.Windows.Forms.Button settingsBtnSave;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button btnCertificate;
        private System.Windows.Forms.Label label1;
        public System.Windows.Forms.TextBox txtCertificateFile;
        private System.Windows.Forms.OpenFileDialog openFileDialogForm;
    }
}
