namespace NordeVan.Publisher
{
    partial class X3EntityLookupField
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

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.searchBtn = new System.Windows.Forms.Button();
            this.searchField = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // searchBtn
            // 
            this.searchBtn.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.searchBtn.BackgroundImage = global::NordeVan.Properties.Resources.search;
            this.searchBtn.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.searchBtn.Location = new System.Drawing.Point(254, -1);
            this.searchBtn.Name = "searchBtn";
            this.searchBtn.Size = new System.Drawing.Size(20, 20);
            this.searchBtn.TabIndex = 0;
            this.searchBtn.UseVisualStyleBackColor = true;
            this.searchBtn.Click += new System.EventHandler(this.searchBtn_Click);
            // 
            // searchField
            // 
            this.searchField.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.searchField.Location = new System.Drawing.Point(0, 0);
            this.searchField.Name = "searchField";
            this.searchField.ReadOnly = true;
            this.searchField.Size = new System.Drawing.Size(248, 20);
            this.searchField.TabIndex = 1;
            // 
            // X3EntityLookupField
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.searchField);
            this.Controls.Add(this.searchBtn);
            this.Name = "X3EntityLookupField";
            this.Size = new System.Drawing.Size(277, 20);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Button searchBtn;
        private System.Windows.Forms.TextBox searchField;
    }
}
