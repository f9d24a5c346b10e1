namespace NordeVan.Publisher
{
    partial class DocumentForm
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

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DocumentForm));
            this.descriptionBox = new System.Windows.Forms.GroupBox();
            this.isReadOnlyField = new System.Windows.Forms.CheckBox();
            this.storageVolumeLabel = new System.Windows.Forms.Label();
            this.ownerLabel = new System.Windows.Forms.Label();
            this.storageVolumeField = new System.Windows.Forms.ComboBox();
            this.ownerField = new System.Windows.Forms.ComboBox();
            this.descriptionLabel = new System.Windows.Forms.Label();
            this.descriptionField = new System.Windows.Forms.TextBox();
            this.tagsAndTeamsBox = new System.Windows.Forms.GroupBox();
            this.teamsLabel = new System.Windows.Forms.Label();
            this.tagsLabel = new System.Windows.Forms.Label();
            this.teamsField = new System.Windows.Forms.CheckedListBox();
            this.tagsField = new System.Windows.Forms.CheckedListBox();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
            this.descriptionBox.SuspendLayout();
            this.tagsAndTeamsBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
            this.SuspendLayout();
            // 
            // descriptionBox
            // 
            this.descriptionBox.Controls.Add(this.isReadOnlyField);
            this.descriptionBox.Controls.Add(this.storageVolumeLabel);
            this.descriptionBox.Controls.Add(this.ownerLabel);
            this.descriptionBox.Controls.Add(this.storageVolumeField);
            this.descriptionBox.Controls.Add(this.ownerField);
            this.descriptionBox.Controls.Add(this.descriptionLabel);
            this.descriptionBox.Controls.Add(this.descriptionField);
            this.descriptionBox.Location = new System.Drawing.Point(12, 12);
            this.descriptionBox.Name = "descriptionBox";
            this.descriptionBox.Size = new System.Drawing.Size(456, 131);
            this.descriptionBox.TabIndex = 0;
            this.descriptionBox.TabStop = false;
            this.descriptionBox.Text = "DESCRIPTION";
            // 
            // isReadOnlyField
            // 
            this.isReadOnlyField.AutoSize = true;
            this.isReadOnlyField.Location = new System.Drawing.Point(9, 105);
            this.isReadOnlyField.Name = "isReadOnlyField";
            this.isReadOnlyField.Size = new System.Drawing.Size(74, 17);
            this.isReadOnlyField.TabIndex = 6;
            this.isReadOnlyField.Text = "Read-only";
            this.isReadOnlyField.UseVisualStyleBackColor = true;
            // 
            // storageVolumeLabel
            // 
            this.storageVolumeLabel.AutoSize = true;
            this.storageVolumeLabel.Location = new System.Drawing.Point(9, 76);
            this.storageVolumeLabel.Name = "storageVolumeLabel";
            this.storageVolumeLabel.Size = new System.Drawing.Size(81, 13);
            this.storageVolumeLabel.TabIndex = 5;
            this.storageVolumeLabel.Text = "Storage volume";
            // 
            // ownerLabel
            // 
            this.ownerLabel.AutoSize = true;
            this.ownerLabel.Location = new System.Drawing.Point(9, 49);
            this.ownerLabel.Name = "ownerLabel";
            this.ownerLabel.Size = new System.Drawing.Size(38, 13);
            this.ownerLabel.TabIndex = 4;
            this.ownerLabel.Text = "Owner";
            // 
            // storageVolumeField
            // 
            this.storageVolumeField.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.storageVolumeField.FormattingEnabled = true;
            this.storageVolumeField.Location = new System.Drawing.Point(161, 73);
            this.storageVolumeField.Name = "storageVolumeField";
            this.storageVolumeField.Size = new System.Drawing.Size(270, 21);
            this.storageVolumeField.TabIndex = 3;
            // 
            // ownerField
            // 
            this.ownerField.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ownerField.FormattingEnabled = true;
            this.ownerField.Location = new System.Drawing.Point(161, 46);
            this.ownerField.Name = "ownerField";
            this.ownerField.Size = new System.Drawing.Size(270, 21);
            this.ownerField.TabIndex = 2;
            // 
            // descriptionLabel
            // 
            this.descriptionLabel.AutoSize = true;
            this.descriptionLabel.Location = new System.Drawing.Point(9, 22);
            this.descriptionLabel.Name = "descriptionLabel";
            this.descriptionLabel.Size = new System.Drawing.Size(67, 13);
            this.descriptionLabel.TabIndex = 1;
            this.descriptionLabel.Text = "Description *";
            // 
            // descriptionField
            // 
            this.descriptionField.Location = new System.Drawing.Point(161, 19);
            this.descriptionField.Name = "descriptionField";
            this.descriptionField.Size = new System.Drawing.Size(270, 20);
            this.descriptionField.TabIndex = 0;
            // 
            // tagsAndTeamsBox
            // 
            this.tagsAndTeamsBox.Controls.Add(this.teamsLabel);
            this.tagsAndTeamsBox.Controls.Add(this.tagsLabel);
            this.tagsAndTeamsBox.Controls.Add(this.teamsField);
            this.tagsAndTeamsBox.Controls.Add(this.tagsField);
            this.tagsAndTeamsBox.Location = new System.Drawing.Point(13, 149);
            this.tagsAndTeamsBox.Name = "tagsAndTeamsBox";
            this.tagsAndTeamsBox.Size = new System.Drawing.Size(455, 162);
            this.tagsAndTeamsBox.TabIndex = 1;
            this.tagsAndTeamsBox.TabStop = false;
            this.tagsAndTeamsBox.Text = "TAGS AND TEAMS";
            // 
            // teamsLabel
            // 
            this.teamsLabel.AutoSize = true;
            this.teamsLabel.Location = new System.Drawing.Point(8, 89);
            this.teamsLabel.Name = "teamsLabel";
            this.teamsLabel.Size = new System.Drawing.Size(39, 13);
            this.teamsLabel.TabIndex = 3;
            this.teamsLabel.Text = "Teams";
            // 
            // tagsLabel
            // 
            this.tagsLabel.AutoSize = true;
            this.tagsLabel.Location = new System.Drawing.Point(8, 19);
            this.tagsLabel.Name = "tagsLabel";
            this.tagsLabel.Size = new System.Drawing.Size(31, 13);
            this.tagsLabel.TabIndex = 2;
            this.tagsLabel.Text = "Tags";
            // 
            // teamsField
            // 
            this.teamsField.FormattingEnabled = true;
            this.teamsField.Location = new System.Drawing.Point(160, 89);
            this.teamsField.Name = "teamsField";
            this.teamsField.Size = new System.Drawing.Size(270, 64);
            this.teamsField.TabIndex = 1;
            // 
            // tagsField
            // 
            this.tagsField.FormattingEnabled = true;
            this.tagsField.Location = new System.Drawing.Point(160, 19);
            this.tagsField.Name = "tagsField";
            this.tagsField.Size = new System.Drawing.Size(270, 64);
            this.tagsField.TabIndex = 0;
            // 
            // btnOk
            // 
            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOk.Location = new System.Drawing.Point(312, 317);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(75, 23);
            this.btnOk.TabIndex = 2;
            this.btnOk.Text = "Ok";
            this.btnOk.UseVisualStyleBackColor = true;
            // 
            // btnCancel
            // 
            // Mono validates the field left even under AutoValidate.EnableAllowFocusChange and drops the click; .NET lets it through either way.
            this.btnCancel.CausesValidation = false;
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(393, 317);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // errorProvider1
            // 
            this.errorProvider1.ContainerControl = this;
            // 
            // DocumentForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(480, 353);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.tagsAndTeamsBox);
            this.Controls.Add(this.descriptionBox);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "DocumentForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Publish Document";
            this.descriptionBox.ResumeLayout(false);
            this.descriptionBox.PerformLayout();
            this.tagsAndTeamsBox.ResumeLayout(false);
            this.tagsAndTeamsBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.GroupBox descriptionBox;
        private System.Windows.Forms.TextBox descriptionField;
        private System.Windows.Forms.GroupBox tagsAndTeamsBox;
        private System.Windows.Forms.CheckBox isReadOnlyField;
        private System.Windows.Forms.Label storageVolumeLabel;
        private System.Windows.Forms.Label ownerLabel;
        private System.Windows.Forms.ComboBox storageVolumeField;
        private System.Windows.Forms.ComboBox ownerField;
        private System.Windows.Forms.Label descriptionLabel;
        private System.Windows.Forms.Label teamsLabel;
        private System.Windows.Forms.Label tagsLabel;
        private System.Windows.Forms.CheckedListBox teamsField;
        private System.Windows.Forms.CheckedListBox tagsField;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.ErrorProvider errorProvider1;
    }
}
