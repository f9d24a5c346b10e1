namespace DrataRen
{
    partial class Ribbon : Microsoft.Office.Tools.Ribbon.RibbonBase
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public Ribbon()
            : base(Globals.Factory.GetRibbonFactory())
        {
            InitializeComponent();
        }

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

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Ribbon));
            this.sageTab = this.Factory.CreateRibbonTab();
            this.mainGroup = this.Factory.CreateRibbonGroup();
            this.loginButton = this.Factory.CreateRibbonButton();
            this.logoutButton = this.Factory.CreateRibbonButton();
            this.settingButton = this.Factory.CreateRibbonButton();
            this.dataGroup = this.Factory.CreateRibbonGroup();
            this.refreshButton = this.Factory.CreateRibbonButton();
            this.previewButton = this.Factory.CreateRibbonButton();
            this.designFormButton = this.Factory.CreateRibbonToggleButton();
            this.publishGroup = this.Factory.CreateRibbonGroup();
            this.publishButton = this.Factory.CreateRibbonButton();
            this.publishAsDocButton = this.Factory.CreateRibbonButton();
            this.publishAsTemplateButton = this.Factory.CreateRibbonButton();
            this.publishMailMergeButton = this.Factory.CreateRibbonButton();
            this.sageTab.SuspendLayout();
            this.mainGroup.SuspendLayout();
            this.dataGroup.SuspendLayout();
            this.publishGroup.SuspendLayout();
            this.SuspendLayout();
            // 
            // sageTab
            // 
            this.sageTab.Groups.Add(this.mainGroup);
            this.sageTab.Groups.Add(this.dataGroup);
            this.sageTab.Groups.Add(this.publishGroup);
            resources.ApplyResources(this.sageTab, "sageTab");
            this.sageTab.Name = "sageTab";
            // 
            // mainGroup
            // 
            this.mainGroup.Items.Add(this.loginButton);
            this.mainGroup.Items.Add(this.logoutButton);
            this.mainGroup.Items.Add(this.settingButton);
            resources.ApplyResources(this.mainGroup, "mainGroup");
            this.mainGroup.Name = "mainGroup";
            // 
            // loginButton
            // 
            this.loginButton.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.loginButton.Image = global::DrataRen.Properties.Resources.connect;
            resources.ApplyResources(this.loginButton, "loginButton");
            this.loginButton.Name = "loginButton";
            this.loginButton.ShowImage = true;
            this.loginButton.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.loginButton_Click);
            // 
            // logoutButton
            // 
            this.logoutButton.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.logoutButton.Image = global::DrataRen.Properties.Resources.logout;
            resources.ApplyResources(this.logoutButton, "logoutButton");
            this.logoutButton.Name = "logoutButton";
            this.logoutButton.ShowImage = true;
            this.logoutButton.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.logoutButton_Click);
            // 
            // settingButton
            // 
            this.settingButton.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.settingButton.Image = global::DrataRen.Properties.Resources.settings;
            resources.ApplyResources(this.settingButton, "settingButton");
            this.settingButton.Name = "settingButton";
            this.settingButton.ShowImage = true;
            this.settingButton.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.settingButton_Click);
            // 
            // dataGroup
            // 
            this.dataGroup.Items.Add(this.refreshButton);
            this.dataGroup.Items.Add(this.previewButton);
            this.dataGroup.Items.Add(this.designFormButton);
            resources.ApplyResources(this.dataGroup, "dataGroup");
            this.dataGroup.Name = "dataGroup";
            // 
            // refreshButton
            // 
            this.refreshButton.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.refreshButton.Image = global::DrataRen.Properties.Resources.refreshData;
            resources.ApplyResources(this.refreshButton, "refreshButton");
            this.refreshButton.Name = "refreshButton";
            this.refreshButton.ShowImage = true;
            this.refreshButton.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.refreshButton_Click);
            // 
            // previewButton
            // 
            this.previewButton.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.previewButton.Image = global::DrataRen.Properties.Resources.preview;
            resources.ApplyResources(this.previewButton, "previewButton");
            this.previewButton.Name = "previewButton";
            this.previewButton.ShowImage = true;
            this.previewButton.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.refreshButton_Click);
            // 
            // designFormButton
            // 
            this.designFormButton.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.designFormButton.Image = global::DrataRen.Properties.Resources.designForm;
            resources.ApplyResources(this.designFormButton, "designFormButton");
            this.designFormButton.Name = "designFormButton";
            this.designFormButton.ShowImage = true;
            this.designFormButton.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.designFormButton_Click);
            // 
            // publishGroup
            // 
            this.publishGroup.Items.Add(this.publishButton);
            this.publishGroup.Items.Add(this.publishAsDocButton);
            this.publishGroup.Items.Add(this.publishAsTemplateButton);
            this.publishGroup.Items.Add(this.publishMailMergeButton);
            resources.ApplyResources(this.publishGroup, "publishGroup");
            this.publishGroup.Name = "publishGroup";
            // 
            // publishButton
            // 
            this.publishButton.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.publishButton.Image = global::DrataRen.Properties.Resources.save;
            resources.ApplyResources(this.publishButton, "publishButton");
            this.publishButton.Name = "publishButton";
            this.publishButton.ShowImage = true;
            this.publishButton.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.buttonPublish_Click);
            // 
            // publishAsDocButton
            // 
            this.publishAsDocButton.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.publishAsDocButton.Image = global::DrataRen.Properties.Resources.sauvegarder;
            resources.ApplyResources(this.publishAsDocButton, "publishAsDocButton");
            this.publishAsDocButton.Name = "publishAsDocButton";
            this.publishAsDocButton.ShowImage = true;
            this.publishAsDocButton.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.publishAs_Click);
            // 
            // publishAsTemplateButton
            // 
            this.publishAsTemplateButton.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.publishAsTemplateButton.Image = global::DrataRen.Properties.Resources.sauvegarder2;
            resources.ApplyResources(this.publishAsTemplateButton, "publishAsTemplateButton");
            this.publishAsTemplateButton.Name = "publishAsTemplateButton";
            this.publishAsTemplateButton.ShowImage = true;
            this.publishAsTemplateButton.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.publishAs_Click);
            // 
            // publishMailMergeButton
            // 
            this.publishMailMergeButton.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.publishMailMergeButton.Image = global::DrataRen.Properties.Resources.mailmerge;
            resources.ApplyResources(this.publishMailMergeButton, "publishMailMergeButton");
            this.publishMailMergeButton.Name = "publishMailMergeButton";
            this.publishMailMergeButton.ShowImage = true;
            this.publishMailMergeButton.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.publishAs_Click);
            // 
            // Ribbon
            // 
            this.Name = "Ribbon";
            this.RibbonType = "Microsoft.Word.Document";
            this.Tabs.Add(this.sageTab);
            this.sageTab.ResumeLayout(false);
            this.sageTab.PerformLayout();
            this.mainGroup.ResumeLayout(false);
            this.mainGroup.PerformLayout();
            this.dataGroup.ResumeLayout(false);
            this.dataGroup.PerformLayout();
            this.publishGroup.ResumeLayout(false);
            this.publishGroup.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        internal Microsoft.Office.Tools.Ribbon.RibbonTab sageTab;
        internal Microsoft.Office.Tools.Ribbon.RibbonGroup mainGroup;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton loginButton;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton logoutButton;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton settingButton;
        internal Microsoft.Office.Tools.Ribbon.RibbonGroup dataGroup;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton refreshButton;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton previewButton;
        internal Microsoft.Office.Tools.Ribbon.RibbonToggleButton designFormButton;
        internal Microsoft.Office.Tools.Ribbon.RibbonGroup publishGroup;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton publishButton;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton publishAsDocButton;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton publishAsTemplateButton;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton publishMailMergeButton;
    }
}
