namespace EldeDex
{
    partial class SettingsForm
    {
        private bool _initializing = false;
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

        private void InitializeComponent()
        {
            this.closeButton = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.addinBox = new System.Windows.Forms.GroupBox();
            this.updateAddinButton = new System.Windows.Forms.Button();
            this.addinInstalledLabel = new System.Windows.Forms.Label();
            this.profileBox = new System.Windows.Forms.GroupBox();
            this.profileRoleComboBox = new System.Windows.Forms.ComboBox();
            this.profileLocaleCombobox = new System.Windows.Forms.ComboBox();
            this.serverBox = new System.Windows.Forms.GroupBox();
            this.webServerEdit = new System.Windows.Forms.Button();
            this.webServerCombobox = new System.Windows.Forms.ComboBox();
            this.groupBox1.SuspendLayout();
            this.addinBox.SuspendLayout();
            this.profileBox.SuspendLayout();
            this.serverBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // closeButton
            // 
            this.closeButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.closeButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.closeButton.Location = new System.Drawing.Point(419, 240);
            this.closeButton.Name = "closeButton";
            this.closeButton.Size = new System.Drawing.Size(75, 23);
            this.closeButton.TabIndex = 4;
            this.closeButton.Text = "Close";
            this.closeButton.UseVisualStyleBackColor = true;
            this.closeButton.Click += new System.EventHandler(this.closeButton_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.addinBox);
            this.groupBox1.Controls.Add(this.profileBox);
            this.groupBox1.Controls.Add(this.serverBox);
            this.groupBox1.Location = new System.Drawing.Point(5, 6);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(485, 228);
            this.groupBox1.TabIndex = 5;
            this.groupBox1.TabStop = false;
            // 
            // addinBox
            // 
            this.addinBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.addinBox.Controls.Add(this.updateAddinButton);
            this.addinBox.Controls.Add(this.addinInstalledLabel);
            this.addinBox.Location = new System.Drawing.Point(7, 155);
            this.addinBox.Name = "addinBox";
            this.addinBox.Size = new System.Drawing.Size(472, 66);
            this.addinBox.TabIndex = 43;
            this.addinBox.TabStop = false;
            this.addinBox.Text = "Addin";
            // 
            // updateAddinButton
            // 
            this.updateAddinButton.AutoSize = true;
            this.updateAddinButton.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.updateAddinButton.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.updateAddinButton.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.updateAddinButton.Location = new System.Drawing.Point(3, 40);
            this.updateAddinButton.Name = "updateAddinButton";
            this.updateAddinButton.Size = new System.Drawing.Size(466, 23);
            this.updateAddinButton.TabIndex = 1;
            this.updateAddinButton.Text = "Update to new version";
            this.updateAddinButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.updateAddinButton.UseVisualStyleBackColor = true;
            this.updateAddinButton.Click += new System.EventHandler(this.updateAddinButton_Click);
            // 
            // addinInstalledLabel
            // 
            this.addinInstalledLabel.AutoSize = true;
            this.addinInstalledLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.addinInstalledLabel.Location = new System.Drawing.Point(9, 20);
            this.addinInstalledLabel.Name = "addinInstalledLabel";
            this.addinInstalledLabel.Size = new System.Drawing.Size(69, 13);
            this.addinInstalledLabel.TabIndex = 0;
            this.addinInstalledLabel.Text = "Version 0.0.0";
            // 
            // profileBox
            // 
            this.profileBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.profileBox.Controls.Add(this.profileRoleComboBox);
            this.profileBox.Controls.Add(this.profileLocaleCombobox);
            this.profileBox.Location = new System.Drawing.Point(8, 76);
            this.profileBox.Name = "profileBox";
            this.profileBox.Size = new System.Drawing.Size(472, 73);
            this.profileBox.TabIndex = 41;
            this.profileBox.TabStop = false;
            this.profileBox.Text = "Profile";
            // 
            // profileRoleComboBox
            // 
            this.profileRoleComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.profileRoleComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.profileRoleComboBox.FormattingEnabled = true;
            this.profileRoleComboBox.Location = new System.Drawing.Point(5, 43);
            this.profileRoleComboBox.Margin = new System.Windows.Forms.Padding(2);
            this.profileRoleComboBox.Name = "profileRoleComboBox";
            this.profileRoleComboBox.Size = new System.Drawing.Size(458, 21);
            this.profileRoleComboBox.TabIndex = 25;
            this.profileRoleComboBox.SelectedValueChanged += new System.EventHandler(this.profileItem_SelectedValueChanged);
            // 
            // profileLocaleCombobox
            // 
            this.profileLocaleCombobox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.profileLocaleCombobox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.profileLocaleCombobox.FormattingEnabled = true;
            this.profileLocaleCombobox.Location = new System.Drawing.Point(5, 18);
            this.profileLocaleCombobox.Margin = new System.Windows.Forms.Padding(2);
            this.profileLocaleCombobox.Name = "profileLocaleCombobox";
            this.profileLocaleCombobox.Size = new System.Drawing.Size(458, 21);
            this.profileLocaleCombobox.TabIndex = 23;
            this.profileLocaleCombobox.SelectedValueChanged += new System.EventHandler(this.profileItem_SelectedValueChanged);
            // 
            // serverBox
            // 
            this.serverBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.serverBox.Controls.Add(this.webServerEdit);
            this.serverBox.Controls.Add(this.webServerCombobox);
            this.serverBox.Location = new System.Drawing.Point(7, 19);
            this.serverBox.Name = "serverBox";
            this.serverBox.Size = new System.Drawing.Size(472, 51);
            this.serverBox.TabIndex = 42;
            this.serverBox.TabStop = false;
            this.serverBox.Text = "Server Location";
            // 
            // webServerEdit
            // 
            this.webServerEdit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Right)));
            this.webServerEdit.BackgroundImage = global::EldeDex.Properties.Resources.edit;
            this.webServerEdit.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.webServerEdit.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.webServerEdit.Location = new System.Drawing.Point(440, 19);
            this.webServerEdit.Name = "webServerEdit";
            this.webServerEdit.Size = new System.Drawing.Size(23, 21);
            this.webServerEdit.TabIndex = 3;
            this.webServerEdit.UseVisualStyleBackColor = true;
            this.webServerEdit.Click += new System.EventHandler(this.webServerEdit_Click);
            // 
            // webServerCombobox
            // 
            this.webServerCombobox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.webServerCombobox.DisplayMember = "url";
            this.webServerCombobox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.webServerCombobox.FormattingEnabled = true;
            this.webServerCombobox.Location = new System.Drawing.Point(5, 19);
            this.webServerCombobox.Name = "webServerCombobox";
            this.webServerCombobox.Size = new System.Drawing.Size(430, 21);
            this.webServerCombobox.TabIndex = 2;
            // 
            // SettingsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(497, 270);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.closeButton);
            this.Name = "SettingsForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "SettingsForm";
            this.Load += new System.EventHandler(this.SettingsForm_Load);
            this.groupBox1.ResumeLayout(false);
            this.addinBox.ResumeLayout(false);
            this.addinBox.PerformLayout();
            this.profileBox.ResumeLayout(false);
            this.serverBox.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button closeButton;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.GroupBox addinBox;
        private System.Windows.Forms.Button updateAddinButton;
        private System.Windows.Forms.Label addinInstalledLabel;
        private System.Windows.Forms.GroupBox profileBox;
        private System.Windows.Forms.ComboBox profileRoleComboBox;
        private System.Windows.Forms.ComboBox profileLocaleCombobox;
        private System.Windows.Forms.GroupBox serverBox;
        private System.Windows.Forms.Button webServerEdit;
        private System.Windows.Forms.ComboBox webServerCombobox;
    }
}
