namespace PocketReaderDemo
{
    partial class MainForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.pnlTop = new System.Windows.Forms.Panel();
            this.lblVersion = new System.Windows.Forms.Label();
            this.grpSelectDevice = new System.Windows.Forms.GroupBox();
            this.btnConnect = new System.Windows.Forms.Button();
            this.cmbSelectDevice = new System.Windows.Forms.ComboBox();
            this.lblCopyright = new System.Windows.Forms.Label();
            this.pnlBottom = new System.Windows.Forms.Panel();
            this.pnlFolderPath = new System.Windows.Forms.Panel();
            this.textFolderpath = new System.Windows.Forms.TextBox();
            this.btnChooseFolder = new System.Windows.Forms.Button();
            this.lblFolderpath = new System.Windows.Forms.Label();
            this.btnExport = new System.Windows.Forms.Button();
            this.spacer = new System.Windows.Forms.Label();
            this.grpTagList = new System.Windows.Forms.GroupBox();
            this.gridTagList = new System.Windows.Forms.DataGridView();
            this.pnlTagListBottom = new System.Windows.Forms.Panel();
            this.btnClear = new System.Windows.Forms.Button();
            this.btnRead = new System.Windows.Forms.Button();
            this.grpTotalCount = new System.Windows.Forms.GroupBox();
            this.lblReadTotalCount = new System.Windows.Forms.Label();
            this.grpUniqueCount = new System.Windows.Forms.GroupBox();
            this.lblReadUniqueCount = new System.Windows.Forms.Label();
            this.pnlTop.SuspendLayout();
            this.grpSelectDevice.SuspendLayout();
            this.pnlBottom.SuspendLayout();
            this.pnlFolderPath.SuspendLayout();
            this.grpTagList.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridTagList)).BeginInit();
            this.pnlTagListBottom.SuspendLayout();
            this.grpTotalCount.SuspendLayout();
            this.grpUniqueCount.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlTop
            // 
            this.pnlTop.Controls.Add(this.lblVersion);
            this.pnlTop.Controls.Add(this.grpSelectDevice);
            this.pnlTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlTop.Location = new System.Drawing.Point(5, 5);
            this.pnlTop.Name = "pnlTop";
            this.pnlTop.Size = new System.Drawing.Size(774, 63);
            this.pnlTop.TabIndex = 6;
            // 
            // lblVersion
            // 
            this.lblVersion.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblVersion.AutoSize = true;
            this.lblVersion.Location = new System.Drawing.Point(711, 3);
            this.lblVersion.Name = "lblVersion";
            this.lblVersion.Size = new System.Drawing.Size(60, 12);
            this.lblVersion.TabIndex = 4;
            this.lblVersion.Text = "version 1.0";
            // 
            // grpSelectDevice
            // 
            this.grpSelectDevice.Controls.Add(this.btnConnect);
            this.grpSelectDevice.Controls.Add(this.cmbSelectDevice);
            this.grpSelectDevice.Location = new System.Drawing.Point(2, 3);
            this.grpSelectDevice.Margin = new System.Windows.Forms.Padding(0);
            this.grpSelectDevice.Name = "grpSelectDevice";
            this.grpSelectDevice.Size = new System.Drawing.Size(270, 45);
            this.grpSelectDevice.TabIndex = 0;
            this.grpSelectDevice.TabStop = false;
            this.grpSelectDevice.Text = "接続先設定";
            // 
            // btnConnect
            // 
            this.btnConnect.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnConnect.AutoSize = true;
            this.btnConnect.Location = new System.Drawing.Point(189, 15);
            this.btnConnect.Name = "btnConnect";
            this.btnConnect.Size = new System.Drawing.Size(75, 22);
            this.btnConnect.TabIndex = 1;
            this.btnConnect.Text = "接続";
            this.btnConnect.UseVisualStyleBackColor = true;
            this.btnConnect.Click += new System.EventHandler(this.btnConnect_Click);
            // 
            // cmbSelectDevice
            // 
            this.cmbSelectDevice.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbSelectDevice.FormattingEnabled = true;
            this.cmbSelectDevice.Location = new System.Drawing.Point(3, 15);
            this.cmbSelectDevice.Name = "cmbSelectDevice";
            this.cmbSelectDevice.Size = new System.Drawing.Size(180, 20);
            this.cmbSelectDevice.TabIndex = 0;
            // 
            // lblCopyright
            // 
            this.lblCopyright.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.lblCopyright.Location = new System.Drawing.Point(5, 544);
            this.lblCopyright.Name = "lblCopyright";
            this.lblCopyright.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblCopyright.Size = new System.Drawing.Size(774, 12);
            this.lblCopyright.TabIndex = 7;
            this.lblCopyright.Text = "Copyright Example Devices Inc. All rights reserved.";
            this.lblCopyright.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // pnlBottom
            // 
            this.pnlBottom.Controls.Add(this.pnlFolderPath);
            this.pnlBottom.Controls.Add(this.btnExport);
            this.pnlBottom.Controls.Add(this.spacer);
            this.pnlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlBottom.Location = new System.Drawing.Point(5, 444);
            this.pnlBottom.Name = "pnlBottom";
            this.pnlBottom.Size = new System.Drawing.Size(774, 100);
            this.pnlBottom.TabIndex = 8;
            // 
            // pnlFolderPath
            // 
            this.pnlFolderPath.Controls.Add(this.textFolderpath);
            this.pnlFolderPath.Controls.Add(this.btnChooseFolder);
            this.pnlFolderPath.Controls.Add(this.lblFolderpath);
            this.pnlFolderPath.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlFolderPath.Location = new System.Drawing.Point(0, 12);
            this.pnlFolderPath.Name = "pnlFolderPath";
            this.pnlFolderPath.Size = new System.Drawing.Size(774, 21);
            this.pnlFolderPath.TabIndex = 3;
            // 
            // textFolderpath
            // 
            this.textFolderpath.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textFolderpath.Location = new System.Drawing.Point(76, 0);
            this.textFolderpath.Name = "textFolderpath";
            this.textFolderpath.ReadOnly = true;
            this.textFolderpath.Size = new System.Drawing.Size(623, 19);
            this.textFolderpath.TabIndex = 1;
            // 
            // btnChooseFolder
            // 
            this.btnChooseFolder.AutoSize = true;
            this.btnChooseFolder.Dock = System.Windows.Forms.DockStyle.Right;
            this.btnChooseFolder.Location = new System.Drawing.Point(699, 0);
            this.btnChooseFolder.Name = "btnChooseFolder";
            this.btnChooseFolder.Size = new System.Drawing.Size(75, 21);
            this.btnChooseFolder.TabIndex = 2;
            this.btnChooseFolder.Text = "参照";
            this.btnChooseFolder.UseVisualStyleBackColor = true;
            this.btnChooseFolder.Click += new System.EventHandler(this.btnChooseFolder_Click);
            // 
            // lblFolderpath
            // 
            this.lblFolderpath.Dock = System.Windows.Forms.DockStyle.Left;
            this.lblFolderpath.Location = new System.Drawing.Point(0, 0);
            this.lblFolderpath.Name = "lblFolderpath";
            this.lblFolderpath.Size = new System.Drawing.Size(76, 21);
            this.lblFolderpath.TabIndex = 3;
            this.lblFolderpath.Text = "出力先フォルダ";
            this.lblFolderpath.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // btnExport
            // 
            this.btnExport.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnExport.AutoSize = true;
            this.btnExport.Font = new System.Drawing.Font("MS UI Gothic", 18F);
            this.btnExport.Location = new System.Drawing.Point(658, 63);
            this.btnExport.Name = "btnExport";
            this.btnExport.Size = new System.Drawing.Size(113, 34);
            this.btnExport.TabIndex = 0;
            this.btnExport.Text = "CSV出力";
            this.btnExport.UseVisualStyleBackColor = true;
            this.btnExport.Click += new System.EventHandler(this.btnExport_Click);
            // 
            // spacer
            // 
            this.spacer.AutoSize = true;
            this.spacer.Dock = System.Windows.Forms.DockStyle.Top;
            this.spacer.Location = new System.Drawing.Point(0, 0);
            this.spacer.Name = "spacer";
            this.spacer.Size = new System.Drawing.Size(0, 12);
            this.spacer.TabIndex = 4;
            // 
            // grpTagList
            // 
            this.grpTagList.Controls.Add(this.gridTagList);
            this.grpTagList.Controls.Add(this.pnlTagListBottom);
            this.grpTagList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.grpTagList.Location = new System.Drawing.Point(5, 68);
            this.grpTagList.Name = "grpTagList";
            this.grpTagList.Size = new System.Drawing.Size(774, 376);
            this.grpTagList.TabIndex = 9;
            this.grpTagList.TabStop = false;
            this.grpTagList.Text = "タグ読取結果";
            // 
            // gridTagList
            // 
            this.gridTagList.AllowUserToAddRows = false;
            this.gridTagList.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.gridTagList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridTagList.Location = new System.Drawing.Point(3, 15);
            this.gridTagList.Name = "gridTagList";
            this.gridTagList.ReadOnly = true;
            this.gridTagList.RowHeadersVisible = false;
            this.gridTagList.RowTemplate.Height = 21;
            this.gridTagList.Size = new System.Drawing.Size(768, 298);
            this.gridTagList.TabIndex = 6;
            // 
            // pnlTagListBottom
            // 
            this.pnlTagListBottom.Controls.Add(this.btnClear);
            this.pnlTagListBottom.Controls.Add(this.btnRead);
            this.pnlTagListBottom.Controls.Add(this.grpTotalCount);
            this.pnlTagListBottom.Controls.Add(this.grpUniqueCount);
            this.pnlTagListBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlTagListBottom.Location = new System.Drawing.Point(3, 313);
            this.pnlTagListBottom.Name = "pnlTagListBottom";
            this.pnlTagListBottom.Size = new System.Drawing.Size(768, 60);
            this.pnlTagListBottom.TabIndex = 0;
            // 
            // btnClear
            // 
            this.btnClear.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnClear.Location = new System.Drawing.Point(540, 34);
            this.btnClear.Name = "btnClear";
            this.btnClear.Size = new System.Drawing.Size(75, 23);
            this.btnClear.TabIndex = 4;
            this.btnClear.Text = "クリア";
            this.btnClear.UseVisualStyleBackColor = true;
            this.btnClear.Click += new System.EventHandler(this.btnClear_Click);
            // 
            // btnRead
            // 
            this.btnRead.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnRead.AutoSize = true;
            this.btnRead.Font = new System.Drawing.Font("MS UI Gothic", 18F);
            this.btnRead.Location = new System.Drawing.Point(649, 23);
            this.btnRead.Name = "btnRead";
            this.btnRead.Size = new System.Drawing.Size(116, 34);
            this.btnRead.TabIndex = 3;
            this.btnRead.Text = "読取開始";
            this.btnRead.UseVisualStyleBackColor = true;
            this.btnRead.Click += new System.EventHandler(this.btnRead_Click);
            // 
            // grpTotalCount
            // 
            this.grpTotalCount.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.grpTotalCount.Controls.Add(this.lblReadTotalCount);
            this.grpTotalCount.Location = new System.Drawing.Point(3, 7);
            this.grpTotalCount.Name = "grpTotalCount";
            this.grpTotalCount.Size = new System.Drawing.Size(100, 50);
            this.grpTotalCount.TabIndex = 2;
            this.grpTotalCount.TabStop = false;
            this.grpTotalCount.Text = "読取総数";
            // 
            // lblReadTotalCount
            // 
            this.lblReadTotalCount.BackColor = System.Drawing.SystemColors.Info;
            this.lblReadTotalCount.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblReadTotalCount.Font = new System.Drawing.Font("MS UI Gothic", 18F);
            this.lblReadTotalCount.Location = new System.Drawing.Point(3, 15);
            this.lblReadTotalCount.Name = "lblReadTotalCount";
            this.lblReadTotalCount.Size = new System.Drawing.Size(94, 32);
            this.lblReadTotalCount.TabIndex = 1;
            this.lblReadTotalCount.Text = "0";
            this.lblReadTotalCount.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // grpUniqueCount
            // 
            this.grpUniqueCount.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.grpUniqueCount.Controls.Add(this.lblReadUniqueCount);
            this.grpUniqueCount.Location = new System.Drawing.Point(109, 7);
            this.grpUniqueCount.Name = "grpUniqueCount";
            this.grpUniqueCount.Size = new System.Drawing.Size(100, 50);
            this.grpUniqueCount.TabIndex = 1;
            this.grpUniqueCount.TabStop = false;
            this.grpUniqueCount.Text = "タグ枚数";
            // 
            // lblReadUniqueCount
            // 
            this.lblReadUniqueCount.BackColor = System.Drawing.SystemColors.Info;
            this.lblReadUniqueCount.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblReadUniqueCount.Font = new System.Drawing.Font("MS UI Gothic", 18F);
            this.lblReadUniqueCount.Location = new System.Drawing.Point(3, 15);
            this.lblReadUniqueCount.Name = "lblReadUniqueCount";
            this.lblReadUniqueCount.Size = new System.Drawing.Size(94, 32);
            this.lblReadUniqueCount.TabIndex = 0;
            this.lblReadUniqueCount.Text = "0";
            this.lblReadUniqueCount.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(784, 561);
            this.Controls.Add(this.grpTagList);
            this.Controls.Add(this.pnlBottom);
            this.Controls.Add(this.lblCopyright);
            this.Controls.Add(this.pnlTop);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "MainForm";
            this.Padding = new System.Windows.Forms.Padding(5);
            this.Text = "小型RFIDリーダ読取デモアプリ";
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.pnlTop.ResumeLayout(false);
            this.pnlTop.PerformLayout();
            this.grpSelectDevice.ResumeLayout(false);
            this.grpSelectDevice.PerformLayout();
            this.pnlBottom.ResumeLayout(false);
            this.pnlBottom.PerformLayout();
            this.pnlFolderPath.ResumeLayout(false);
            this.pnlFolderPath.PerformLayout();
            this.grpTagList.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gridTagList)).EndInit();
            this.pnlTagListBottom.ResumeLayout(false);
            this.pnlTagListBottom.PerformLayout();
            this.grpTotalCount.ResumeLayout(false);
            this.grpUniqueCount.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.Panel pnlTop;
        private System.Windows.Forms.Label lblVersion;
        private System.Windows.Forms.GroupBox grpSelectDevice;
        private System.Windows.Forms.Button btnConnect;
        private System.Windows.Forms.ComboBox cmbSelectDevice;
        private System.Windows.Forms.Label lblCopyright;
        private System.Windows.Forms.Panel pnlBottom;
        private System.Windows.Forms.Button btnExport;
        private System.Windows.Forms.Button btnChooseFolder;
        private System.Windows.Forms.TextBox textFolderpath;
        private System.Windows.Forms.Panel pnlFolderPath;
        private System.Windows.Forms.GroupBox grpTagList;
        private System.Windows.Forms.Label spacer;
        private System.Windows.Forms.Label lblFolderpath;
        private System.Windows.Forms.Panel pnlTagListBottom;
        private System.Windows.Forms.Label lblReadUniqueCount;
        private System.Windows.Forms.GroupBox grpTotalCount;
        private System.Windows.Forms.Label lblReadTotalCount;
        private System.Windows.Forms.GroupBox grpUniqueCount;
        private System.Windows.Forms.Button btnRead;
        private System.Windows.Forms.Button btnClear;
        private System.Windows.Forms.DataGridView gridTagList;
    }
}
