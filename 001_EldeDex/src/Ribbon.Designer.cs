namespace EldeDex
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
            this.InitializeComponent();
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
            this.datasourceBtn = this.Factory.CreateRibbonButton();
            this.recordsGroup = this.Factory.CreateRibbonGroup();
            this.fetchMoveToFirst = this.Factory.CreateRibbonButton();
            this.fetchMoveToPrevious = this.Factory.CreateRibbonButton();
            this.fetchMoveToNext = this.Factory.CreateRibbonButton();
            this.fetchMoveToLast = this.Factory.CreateRibbonButton();
            this.publishGroup = this.Factory.CreateRibbonGroup();
            this.publishButton = this.Factory.CreateRibbonButton();
            this.publishAsDocButton = this.Factory.CreateRibbonButton();
            this.publishAsTemplateButton = this.Factory.CreateRibbonButton();
            this.sageTab.SuspendLayout();
            this.mainGroup.SuspendLayout();
            this.dataGroup.SuspendLayout();
            this.recordsGroup.SuspendLayout();
            this.publishGroup.SuspendLayout();
            this.SuspendLayout();
            // 
            // sageTab
            // 
            this.sageTab.Groups.Add(this.mainGroup);
            this.sageTab.Groups.Add(this.dataGroup);
            this.sageTab.Groups.Add(this.recordsGroup);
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
            this.loginButton.Image = global::EldeDex.Properties.Resources.connect;
            resources.ApplyResources(this.loginButton, "loginButton");
            this.loginButton.Name = "loginButton";
            this.loginButton.ShowImage = true;
            this.loginButton.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.logonButton_Click);
            // 
            // logoutButton
            // 
            this.logoutButton.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.logoutButton.Image = global::EldeDex.Properties.Resources.logout;
            resources.ApplyResources(this.logoutButton, "logoutButton");
            this.logoutButton.Name = "logoutButton";
            this.logoutButton.ShowImage = true;
            this.logoutButton.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.logoutButton_Click);
            // 
            // settingButton
            // 
            this.settingButton.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.settingButton.Image = global::EldeDex.Properties.Resources.settings;
            resources.ApplyResources(this.settingButton, "settingButton");
            this.settingButton.Name = "settingButton";
            this.settingButton.ShowImage = true;
            this.settingButton.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.settingButton_Click);
            // 
            // dataGroup
            // 
            this.dataGroup.Items.Add(this.refreshButton);
            this.dataGroup.Items.Add(this.datasourceBtn);
            resources.ApplyResources(this.dataGroup, "dataGroup");
            this.dataGroup.Name = "dataGroup";
            // 
            // refreshButton
            // 
            this.refreshButton.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            resources.ApplyResources(this.refreshButton, "refreshButton");
            this.refreshButton.Image = global::EldeDex.Properties.Resources.refreshData;
            this.refreshButton.Name = "refreshButton";
            this.refreshButton.ShowImage = true;
            this.refreshButton.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.refreshButton_Click);
            // 
            // datasourceBtn
            // 
            this.datasourceBtn.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.datasourceBtn.Image = global::EldeDex.Properties.Resources.datasourceSettings;
            resources.ApplyResources(this.datasourceBtn, "datasourceBtn");
            this.datasourceBtn.Name = "datasourceBtn";
            this.datasourceBtn.ShowImage = true;
            this.datasourceBtn.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.datasourceBtn_Click);
            // 
            // recordsGroup
            // 
            this.recordsGroup.Items.Add(this.fetchMoveToFirst);
            this.recordsGroup.Items.Add(this.fetchMoveToPrevious);
            this.recordsGroup.Items.Add(this.fetchMoveToNext);
            this.recordsGroup.Items.Add(this.fetchMoveToLast);
            resources.ApplyResources(this.recordsGroup, "recordsGroup");
            this.recordsGroup.Name = "recordsGroup";
            // 
            // fetchMoveToFirst
            // 
            this.fetchMoveToFirst.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.fetchMoveToFirst.Image = global::EldeDex.Properties.Resources.moveToFirst;
            resources.ApplyResources(this.fetchMoveToFirst, "fetchMoveToFirst");
            this.fetchMoveToFirst.Name = "fetchMoveToFirst";
            this.fetchMoveToFirst.ShowImage = true;
            this.fetchMoveToFirst.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.fetchMoveTo_Click);
            // 
            // fetchMoveToPrevious
            // 
            this.fetchMoveToPrevious.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.fetchMoveToPrevious.Image = global::EldeDex.Properties.Resources.moveToPrevious;
            resources.ApplyResources(this.fetchMoveToPrevious, "fetchMoveToPrevious");
            this.fetchMoveToPrevious.Name = "fetchMoveToPrevious";
            this.fetchMoveToPrevious.ShowImage = true;
            this.fetchMoveToPrevious.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.fetchMoveTo_Click);
            // 
            // fetchMoveToNext
            // 
            this.fetchMoveToNext.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.fetchMoveToNext.Image = global::EldeDex.Properties.Resources.moveToNext;
            resources.ApplyResources(this.fetchMoveToNext, "fetchMoveToNext");
            this.fetchMoveToNext.Name = "fetchMoveToNext";
            this.fetchMoveToNext.ShowImage = true;
            this.fetchMoveToNext.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.fetchMoveTo_Click);
            // 
            // fetchMoveToLast
            // 
            this.fetchMoveToLast.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.fetchMoveToLast.Image = global::EldeDex.Properties.Resources.moveToLast;
            resources.ApplyResources(this.fetchMoveToLast, "fetchMoveToLast");
            this.fetchMoveToLast.Name = "fetchMoveToLast";
            this.fetchMoveToLast.ShowImage = true;
            this.fetchMoveToLast.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.fetchMoveTo_Click);
            // 
            // publishGroup
            // 
            this.publishGroup.Items.Add(this.publishButton);
            this.publishGroup.Items.Add(this.publishAsDocButton);
            this.publishGroup.Items.Add(this.publishAsTemplateButton);
            resources.ApplyResources(this.publishGroup, "publishGroup");
            this.publishGroup.Name = "publishGroup";
            // 
            // publishButton
            // 
            this.publishButton.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.publishButton.Image = global::EldeDex.Properties.Resources.save;
            resources.ApplyResources(this.publishButton, "publishButton");
            this.publishButton.Name = "publishButton";
            this.publishButton.ShowImage = true;
            this.publishButton.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.buttonPublish_Click_1);
            // 
            // publishAsDocButton
            // 
            this.publishAsDocButton.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.publishAsDocButton.Image = global::EldeDex.Properties.Resources.sauvegarder;
            resources.ApplyResources(this.publishAsDocButton, "publishAsDocButton");
            this.publishAsDocButton.Name = "publishAsDocButton";
            this.publishAsDocButton.ShowImage = true;
            this.publishAsDocButton.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.publishAs_Click);
            // 
            // publishAsTemplateButton
            // 
            this.publishAsTemplateButton.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.publishAsTemplateButton.Image = global::EldeDex.Properties.Resources.sauvegarder2;
            resources.ApplyResources(this.publishAsTemplateButton, "publishAsTemplateButton");
            this.publishAsTemplateButton.Name = "publishAsTemplateButton";
            this.publishAsTemplateButton.ShowImage = true;
            this.publishAsTemplateButton.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.publishAs_Click);
            // 
            // Ribbon
            // 
            this.Name = "Ribbon";
            this.RibbonType = "Microsoft.Excel.Workbook";
            this.Tabs.Add(this.sageTab);
            this.sageTab.ResumeLayout(false);
            this.sageTab.PerformLayout();
            this.mainGroup.ResumeLayout(false);
            this.mainGroup.PerformLayout();
            this.dataGroup.ResumeLayout(false);
            this.dataGroup.PerformLayout();
            this.recordsGroup.ResumeLayout(false);
            this.recordsGroup.PerformLayout();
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
        internal Microsoft.Office.Tools.Ribbon.RibbonButton datasourceBtn;
        internal Microsoft.Office.Tools.Ribbon.RibbonGroup recordsGroup;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton fetchMoveToFirst;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton fetchMoveToPrevious;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton fetchMoveToNext;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton fetchMoveToLast;
        internal Microsoft.Office.Tools.Ribbon.RibbonGroup publishGroup;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton publishButton;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton publishAsDocButton;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton publishAsTemplateButton;
    }
}
