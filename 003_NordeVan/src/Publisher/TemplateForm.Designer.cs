namespace NordeVan.Publisher
{
    partial class TemplateForm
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TemplateForm));
            this.descriptionBox = new System.Windows.Forms.GroupBox();
            this.ownerLabel = new System.Windows.Forms.Label();
            this.descriptionLabel = new System.Windows.Forms.Label();
            this.codeLabel = new System.Windows.Forms.Label();
            this.isReadOnlyField = new System.Windows.Forms.CheckBox();
            this.ownerField = new System.Windows.Forms.ComboBox();
            this.descriptionField = new System.Windows.Forms.TextBox();
            this.codeField = new System.Windows.Forms.TextBox();
            this.tagsAndTeamsBox = new System.Windows.Forms.GroupBox();
            this.teamsLabel = new System.Windows.Forms.Label();
            this.tagsLabel = new System.Windows.Forms.Label();
            this.teamsField = new System.Windows.Forms.CheckedListBox();
            this.tagsField = new System.Windows.Forms.CheckedListBox();
            this.relatedToBox = new System.Windows.Forms.GroupBox();
            this.activityCodeLookupField = new NordeVan.Publisher.X3EntityLookupField();
            this.legislationLookupField = new NordeVan.Publisher.X3EntityLookupField();
            this.companyLookupField = new NordeVan.Publisher.X3EntityLookupField();
            this.activityCodeLabel = new System.Windows.Forms.Label();
            this.legislationLabel = new System.Windows.Forms.Label();
            this.companyLabel = new System.Windows.Forms.Label();
            this.endpointLabel = new System.Windows.Forms.Label();
            this.purposeLabel = new System.Windows.Forms.Label();
            this.endpointField = new System.Windows.Forms.ComboBox();
            this.purposeField = new System.Windows.Forms.ComboBox();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOk = new System.Windows.Forms.Button();
            this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
            this.descriptionBox.SuspendLayout();
            this.tagsAndTeamsBox.SuspendLayout();
            this.relatedToBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
            this.SuspendLayout();
            // 
            // descriptionBox
            // 
            this.descriptionBox.Controls.Add(this.ownerLabel);
            this.descriptionBox.Controls.Add(this.descriptionLabel);
            this.descriptionBox.Controls.Add(this.codeLabel);
            this.descriptionBox.Controls.Add(this.isReadOnlyField);
            this.descriptionBox.Controls.Add(this.ownerField);
            this.descriptionBox.Controls.Add(this.descriptionField);
            this.descriptionBox.Controls.Add(this.codeField);
            this.descriptionBox.Location = new System.Drawing.Point(12, 12);
            this.descriptionBox.Name = "descriptionBox";
            this.descriptionBox.Size = new System.Drawing.Size(464, 122);
            this.descriptionBox.TabIndex = 0;
            this.descriptionBox.TabStop = false;
            this.descriptionBox.Text = "DESCRIPTION";
            // 
            // ownerLabel
            // 
            this.ownerLabel.AutoSize = true;
            this.ownerLabel.Location = new System.Drawing.Point(8, 74);
            this.ownerLabel.Name = "ownerLabel";
            this.ownerLabel.Size = new System.Drawing.Size(38, 13);
            this.ownerLabel.TabIndex = 7;
            this.ownerLabel.Text = "Owner";
            // 
            // descriptionLabel
            // 
            this.descriptionLabel.AutoSize = true;
            this.descriptionLabel.Location = new System.Drawing.Point(8, 48);
            this.descriptionLabel.Name = "descriptionLabel";
            this.descriptionLabel.Size = new System.Drawing.Size(67, 13);
            this.descriptionLabel.TabIndex = 6;
            this.descriptionLabel.Text = "Description *";
            // 
            // codeLabel
            // 
            this.codeLabel.AutoSize = true;
            this.codeLabel.Location = new System.Drawing.Point(8, 22);
            this.codeLabel.Name = "codeLabel";
            this.codeLabel.Size = new System.Drawing.Size(39, 13);
            this.codeLabel.TabIndex = 5;
            this.codeLabel.Text = "Code *";
            // 
            // isReadOnlyField
            // 
            this.isReadOnlyField.AutoSize = true;
            this.isReadOnlyField.Location = new System.Drawing.Point(8, 100);
            this.isReadOnlyField.Name = "isReadOnlyField";
            this.isReadOnlyField.Size = new System.Drawing.Size(74, 17);
            this.isReadOnlyField.TabIndex = 4;
            this.isReadOnlyField.Text = "Read-only";
            this.isReadOnlyField.UseVisualStyleBackColor = true;
            // 
            // ownerField
            // 
            this.ownerField.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ownerField.FormattingEnabled = true;
            this.ownerField.Location = new System.Drawing.Point(165, 66);
            this.ownerField.Name = "ownerField";
            this.ownerField.Size = new System.Drawing.Size(277, 21);
            this.ownerField.TabIndex = 2;
            // 
            // descriptionField
            // 
            this.descriptionField.Location = new System.Drawing.Point(165, 40);
            this.descriptionField.Name = "descriptionField";
            this.descriptionField.Size = new System.Drawing.Size(277, 20);
            this.descriptionField.TabIndex = 1;
            // 
            // codeField
            // 
            this.codeField.Location = new System.Drawing.Point(165, 14);
            this.codeField.Name = "codeField";
            this.codeField.Size = new System.Drawing.Size(277, 20);
            this.codeField.TabIndex = 0;
            // 
            // tagsAndTeamsBox
            // 
            this.tagsAndTeamsBox.Controls.Add(this.teamsLabel);
            this.tagsAndTeamsBox.Controls.Add(this.tagsLabel);
            this.tagsAndTeamsBox.Controls.Add(this.teamsField);
            this.tagsAndTeamsBox.Controls.Add(this.tagsField);
            this.tagsAndTeamsBox.Location = new System.Drawing.Point(12, 308);
            this.tagsAndTeamsBox.Name = "tagsAndTeamsBox";
            this.tagsAndTeamsBox.Size = new System.Drawing.Size(464, 175);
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
            this.teamsLabel.TabIndex = 12;
            this.teamsLabel.Text = "Teams";
            // 
            // tagsLabel
            // 
            this.tagsLabel.AutoSize = true;
            this.tagsLabel.Location = new System.Drawing.Point(8, 19);
            this.tagsLabel.Name = "tagsLabel";
            this.tagsLabel.Size = new System.Drawing.Size(31, 13);
            this.tagsLabel.TabIndex = 11;
            this.tagsLabel.Text = "Tags";
            // 
            // teamsField
            // 
            this.teamsField.FormattingEnabled = true;
            this.teamsField.Location = new System.Drawing.Point(165, 89);
            this.teamsField.Name = "teamsField";
            this.teamsField.Size = new System.Drawing.Size(277, 64);
            this.teamsField.TabIndex = 1;
            // 
            // tagsField
            // 
            this.tagsField.FormattingEnabled = true;
            this.tagsField.Location = new System.Drawing.Point(165, 19);
            this.tagsField.Name = "tagsField";
            this.tagsField.Size = new System.Drawing.Size(277, 64);
            this.tagsField.TabIndex = 0;
            // 
            // relatedToBox
            // 
            this.relatedToBox.Controls.Add(this.activityCodeLookupField);
            this.relatedToBox.Controls.Add(this.legislationLookupField);
            this.relatedToBox.Controls.Add(this.companyLookupField);
            this.relatedToBox.Controls.Add(this.activityCodeLabel);
            this.relatedToBox.Controls.Add(this.legislationLabel);
            this.relatedToBox.Controls.Add(this.companyLabel);
            this.relatedToBox.Controls.Add(this.endpointLabel);
            this.relatedToBox.Controls.Add(this.purposeLabel);
            this.relatedToBox.Controls.Add(this.endpointField);
            this.relatedToBox.Controls.Add(this.purposeField);
            this.relatedToBox.Location = new System.Drawing.Point(12, 140);
            this.relatedToBox.Name = "relatedToBox";
            this.relatedToBox.Size = new System.Drawing.Size(464, 162);
            this.relatedToBox.TabIndex = 2;
            this.relatedToBox.TabStop = false;
            this.relatedToBox.Text = "RELATED TO";
            // 
            // activityCodeLookupField
            // 
            this.activityCodeLookupField.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.activityCodeLookupField.Endpoint = null;
            this.activityCodeLookupField.Location = new System.Drawing.Point(165, 127);
            this.activityCodeLookupField.LookupFormTitle = null;
            this.activityCodeLookupField.Name = "activityCodeLookupField";
            this.activityCodeLookupField.SelectedItem = null;
            this.activityCodeLookupField.Size = new System.Drawing.Size(277, 20);
            this.activityCodeLookupField.TabIndex = 13;
            this.activityCodeLookupField.X3Entity = null;
            this.activityCodeLookupField.X3EntityCode = null;
            this.activityCodeLookupField.X3EntityDescription = null;
            // 
            // legislationLookupField
            // 
            this.legislationLookupField.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.legislationLookupField.Endpoint = null;
            this.legislationLookupField.Location = new System.Drawing.Point(165, 100);
            this.legislationLookupField.LookupFormTitle = null;
            this.legislationLookupField.Name = "legislationLookupField";
            this.legislationLookupField.SelectedItem = null;
            this.legislationLookupField.Size = new System.Drawing.Size(277, 20);
            this.legislationLookupField.TabIndex = 12;
            this.legislationLookupField.X3Entity = null;
            this.legislationLookupField.X3EntityCode = null;
            this.legislationLookupField.X3EntityDescription = null;
            // 
            // companyLookupField
            // 
            this.companyLookupField.Endpoint = null;
            this.companyLookupField.Location = new System.Drawing.Point(165, 74);
            this.companyLookupField.LookupFormTitle = null;
            this.companyLookupField.Name = "companyLookupField";
            this.companyLookupField.SelectedItem = null;
            this.companyLookupField.Size = new System.Drawing.Size(277, 20);
            this.companyLookupField.TabIndex = 11;
            this.companyLookupField.X3Entity = null;
            this.companyLookupField.X3EntityCode = null;
            this.companyLookupField.X3EntityDescription = null;
            // 
            // activityCodeLabel
            // 
            this.activityCodeLabel.AutoSize = true;
            this.activityCodeLabel.Location = new System.Drawing.Point(8, 130);
            this.activityCodeLabel.Name = "activityCodeLabel";
            this.activityCodeLabel.Size = new System.Drawing.Size(68, 13);
            this.activityCodeLabel.TabIndex = 10;
            this.activityCodeLabel.Text = "Activity code";
            // 
            // legislationLabel
            // 
            this.legislationLabel.AutoSize = true;
            this.legislationLabel.Location = new System.Drawing.Point(5, 103);
            this.legislationLabel.Name = "legislationLabel";
            this.legislationLabel.Size = new System.Drawing.Size(57, 13);
            this.legislationLabel.TabIndex = 9;
            this.legislationLabel.Text = "Legislation";
            // 
            // companyLabel
            // 
            this.companyLabel.AutoSize = true;
            this.companyLabel.Location = new System.Drawing.Point(5, 76);
            this.companyLabel.Name = "companyLabel";
            this.companyLabel.Size = new System.Drawing.Size(51, 13);
            this.companyLabel.TabIndex = 8;
            this.companyLabel.Text = "Company";
            // 
            // endpointLabel
            // 
            this.endpointLabel.AutoSize = true;
            this.endpointLabel.Location = new System.Drawing.Point(5, 49);
            this.endpointLabel.Name = "endpointLabel";
            this.endpointLabel.Size = new System.Drawing.Size(49, 13);
            this.endpointLabel.TabIndex = 7;
            this.endpointLabel.Text = "Endpoint";
            // 
            // purposeLabel
            // 
            this.purposeLabel.AutoSize = true;
            this.purposeLabel.Location = new System.Drawing.Point(8, 22);
            this.purposeLabel.Name = "purposeLabel";
            this.purposeLabel.Size = new System.Drawing.Size(46, 13);
            this.purposeLabel.TabIndex = 6;
            this.purposeLabel.Text = "Purpose";
            // 
            // endpointField
            // 
            this.endpointField.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.endpointField.FormattingEnabled = true;
            this.endpointField.Location = new System.Drawing.Point(165, 46);
            this.endpointField.Name = "endpointField";
            this.endpointField.Size = new System.Drawing.Size(277, 21);
            this.endpointField.TabIndex = 1;
            // 
            // purposeField
            // 
            this.purposeField.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.purposeField.FormattingEnabled = true;
            this.purposeField.Location = new System.Drawing.Point(165, 19);
            this.purposeField.Name = "purposeField";
            this.purposeField.Size = new System.Drawing.Size(277, 21);
            this.purposeField.TabIndex = 0;
            // 
            // btnCancel
            // 
            // Mono validates the field left even under AutoValidate.EnableAllowFocusChange and drops the click; .NET lets it through either way.
            this.btnCancel.CausesValidation = false;
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(401, 489);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnOk
            // 
            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOk.Location = new System.Drawing.Point(320, 489);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(75, 23);
            this.btnOk.TabIndex = 4;
            this.btnOk.Text = "Ok";
            this.btnOk.UseVisualStyleBackColor = true;
            // 
            // errorProvider1
            // 
            this.errorProvider1.ContainerControl = this;
            // 
            // TemplateForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(488, 526);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.relatedToBox);
            this.Controls.Add(this.tagsAndTeamsBox);
            this.Controls.Add(this.descriptionBox);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "TemplateForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Publish Document Template";
            this.descriptionBox.ResumeLayout(false);
            this.descriptionBox.PerformLayout();
            this.tagsAndTeamsBox.ResumeLayout(false);
            this.tagsAndTeamsBox.PerformLayout();
            this.relatedToBox.ResumeLayout(false);
            this.relatedToBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.GroupBox descriptionBox;
        private System.Windows.Forms.GroupBox tagsAndTeamsBox;
        private System.Windows.Forms.GroupBox relatedToBox;
        private System.Windows.Forms.TextBox codeField;
        private System.Windows.Forms.TextBox descriptionField;
        private System.Windows.Forms.ComboBox ownerField;
        private System.Windows.Forms.CheckBox isReadOnlyField;
        private System.Windows.Forms.ComboBox purposeField;
        private System.Windows.Forms.ComboBox endpointField;
        private System.Windows.Forms.Label codeLabel;
        private System.Windows.Forms.CheckedListBox teamsField;
        private System.Windows.Forms.CheckedListBox tagsField;
        private System.Windows.Forms.Label ownerLabel;
        private System.Windows.Forms.Label descriptionLabel;
        private System.Windows.Forms.Label teamsLabel;
        private System.Windows.Forms.Label tagsLabel;
        private System.Windows.Forms.Label activityCodeLabel;
        private System.Windows.Forms.Label legislationLabel;
        private System.Windows.Forms.Label companyLabel;
        private System.Windows.Forms.Label endpointLabel;
        private System.Windows.Forms.Label purposeLabel;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.ErrorProvider errorProvider1;
        private X3EntityLookupField companyLookupField;
        private X3EntityLookupField activityCodeLookupField;
        private X3EntityLookupField legislationLookupField;
    }
}
