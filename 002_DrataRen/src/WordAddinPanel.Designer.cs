namespace DrataRen
{
    partial class WordAddinPanel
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WordAddinPanel));
            this.tabControl = new System.Windows.Forms.TabControl();
            this.settingTabPage = new System.Windows.Forms.TabPage();
            this.resourceLinkLabel = new System.Windows.Forms.LinkLabel();
            this.docBox = new System.Windows.Forms.GroupBox();
            this.documentLinkLabel = new System.Windows.Forms.LinkLabel();
            this.templateLinkLabel = new System.Windows.Forms.LinkLabel();
            this.modeLabel = new System.Windows.Forms.Label();
            this.addinBox = new System.Windows.Forms.GroupBox();
            this.updateAddinButton = new System.Windows.Forms.Button();
            this.addinInstalledLabel = new System.Windows.Forms.Label();
            this.profileBox = new System.Windows.Forms.GroupBox();
            this.roleComboBox = new System.Windows.Forms.ComboBox();
            this.endpointComboBox = new System.Windows.Forms.ComboBox();
            this.localeCombobox = new System.Windows.Forms.ComboBox();
            this.serverBox = new System.Windows.Forms.GroupBox();
            this.webServerCombobox = new System.Windows.Forms.ComboBox();
            this.fieldsTabPage = new System.Windows.Forms.TabPage();
            this.drawDefaultButton = new System.Windows.Forms.Button();
            this.treeViewFields = new System.Windows.Forms.TreeView();
            this.webServerEdit = new System.Windows.Forms.Button();
            this.tabControl.SuspendLayout();
            this.settingTabPage.SuspendLayout();
            this.docBox.SuspendLayout();
            this.addinBox.SuspendLayout();
            this.profileBox.SuspendLayout();
            this.serverBox.SuspendLayout();
            this.fieldsTabPage.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl
            // 
            this.tabControl.Controls.Add(this.settingTabPage);
            this.tabControl.Controls.Add(this.fieldsTabPage);
            resources.ApplyResources(this.tabControl, "tabControl");
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            // 
            // settingTabPage
            // 
            this.settingTabPage.Controls.Add(this.docBox);
            this.settingTabPage.Controls.Add(this.addinBox);
            this.settingTabPage.Controls.Add(this.profileBox);
            this.settingTabPage.Controls.Add(this.serverBox);
            resources.ApplyResources(this.settingTabPage, "settingTabPage");
            this.settingTabPage.Name = "settingTabPage";
            this.settingTabPage.UseVisualStyleBackColor = true;
            // 
            // resourceLinkLabel
            // 
            resources.ApplyResources(this.resourceLinkLabel, "resourceLinkLabel");
            this.resourceLinkLabel.AutoEllipsis = true;
            this.resourceLinkLabel.Name = "resourceLinkLabel";
            this.resourceLinkLabel.TabStop = true;
            this.resourceLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.resourceLinkLabel_LinkClicked);
            // 
            // docBox
            // 
            resources.ApplyResources(this.docBox, "docBox");
            this.docBox.Controls.Add(this.resourceLinkLabel);
            this.docBox.Controls.Add(this.documentLinkLabel);
            this.docBox.Controls.Add(this.templateLinkLabel);
            this.docBox.Controls.Add(this.modeLabel);
            this.docBox.Name = "docBox";
            this.docBox.TabStop = false;
            // 
            // documentLinkLabel
            // 
            resources.ApplyResources(this.documentLinkLabel, "documentLinkLabel");
            this.documentLinkLabel.AutoEllipsis = true;
            this.documentLinkLabel.Name = "documentLinkLabel";
            this.documentLinkLabel.TabStop = true;
            this.documentLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.documentLinkLabel_LinkClicked);
            // 
            // templateLinkLabel
            // 
            resources.ApplyResources(this.templateLinkLabel, "templateLinkLabel");
            this.templateLinkLabel.AutoEllipsis = true;
            this.templateLinkLabel.Name = "templateLinkLabel";
            this.templateLinkLabel.TabStop = true;
            this.templateLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.templateLinkLabel_LinkClicked);
            // 
            // modeLabel
            // 
            resources.ApplyResources(this.modeLabel, "modeLabel");
            this.modeLabel.AutoEllipsis = true;
            this.modeLabel.Name = "modeLabel";
            // 
            // addinBox
            // 
            resources.ApplyResources(this.addinBox, "addinBox");
            this.addinBox.Controls.Add(this.updateAddinButton);
            this.addinBox.Controls.Add(this.addinInstalledLabel);
            this.addinBox.Name = "addinBox";
            this.addinBox.TabStop = false;
            // 
            // updateAddinButton
            // 
            resources.ApplyResources(this.updateAddinButton, "updateAddinButton");
            this.updateAddinButton.Name = "updateAddinButton";
            this.updateAddinButton.UseVisualStyleBackColor = true;
            this.updateAddinButton.Click += new System.EventHandler(this.updateAddinButton_Click);
            // 
            // addinInstalledLabel
            // 
            this.addinInstalledLabel.AutoEllipsis = true;
            resources.ApplyResources(this.addinInstalledLabel, "addinInstalledLabel");
            this.addinInstalledLabel.Name = "addinInstalledLabel";
            // 
            // profileBox
            // 
            resources.ApplyResources(this.profileBox, "profileBox");
            this.profileBox.Controls.Add(this.roleComboBox);
            this.profileBox.Controls.Add(this.endpointComboBox);
            this.profileBox.Controls.Add(this.localeCombobox);
            this.profileBox.Name = "profileBox";
            this.profileBox.TabStop = false;
            // 
            // roleComboBox
            // 
            resources.ApplyResources(this.roleComboBox, "roleComboBox");
            this.roleComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.roleComboBox.FormattingEnabled = true;
            this.roleComboBox.Name = "roleComboBox";
            this.roleComboBox.SelectedValueChanged += new System.EventHandler(this.profileItem_SelectedValueChanged);
            // 
            // endpointComboBox
            // 
            resources.ApplyResources(this.endpointComboBox, "endpointComboBox");
            this.endpointComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.endpointComboBox.FormattingEnabled = true;
            this.endpointComboBox.Name = "endpointComboBox";
            this.endpointComboBox.SelectedValueChanged += new System.EventHandler(this.profileItem_SelectedValueChanged);
            // 
            // localeCombobox
            // 
            resources.ApplyResources(this.localeCombobox, "localeCombobox");
            this.localeCombobox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.localeCombobox.FormattingEnabled = true;
            this.localeCombobox.Name = "localeCombobox";
            this.localeCombobox.SelectedValueChanged += new System.EventHandler(this.profileItem_SelectedValueChanged);
            // 
            // serverBox
            // 
            resources.ApplyResources(this.serverBox, "serverBox");
            this.serverBox.Controls.Add(this.webServerEdit);
            this.serverBox.Controls.Add(this.webServerCombobox);
            this.serverBox.Name = "serverBox";
            this.serverBox.TabStop = false;
            // 
            // webServerCombobox
            // 
            resources.ApplyResources(this.webServerCombobox, "webServerCombobox");
            this.webServerCombobox.DisplayMember = "url";
            this.webServerCombobox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.webServerCombobox.FormattingEnabled = true;
            this.webServerCombobox.Name = "webServerCombobox";
            this.webServerCombobox.SelectedValueChanged += new System.EventHandler(this.webServerCombobox_SelectedValueChanged);
            // 
            // fieldsTabPage
            // 
            this.fieldsTabPage.Controls.Add(this.drawDefaultButton);
            this.fieldsTabPage.Controls.Add(this.treeViewFields);
            resources.ApplyResources(this.fieldsTabPage, "fieldsTabPage");
            this.fieldsTabPage.Name = "fieldsTabPage";
            this.fieldsTabPage.UseVisualStyleBackColor = true;
            // 
            // drawDefaultButton
            // 
            resources.ApplyResources(this.drawDefaultButton, "drawDefaultButton");
            this.drawDefaultButton.Name = "drawDefaultButton";
            this.drawDefaultButton.UseVisualStyleBackColor = true;
            this.drawDefaultButton.Click += new System.EventHandler(this.drawDefaultButton_Click);
            // 
            // treeViewFields
            // 
            this.treeViewFields.AccessibleRole = System.Windows.Forms.AccessibleRole.Indicator;
            resources.ApplyResources(this.treeViewFields, "treeViewFields");
            this.treeViewFields.Name = "treeViewFields";
            this.treeViewFields.NodeMouseDoubleClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.ReportingTemplatePane_NodeMouseDoubleClick);
            // 
            // webServerEdit
            // 
            resources.ApplyResources(this.webServerEdit, "webServerEdit");
            this.webServerEdit.BackgroundImage = global::DrataRen.Properties.Resources.edit;
            this.webServerEdit.Name = "webServerEdit";
            this.webServerEdit.UseVisualStyleBackColor = true;
            this.webServerEdit.Click += new System.EventHandler(this.webServerEdit_Click);
            // 
            // WordAddinPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tabControl);
            this.Name = "WordAddinPanel";
            this.tabControl.ResumeLayout(false);
            this.settingTabPage.ResumeLayout(false);
            this.docBox.ResumeLayout(false);
            this.addinBox.ResumeLayout(false);
            this.addinBox.PerformLayout();
            this.profileBox.ResumeLayout(false);
            this.serverBox.ResumeLayout(false);
            this.fieldsTabPage.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.TabControl tabControl;
        private System.Windows.Forms.TabPage settingTabPage;
        private System.Windows.Forms.GroupBox addinBox;
        private System.Windows.Forms.Button updateAddinButton;
        private System.Windows.Forms.Label addinInstalledLabel;
        private System.Windows.Forms.GroupBox profileBox;
        private System.Windows.Forms.ComboBox roleComboBox;
        private System.Windows.Forms.ComboBox endpointComboBox;
        private System.Windows.Forms.ComboBox localeCombobox;
        private System.Windows.Forms.GroupBox serverBox;
        private System.Windows.Forms.Button webServerEdit;
        private System.Windows.Forms.ComboBox webServerCombobox;
        private System.Windows.Forms.TabPage fieldsTabPage;
        private System.Windows.Forms.TreeView treeViewFields;
        private System.Windows.Forms.Button drawDefaultButton;
        private System.Windows.Forms.LinkLabel resourceLinkLabel;
        private System.Windows.Forms.GroupBox docBox;
        private System.Windows.Forms.LinkLabel documentLinkLabel;
        private System.Windows.Forms.LinkLabel templateLinkLabel;
        private System.Windows.Forms.Label modeLabel;
    }
}
