namespace P11_Demo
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
            this.btnSettings = new System.Windows.Forms.Button();
            this.labelPin = new System.Windows.Forms.Label();
            this.txtPin = new System.Windows.Forms.TextBox();
            this.labelNewPin = new System.Windows.Forms.Label();
            this.txtNewPin = new System.Windows.Forms.TextBox();
            this.labelData = new System.Windows.Forms.Label();
            this.txtData = new System.Windows.Forms.TextBox();
            this.btnTokenInfo = new System.Windows.Forms.Button();
            this.btnGenerateKeys = new System.Windows.Forms.Button();
            this.btnObjects = new System.Windows.Forms.Button();
            this.btnSign = new System.Windows.Forms.Button();
            this.btnVerify = new System.Windows.Forms.Button();
            this.btnChangePin = new System.Windows.Forms.Button();
            this.btnDeleteKeys = new System.Windows.Forms.Button();
            this.labelPfxPassword = new System.Windows.Forms.Label();
            this.txtPfxPassword = new System.Windows.Forms.TextBox();
            this.btnCheckPfx = new System.Windows.Forms.Button();
            this.txtLog = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // btnSettings
            // 
            this.btnSettings.Location = new System.Drawing.Point(20, 20);
            this.btnSettings.Name = "btnSettings";
            this.btnSettings.Size = new System.Drawing.Size(180, 36);
            this.btnSettings.TabIndex = 0;
            this.btnSettings.Text = "Настройки";
            this.btnSettings.UseVisualStyleBackColor = true;
            this.btnSettings.Click += new System.EventHandler(this.btnSettings_Click);
            // 
            // labelPin
            // 
            this.labelPin.AutoSize = true;
            this.labelPin.Location = new System.Drawing.Point(20, 70);
            this.labelPin.Name = "labelPin";
            this.labelPin.Size = new System.Drawing.Size(180, 17);
            this.labelPin.TabIndex = 1;
            this.labelPin.Text = "PIN";
            // 
            // txtPin
            // 
            this.txtPin.Location = new System.Drawing.Point(20, 90);
            this.txtPin.Name = "txtPin";
            this.txtPin.Size = new System.Drawing.Size(180, 22);
            this.txtPin.TabIndex = 2;
            this.txtPin.UseSystemPasswordChar = true;
            // 
            // labelNewPin
            // 
            this.labelNewPin.AutoSize = true;
            this.labelNewPin.Location = new System.Drawing.Point(20, 120);
            this.labelNewPin.Name = "labelNewPin";
            this.labelNewPin.Size = new System.Drawing.Size(180, 17);
            this.labelNewPin.TabIndex = 3;
            this.labelNewPin.Text = "Новый PIN";
            // 
            // txtNewPin
            // 
            this.txtNewPin.Location = new System.Drawing.Point(20, 140);
            this.txtNewPin.Name = "txtNewPin";
            this.txtNewPin.Size = new System.Drawing.Size(180, 22);
            this.txtNewPin.TabIndex = 4;
            this.txtNewPin.UseSystemPasswordChar = true;
            // 
            // labelData
            // 
            this.labelData.AutoSize = true;
            this.labelData.Location = new System.Drawing.Point(20, 170);
            this.labelData.Name = "labelData";
            this.labelData.Size = new System.Drawing.Size(180, 17);
            this.labelData.TabIndex = 5;
            this.labelData.Text = "Данные для подписи";
            // 
            // txtData
            // 
            this.txtData.Location = new System.Drawing.Point(20, 190);
            this.txtData.Name = "txtData";
            this.txtData.Size = new System.Drawing.Size(180, 22);
            this.txtData.TabIndex = 6;
            // 
            // btnTokenInfo
            // 
            this.btnTokenInfo.Location = new System.Drawing.Point(20, 230);
            this.btnTokenInfo.Name = "btnTokenInfo";
            this.btnTokenInfo.Size = new System.Drawing.Size(180, 36);
            this.btnTokenInfo.TabIndex = 7;
            this.btnTokenInfo.Text = "Информация о токене";
            this.btnTokenInfo.UseVisualStyleBackColor = true;
            this.btnTokenInfo.Click += new System.EventHandler(this.btnTokenInfo_Click);
            // 
            // btnGenerateKeys
            // 
            this.btnGenerateKeys.Location = new System.Drawing.Point(20, 272);
            this.btnGenerateKeys.Name = "btnGenerateKeys";
            this.btnGenerateKeys.Size = new System.Drawing.Size(180, 36);
            this.btnGenerateKeys.TabIndex = 8;
            this.btnGenerateKeys.Text = "Создать ключи";
            this.btnGenerateKeys.UseVisualStyleBackColor = true;
            this.btnGenerateKeys.Click += new System.EventHandler(this.btnGenerateKeys_Click);
            // 
            // btnObjects
            // 
            this.btnObjects.Location = new System.Drawing.Point(20, 314);
            this.btnObjects.Name = "btnObjects";
            this.btnObjects.Size = new System.Drawing.Size(180, 36);
            this.btnObjects.TabIndex = 9;
            this.btnObjects.Text = "Объекты токена";
            this.btnObjects.UseVisualStyleBackColor = true;
            this.btnObjects.Click += new System.EventHandler(this.btnObjects_Click);
            // 
            // btnSign
            // 
            this.btnSign.Location = new System.Drawing.Point(20, 356);
            this.btnSign.Name = "btnSign";
            this.btnSign.Size = new System.Drawing.Size(180, 36);
            this.btnSign.TabIndex = 10;
            this.btnSign.Text = "Подписать";
            this.btnSign.UseVisualStyleBackColor = true;
            this.btnSign.Click += new System.EventHandler(this.btnSign_Click);
            // 
            // btnVerify
            // 
            this.btnVerify.Location = new System.Drawing.Point(20, 398);
            this.btnVerify.Name = "btnVerify";
            this.btnVerify.Size = new System.Drawing.Size(180, 36);
            this.btnVerify.TabIndex = 11;
            this.btnVerify.Text = "Проверить подпись";
            this.btnVerify.UseVisualStyleBackColor = true;
            this.btnVerify.Click += new System.EventHandler(this.btnVerify_Click);
            // 
            // btnChangePin
            // 
            this.btnChangePin.Location = new System.Drawing.Point(20, 440);
            this.btnChangePin.Name = "btnChangePin";
            this.btnChangePin.Size = new System.Drawing.Size(180, 36);
            this.btnChangePin.TabIndex = 12;
            this.btnChangePin.Text = "Сменить PIN";
            this.btnChangePin.UseVisualStyleBackColor = true;
            this.btnChangePin.Click += new System.EventHandler(this.btnChangePin_Click);
            // 
            // btnDeleteKeys
            // 
            this.btnDeleteKeys.Location = new System.Drawing.Point(20, 482);
            this.btnDeleteKeys.Name = "btnDeleteKeys";
            this.btnDeleteKeys.Size = new System.Drawing.Size(180, 36);
            this.btnDeleteKeys.TabIndex = 13;
            this.btnDeleteKeys.Text = "Удалить ключи";
            this.btnDeleteKeys.UseVisualStyleBackColor = true;
            this.btnDeleteKeys.Click += new System.EventHandler(this.btnDeleteKeys_Click);
            // 
            // labelPfxPassword
            // 
            this.labelPfxPassword.AutoSize = true;
            this.labelPfxPassword.Location = new System.Drawing.Point(20, 530);
            this.labelPfxPassword.Name = "labelPfxPassword";
            this.labelPfxPassword.Size = new System.Drawing.Size(180, 17);
            this.labelPfxPassword.TabIndex = 14;
            this.labelPfxPassword.Text = "Пароль pfx";
            // 
            // txtPfxPassword
            // 
            this.txtPfxPassword.Location = new System.Drawing.Point(20, 550);
            this.txtPfxPassword.Name = "txtPfxPassword";
            this.txtPfxPassword.Size = new System.Drawing.Size(180, 22);
            this.txtPfxPassword.TabIndex = 15;
            this.txtPfxPassword.UseSystemPasswordChar = true;
            // 
            // btnCheckPfx
            // 
            this.btnCheckPfx.Location = new System.Drawing.Point(20, 580);
            this.btnCheckPfx.Name = "btnCheckPfx";
            this.btnCheckPfx.Size = new System.Drawing.Size(180, 36);
            this.btnCheckPfx.TabIndex = 16;
            this.btnCheckPfx.Text = "Проверить pfx";
            this.btnCheckPfx.UseVisualStyleBackColor = true;
            this.btnCheckPfx.Click += new System.EventHandler(this.btnCheckPfx_Click);
            // 
            // txtLog
            // 
            this.txtLog.Location = new System.Drawing.Point(220, 20);
            this.txtLog.Multiline = true;
            this.txtLog.Name = "txtLog";
            this.txtLog.ReadOnly = true;
            this.txtLog.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtLog.Size = new System.Drawing.Size(560, 600);
            this.txtLog.TabIndex = 17;
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(800, 640);
            this.Controls.Add(this.btnSettings);
            this.Controls.Add(this.labelPin);
            this.Controls.Add(this.txtPin);
            this.Controls.Add(this.labelNewPin);
            this.Controls.Add(this.txtNewPin);
            this.Controls.Add(this.labelData);
            this.Controls.Add(this.txtData);
            this.Controls.Add(this.btnTokenInfo);
            this.Controls.Add(this.btnGenerateKeys);
            this.Controls.Add(this.btnObjects);
            this.Controls.Add(this.btnSign);
            this.Controls.Add(this.btnVerify);
            this.Controls.Add(this.btnChangePin);
            this.Controls.Add(this.btnDeleteKeys);
            this.Controls.Add(this.labelPfxPassword);
            this.Controls.Add(this.txtPfxPassword);
            this.Controls.Add(this.btnCheckPfx);
            this.Controls.Add(this.txtLog);
            this.Name = "Form1";
            this.Text = "P11 Demo";
            this.Load += new System.EventHandler(this.Form1_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button btnSettings;
        private System.Windows.Forms.Label labelPin;
        private System.Windows.Forms.TextBox txtPin;
        private System.Windows.Forms.Label labelNewPin;
        private System.Windows.Forms.TextBox txtNewPin;
        private System.Windows.Forms.Label labelData;
        private System.Windows.Forms.TextBox txtData;
        private System.Windows.Forms.Button btnTokenInfo;
        private System.Windows.Forms.Button btnGenerateKeys;
        private System.Windows.Forms.Button btnObjects;
        private System.Windows.Forms.Button btnSign;
        private System.Windows.Forms.Button btnVerify;
        private System.Windows.Forms.Button btnChangePin;
        private System.Windows.Forms.Button btnDeleteKeys;
        private System.Windows.Forms.Label labelPfxPassword;
        private System.Windows.Forms.TextBox txtPfxPassword;
        private System.Windows.Forms.Button btnCheckPfx;
        private System.Windows.Forms.TextBox txtLog;
    }
}
