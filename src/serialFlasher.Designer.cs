namespace Flash_Utility
{
    partial class serialFlasher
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(serialFlasher));
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.fileMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.openItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exitItem = new System.Windows.Forms.ToolStripMenuItem();
            this.settingsMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.COMPortMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.baudrateMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.verifyAfterWriteItem = new System.Windows.Forms.ToolStripMenuItem();
            this.enableDebugOutputItem = new System.Windows.Forms.ToolStripMenuItem();
            this.clearAllSettingsItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.guideItem = new System.Windows.Forms.ToolStripMenuItem();
            this.aboutItem = new System.Windows.Forms.ToolStripMenuItem();
            this.chbVerifyAfterWrite = new System.Windows.Forms.CheckBox();
            this.btnFlash = new System.Windows.Forms.Button();
            this.btnExit = new System.Windows.Forms.Button();
            this.tbFileName = new System.Windows.Forms.TextBox();
            this.btnBrowse = new System.Windows.Forms.Button();
            this.btnConnectDisconnect = new System.Windows.Forms.Button();
            this.cbCOMPort = new System.Windows.Forms.ComboBox();
            this.lblResult = new System.Windows.Forms.Label();
            this.lblFile = new System.Windows.Forms.Label();
            this.lblPort = new System.Windows.Forms.Label();
            this.m_serial = new System.IO.Ports.SerialPort(this.components);
            this.chbDateTime = new System.Windows.Forms.CheckBox();
            this.helpProvider1 = new System.Windows.Forms.HelpProvider();
            this.menuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStrip1
            // 
            this.menuStrip1.ImageScalingSize = new System.Drawing.Size(32, 32);
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileMenu,
            this.settingsMenu,
            this.helpMenu});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(344, 24);
            this.menuStrip1.TabIndex = 0;
            this.menuStrip1.Text = "menuStrip1";
            this.menuStrip1.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.menuStrip1_ItemClicked);
            // 
            // fileMenu
            // 
            this.fileMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.openItem,
            this.exitItem});
            this.fileMenu.Name = "fileMenu";
            this.fileMenu.Size = new System.Drawing.Size(37, 20);
            this.fileMenu.Text = "File";
            // 
            // openItem
            // 
            this.openItem.Enabled = false;
            this.openItem.Name = "openItem";
            this.openItem.Size = new System.Drawing.Size(180, 22);
            this.openItem.Text = "Open";
            this.openItem.Click += new System.EventHandler(this.openItem_Click_1);
            // 
            // exitItem
            // 
            this.exitItem.Name = "exitItem";
            this.exitItem.Size = new System.Drawing.Size(180, 22);
            this.exitItem.Text = "Exit";
            this.exitItem.Click += new System.EventHandler(this.exitItem_Click);
            // 
            // settingsMenu
            // 
            this.settingsMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.COMPortMenu,
            this.baudrateMenu,
            this.toolStripSeparator1,
            this.verifyAfterWriteItem,
            this.enableDebugOutputItem,
            this.clearAllSettingsItem});
            this.settingsMenu.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.settingsMenu.Name = "settingsMenu";
            this.settingsMenu.Size = new System.Drawing.Size(61, 20);
            this.settingsMenu.Text = "Settings";
            // 
            // COMPortMenu
            // 
            this.COMPortMenu.Name = "COMPortMenu";
            this.COMPortMenu.Size = new System.Drawing.Size(191, 22);
            this.COMPortMenu.Text = "COM Port";
            // 
            // baudrateMenu
            // 
            this.baudrateMenu.Name = "baudrateMenu";
            this.baudrateMenu.Size = new System.Drawing.Size(191, 22);
            this.baudrateMenu.Text = "Baudrate";
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(188, 6);
            // 
            // verifyAfterWriteItem
            // 
            this.verifyAfterWriteItem.CheckOnClick = true;
            this.verifyAfterWriteItem.Enabled = false;
            this.verifyAfterWriteItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.verifyAfterWriteItem.Name = "verifyAfterWriteItem";
            this.verifyAfterWriteItem.Size = new System.Drawing.Size(191, 22);
            this.verifyAfterWriteItem.Text = "Verify after write";
            this.verifyAfterWriteItem.Click += new System.EventHandler(this.verifyAfterWriteItem_Click);
            // 
            // enableDebugOutputItem
            // 
            this.enableDebugOutputItem.CheckOnClick = true;
            this.enableDebugOutputItem.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.enableDebugOutputItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.enableDebugOutputItem.Name = "enableDebugOutputItem";
            this.enableDebugOutputItem.Size = new System.Drawing.Size(191, 22);
            this.enableDebugOutputItem.Text = "Enable debug output";
            this.enableDebugOutputItem.Click += new System.EventHandler(this.enableDebugOutputItem_Click);
            // 
            // clearAllSettingsItem
            // 
            this.clearAllSettingsItem.Enabled = false;
            this.clearAllSettingsItem.Name = "clearAllSettingsItem";
            this.clearAllSettingsItem.Size = new System.Drawing.Size(191, 22);
            this.clearAllSettingsItem.Text = "Clear Register Settings";
            this.clearAllSettingsItem.Click += new System.EventHandler(this.clearAllSettingsItem_Click);
            // 
            // helpMenu
            // 
            this.helpMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.guideItem,
            this.aboutItem});
            this.helpMenu.Name = "helpMenu";
            this.helpMenu.Size = new System.Drawing.Size(44, 20);
            this.helpMenu.Text = "Help";
            // 
            // guideItem
            // 
            this.guideItem.Name = "guideItem";
            this.guideItem.Size = new System.Drawing.Size(107, 22);
            this.guideItem.Text = "Guide";
            this.guideItem.Click += new System.EventHandler(this.guideItem_Click);
            // 
            // aboutItem
            // 
            this.aboutItem.Name = "aboutItem";
            this.aboutItem.Size = new System.Drawing.Size(107, 22);
            this.aboutItem.Text = "About";
            this.aboutItem.Click += new System.EventHandler(this.aboutUsItem_Click);
            // 
            // chbVerifyAfterWrite
            // 
            this.chbVerifyAfterWrite.AutoSize = true;
            this.chbVerifyAfterWrite.Enabled = false;
            this.chbVerifyAfterWrite.Location = new System.Drawing.Point(25, 132);
            this.chbVerifyAfterWrite.Name = "chbVerifyAfterWrite";
            this.chbVerifyAfterWrite.Size = new System.Drawing.Size(105, 17);
            this.chbVerifyAfterWrite.TabIndex = 22;
            this.chbVerifyAfterWrite.Text = "Verify After Write";
            this.chbVerifyAfterWrite.UseVisualStyleBackColor = true;
            this.chbVerifyAfterWrite.CheckedChanged += new System.EventHandler(this.chbVerifyAfterWrite_CheckedChanged);
            // 
            // btnFlash
            // 
            this.btnFlash.Enabled = false;
            this.btnFlash.Location = new System.Drawing.Point(258, 124);
            this.btnFlash.Name = "btnFlash";
            this.btnFlash.Size = new System.Drawing.Size(74, 25);
            this.btnFlash.TabIndex = 21;
            this.btnFlash.Text = "Flash";
            this.btnFlash.UseVisualStyleBackColor = true;
            this.btnFlash.Click += new System.EventHandler(this.btnFlash_Click);
            // 
            // btnExit
            // 
            this.btnExit.Location = new System.Drawing.Point(257, 166);
            this.btnExit.Name = "btnExit";
            this.btnExit.Size = new System.Drawing.Size(75, 25);
            this.btnExit.TabIndex = 20;
            this.btnExit.Text = "Exit";
            this.btnExit.UseVisualStyleBackColor = true;
            this.btnExit.Click += new System.EventHandler(this.btnExit_Click);
            // 
            // tbFileName
            // 
            this.tbFileName.Enabled = false;
            this.tbFileName.Location = new System.Drawing.Point(78, 84);
            this.tbFileName.Name = "tbFileName";
            this.tbFileName.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.tbFileName.Size = new System.Drawing.Size(155, 20);
            this.tbFileName.TabIndex = 19;
            // 
            // btnBrowse
            // 
            this.btnBrowse.Enabled = false;
            this.btnBrowse.Location = new System.Drawing.Point(258, 84);
            this.btnBrowse.Name = "btnBrowse";
            this.btnBrowse.Size = new System.Drawing.Size(75, 25);
            this.btnBrowse.TabIndex = 18;
            this.btnBrowse.Text = "Browse";
            this.btnBrowse.UseVisualStyleBackColor = true;
            this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
            // 
            // btnConnectDisconnect
            // 
            this.helpProvider1.SetHelpKeyword(this.btnConnectDisconnect, "");
            this.helpProvider1.SetHelpNavigator(this.btnConnectDisconnect, System.Windows.Forms.HelpNavigator.TableOfContents);
            this.helpProvider1.SetHelpString(this.btnConnectDisconnect, "");
            this.btnConnectDisconnect.Location = new System.Drawing.Point(258, 42);
            this.btnConnectDisconnect.Name = "btnConnectDisconnect";
            this.helpProvider1.SetShowHelp(this.btnConnectDisconnect, true);
            this.btnConnectDisconnect.Size = new System.Drawing.Size(75, 25);
            this.btnConnectDisconnect.TabIndex = 17;
            this.btnConnectDisconnect.Text = "Connect";
            this.btnConnectDisconnect.UseVisualStyleBackColor = true;
            this.btnConnectDisconnect.Click += new System.EventHandler(this.btnConnectDisconnect_Click);
            // 
            // cbCOMPort
            // 
            this.cbCOMPort.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbCOMPort.FormattingEnabled = true;
            this.cbCOMPort.Location = new System.Drawing.Point(78, 45);
            this.cbCOMPort.Name = "cbCOMPort";
            this.cbCOMPort.Size = new System.Drawing.Size(155, 21);
            this.cbCOMPort.TabIndex = 15;
            this.cbCOMPort.SelectedIndexChanged += new System.EventHandler(this.cbCOMPort_SelectedIndexChanged);
            // 
            // lblResult
            // 
            this.lblResult.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblResult.Location = new System.Drawing.Point(16, 199);
            this.lblResult.Name = "lblResult";
            this.lblResult.Size = new System.Drawing.Size(317, 30);
            this.lblResult.TabIndex = 14;
            this.lblResult.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lblFile
            // 
            this.lblFile.Location = new System.Drawing.Point(13, 84);
            this.lblFile.Name = "lblFile";
            this.lblFile.Size = new System.Drawing.Size(50, 25);
            this.lblFile.TabIndex = 13;
            this.lblFile.Text = "File :";
            this.lblFile.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lblPort
            // 
            this.lblPort.Location = new System.Drawing.Point(13, 42);
            this.lblPort.Name = "lblPort";
            this.lblPort.Size = new System.Drawing.Size(50, 25);
            this.lblPort.TabIndex = 12;
            this.lblPort.Text = "Port :";
            this.lblPort.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // chbDateTime
            // 
            this.chbDateTime.AutoSize = true;
            this.chbDateTime.Enabled = false;
            this.chbDateTime.Location = new System.Drawing.Point(25, 171);
            this.chbDateTime.Name = "chbDateTime";
            this.chbDateTime.Size = new System.Drawing.Size(124, 17);
            this.chbDateTime.TabIndex = 23;
            this.chbDateTime.Text = "Sync Date And Time";
            this.chbDateTime.UseVisualStyleBackColor = true;
            this.chbDateTime.CheckedChanged += new System.EventHandler(this.chkDateTime_CheckedChanged);
            // 
            // helpProvider1
            // 
            this.helpProvider1.HelpNamespace = "C:\\FlashUtility.chm";
            // 
            // serialFlasher
            // 
            this.AllowDrop = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(344, 236);
            this.Controls.Add(this.chbDateTime);
            this.Controls.Add(this.chbVerifyAfterWrite);
            this.Controls.Add(this.btnFlash);
            this.Controls.Add(this.btnExit);
            this.Controls.Add(this.tbFileName);
            this.Controls.Add(this.btnBrowse);
            this.Controls.Add(this.btnConnectDisconnect);
            this.Controls.Add(this.cbCOMPort);
            this.Controls.Add(this.lblResult);
            this.Controls.Add(this.lblFile);
            this.Controls.Add(this.lblPort);
            this.Controls.Add(this.menuStrip1);
            this.helpProvider1.SetHelpNavigator(this, System.Windows.Forms.HelpNavigator.TableOfContents);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MainMenuStrip = this.menuStrip1;
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(360, 500);
            this.MinimumSize = new System.Drawing.Size(360, 275);
            this.Name = "serialFlasher";
            this.helpProvider1.SetShowHelp(this, true);
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Flash Utility";
            this.Load += new System.EventHandler(this.serialFlasher_Load);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem fileMenu;
        private System.Windows.Forms.ToolStripMenuItem openItem;
        private System.Windows.Forms.ToolStripMenuItem exitItem;
        private System.Windows.Forms.ToolStripMenuItem settingsMenu;
        private System.Windows.Forms.ToolStripMenuItem COMPortMenu;
        private System.Windows.Forms.ToolStripMenuItem verifyAfterWriteItem;
        private System.Windows.Forms.ToolStripMenuItem enableDebugOutputItem;
        private System.Windows.Forms.ToolStripMenuItem helpMenu;
        private System.Windows.Forms.ToolStripMenuItem guideItem;
        private System.Windows.Forms.ToolStripMenuItem aboutItem;
        internal System.Windows.Forms.CheckBox chbVerifyAfterWrite;
        internal System.Windows.Forms.Button btnFlash;
        internal System.Windows.Forms.Button btnExit;
        internal System.Windows.Forms.TextBox tbFileName;
        internal System.Windows.Forms.Button btnBrowse;
        internal System.Windows.Forms.Button btnConnectDisconnect;
        internal System.Windows.Forms.ComboBox cbCOMPort;
        internal System.Windows.Forms.Label lblResult;
        internal System.Windows.Forms.Label lblFile;
        internal System.Windows.Forms.Label lblPort;
        private System.IO.Ports.SerialPort m_serial;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        internal System.Windows.Forms.CheckBox chbDateTime;
        private System.Windows.Forms.ToolStripMenuItem clearAllSettingsItem;
        private System.Windows.Forms.ToolStripMenuItem baudrateMenu;
        private System.Windows.Forms.HelpProvider helpProvider1;
    }
}
