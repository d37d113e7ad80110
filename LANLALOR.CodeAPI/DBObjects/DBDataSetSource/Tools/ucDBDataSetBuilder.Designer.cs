namespace LANLALOR.CodeAPI.DBObjects.DBDataSetSource.Tools
{
    partial class ucDBDataSetBuilder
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ucDBDataSetBuilder));
            this.splContainer = new System.Windows.Forms.SplitContainer();
            this.gbxSqlDB = new System.Windows.Forms.GroupBox();
            this.gbxTables = new System.Windows.Forms.GroupBox();
            this.lblAddTableInfo = new System.Windows.Forms.Label();
            this.lbxTables = new System.Windows.Forms.ListBox();
            this.gbxConnectToServer = new System.Windows.Forms.GroupBox();
            this.tbxDataBase = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.btnConnectToServer = new System.Windows.Forms.Button();
            this.tbxPwd = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.tbxUser = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.tbxServer = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.gbxDSStructure = new System.Windows.Forms.GroupBox();
            this.splDSStruct = new System.Windows.Forms.SplitContainer();
            this.gbxColumns = new System.Windows.Forms.GroupBox();
            this.lbxColumns = new System.Windows.Forms.ListBox();
            this.toolStrip2 = new System.Windows.Forms.ToolStrip();
            this.tsbAddColumn = new System.Windows.Forms.ToolStripButton();
            this.tsbDeleteColumn = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.tsbUpColumn = new System.Windows.Forms.ToolStripButton();
            this.tsbDown = new System.Windows.Forms.ToolStripButton();
            this.gbxColProps = new System.Windows.Forms.GroupBox();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.prgColumnProp = new System.Windows.Forms.PropertyGrid();
            this.prgExtendedProp = new System.Windows.Forms.PropertyGrid();
            this.label5 = new System.Windows.Forms.Label();
            this.gbxDSTables = new System.Windows.Forms.GroupBox();
            this.lbxDSTables = new System.Windows.Forms.ListBox();
            this.lblSelectedTable = new System.Windows.Forms.Label();
            this.prgTable = new System.Windows.Forms.PropertyGrid();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.tsbAddTable = new System.Windows.Forms.ToolStripButton();
            this.tsbDeleteTable = new System.Windows.Forms.ToolStripButton();
            this.toolStrip3 = new System.Windows.Forms.ToolStrip();
            this.tsbNewDs = new System.Windows.Forms.ToolStripButton();
            this.tsbOpenDs = new System.Windows.Forms.ToolStripButton();
            this.tsbSaveDs = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.helpToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.splContainer.Panel1.SuspendLayout();
            this.splContainer.Panel2.SuspendLayout();
            this.splContainer.SuspendLayout();
            this.gbxSqlDB.SuspendLayout();
            this.gbxTables.SuspendLayout();
            this.gbxConnectToServer.SuspendLayout();
            this.gbxDSStructure.SuspendLayout();
            this.splDSStruct.Panel1.SuspendLayout();
            this.splDSStruct.Panel2.SuspendLayout();
            this.splDSStruct.SuspendLayout();
            this.gbxColumns.SuspendLayout();
            this.toolStrip2.SuspendLayout();
            this.gbxColProps.SuspendLayout();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.gbxDSTables.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.toolStrip3.SuspendLayout();
            this.SuspendLayout();
            // 
            // splContainer
            // 
            this.splContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splContainer.Location = new System.Drawing.Point(0, 0);
            this.splContainer.Name = "splContainer";
            this.splContainer.Panel1.Controls.Add(this.gbxSqlDB);
            this.splContainer.Panel2.Controls.Add(this.gbxDSStructure);
            this.splContainer.Size = new System.Drawing.Size(953, 649);
            this.splContainer.SplitterDistance = 194;
            this.splContainer.TabIndex = 0;
            // 
            // gbxSqlDB
            // 
            this.gbxSqlDB.Controls.Add(this.gbxTables);
            this.gbxSqlDB.Controls.Add(this.gbxConnectToServer);
            this.gbxSqlDB.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gbxSqlDB.Location = new System.Drawing.Point(0, 0);
            this.gbxSqlDB.Name = "gbxSqlDB";
            this.gbxSqlDB.Size = new System.Drawing.Size(194, 649);
            this.gbxSqlDB.TabIndex = 0;
            this.gbxSqlDB.TabStop = false;
            this.gbxSqlDB.Text = "База данных SQL Server";
            // 
            // gbxTables
            // 
            this.gbxTables.Controls.Add(this.lblAddTableInfo);
            this.gbxTables.Controls.Add(this.lbxTables);
            this.gbxTables.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gbxTables.Location = new System.Drawing.Point(3, 218);
            this.gbxTables.Name = "gbxTables";
            this.gbxTables.Size = new System.Drawing.Size(188, 428);
            this.gbxTables.TabIndex = 1;
            this.gbxTables.TabStop = false;
            this.gbxTables.Text = "Таблицы базы";
            // 
            // lblAddTableInfo
            // 
            this.lblAddTableInfo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblAddTableInfo.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblAddTableInfo.Location = new System.Drawing.Point(10, 377);
            this.lblAddTableInfo.Name = "lblAddTableInfo";
            this.lblAddTableInfo.Size = new System.Drawing.Size(172, 43);
            this.lblAddTableInfo.TabIndex = 1;
            this.lblAddTableInfo.Text = "Для добавления в DS двойной клик";
            // 
            // lbxTables
            // 
            this.lbxTables.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lbxTables.FormattingEnabled = true;
            this.lbxTables.Location = new System.Drawing.Point(6, 19);
            this.lbxTables.Name = "lbxTables";
            this.lbxTables.Size = new System.Drawing.Size(176, 355);
            this.lbxTables.TabIndex = 0;
            this.lbxTables.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.lbxTables_MouseDoubleClick);
            this.lbxTables.SelectedIndexChanged += new System.EventHandler(this.lbxTables_SelectedIndexChanged);
            // 
            // gbxConnectToServer
            // 
            this.gbxConnectToServer.Controls.Add(this.tbxDataBase);
            this.gbxConnectToServer.Controls.Add(this.label6);
            this.gbxConnectToServer.Controls.Add(this.btnConnectToServer);
            this.gbxConnectToServer.Controls.Add(this.tbxPwd);
            this.gbxConnectToServer.Controls.Add(this.label3);
            this.gbxConnectToServer.Controls.Add(this.tbxUser);
            this.gbxConnectToServer.Controls.Add(this.label2);
            this.gbxConnectToServer.Controls.Add(this.tbxServer);
            this.gbxConnectToServer.Controls.Add(this.label1);
            this.gbxConnectToServer.Dock = System.Windows.Forms.DockStyle.Top;
            this.gbxConnectToServer.Location = new System.Drawing.Point(3, 16);
            this.gbxConnectToServer.Name = "gbxConnectToServer";
            this.gbxConnectToServer.Size = new System.Drawing.Size(188, 202);
            this.gbxConnectToServer.TabIndex = 0;
            this.gbxConnectToServer.TabStop = false;
            this.gbxConnectToServer.Text = "Подлючение к БД";
            // 
            // tbxDataBase
            // 
            this.tbxDataBase.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbxDataBase.Location = new System.Drawing.Point(10, 70);
            this.tbxDataBase.Name = "tbxDataBase";
            this.tbxDataBase.Size = new System.Drawing.Size(172, 20);
            this.tbxDataBase.TabIndex = 8;
            this.tbxDataBase.Text = "dbGosreestr5";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(10, 54);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(75, 13);
            this.label6.TabIndex = 7;
            this.label6.Text = "База данных:";
            // 
            // btnConnectToServer
            // 
            this.btnConnectToServer.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnConnectToServer.Location = new System.Drawing.Point(81, 174);
            this.btnConnectToServer.Name = "btnConnectToServer";
            this.btnConnectToServer.Size = new System.Drawing.Size(101, 23);
            this.btnConnectToServer.TabIndex = 6;
            this.btnConnectToServer.Text = "Подключиться";
            this.btnConnectToServer.UseVisualStyleBackColor = true;
            this.btnConnectToServer.Click += new System.EventHandler(this.btnConnectToServer_Click);
            // 
            // tbxPwd
            // 
            this.tbxPwd.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbxPwd.Location = new System.Drawing.Point(10, 148);
            this.tbxPwd.Name = "tbxPwd";
            this.tbxPwd.PasswordChar = '+';
            this.tbxPwd.Size = new System.Drawing.Size(172, 20);
            this.tbxPwd.TabIndex = 5;
            this.tbxPwd.Text = "YOUR_PASSWORD";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(10, 132);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(48, 13);
            this.label3.TabIndex = 4;
            this.label3.Text = "Пароль:";
            // 
            // tbxUser
            // 
            this.tbxUser.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbxUser.Location = new System.Drawing.Point(10, 109);
            this.tbxUser.Name = "tbxUser";
            this.tbxUser.Size = new System.Drawing.Size(172, 20);
            this.tbxUser.TabIndex = 3;
            this.tbxUser.Text = "sa";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(10, 93);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(83, 13);
            this.label2.TabIndex = 2;
            this.label2.Text = "Пользователь:";
            // 
            // tbxServer
            // 
            this.tbxServer.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbxServer.Location = new System.Drawing.Point(10, 31);
            this.tbxServer.Name = "tbxServer";
            this.tbxServer.Size = new System.Drawing.Size(172, 20);
            this.tbxServer.TabIndex = 1;
            this.tbxServer.Text = "192.168.67.16";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(11, 15);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(47, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Сервер:";
            // 
            // gbxDSStructure
            // 
            this.gbxDSStructure.Controls.Add(this.splDSStruct);
            this.gbxDSStructure.Controls.Add(this.gbxDSTables);
            this.gbxDSStructure.Controls.Add(this.toolStrip3);
            this.gbxDSStructure.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gbxDSStructure.Location = new System.Drawing.Point(0, 0);
            this.gbxDSStructure.Name = "gbxDSStructure";
            this.gbxDSStructure.Size = new System.Drawing.Size(755, 649);
            this.gbxDSStructure.TabIndex = 0;
            this.gbxDSStructure.TabStop = false;
            this.gbxDSStructure.Text = "Структура DataSet";
            // 
            // splDSStruct
            // 
            this.splDSStruct.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splDSStruct.Location = new System.Drawing.Point(252, 41);
            this.splDSStruct.Name = "splDSStruct";
            this.splDSStruct.Panel1.Controls.Add(this.gbxColumns);
            this.splDSStruct.Panel2.Controls.Add(this.gbxColProps);
            this.splDSStruct.Size = new System.Drawing.Size(500, 605);
            this.splDSStruct.SplitterDistance = 200;
            this.splDSStruct.TabIndex = 3;
            // 
            // gbxColumns
            // 
            this.gbxColumns.Controls.Add(this.lbxColumns);
            this.gbxColumns.Controls.Add(this.toolStrip2);
            this.gbxColumns.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gbxColumns.Location = new System.Drawing.Point(0, 0);
            this.gbxColumns.Name = "gbxColumns";
            this.gbxColumns.Size = new System.Drawing.Size(200, 605);
            this.gbxColumns.TabIndex = 1;
            this.gbxColumns.TabStop = false;
            this.gbxColumns.Text = "Колонки выбранной таблицы";
            // 
            // lbxColumns
            // 
            this.lbxColumns.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbxColumns.FormattingEnabled = true;
            this.lbxColumns.Location = new System.Drawing.Point(3, 41);
            this.lbxColumns.Name = "lbxColumns";
            this.lbxColumns.Size = new System.Drawing.Size(194, 550);
            this.lbxColumns.TabIndex = 1;
            this.lbxColumns.SelectedIndexChanged += new System.EventHandler(this.lbxColumns_SelectedIndexChanged);
            this.lbxColumns.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.lbxColumns_KeyPress);
            this.lbxColumns.KeyDown += new System.Windows.Forms.KeyEventHandler(this.lbxColumns_KeyDown);
            // 
            // toolStrip2
            // 
            this.toolStrip2.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip2.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsbAddColumn,
            this.tsbDeleteColumn,
            this.toolStripSeparator2,
            this.tsbUpColumn,
            this.tsbDown});
            this.toolStrip2.Location = new System.Drawing.Point(3, 16);
            this.toolStrip2.Name = "toolStrip2";
            this.toolStrip2.Size = new System.Drawing.Size(194, 25);
            this.toolStrip2.TabIndex = 0;
            this.toolStrip2.Text = "toolStrip2";
            // 
            // tsbAddColumn
            // 
            this.tsbAddColumn.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbAddColumn.Image = global::LANLALOR.CodeAPI.Properties.Resources.AddNewItem;
            this.tsbAddColumn.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbAddColumn.Name = "tsbAddColumn";
            this.tsbAddColumn.Size = new System.Drawing.Size(23, 22);
            this.tsbAddColumn.Text = "Добавить колонку";
            this.tsbAddColumn.Click += new System.EventHandler(this.tsbAddColumn_Click);
            // 
            // tsbDeleteColumn
            // 
            this.tsbDeleteColumn.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbDeleteColumn.Image = global::LANLALOR.CodeAPI.Properties.Resources.DeleteItem;
            this.tsbDeleteColumn.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbDeleteColumn.Name = "tsbDeleteColumn";
            this.tsbDeleteColumn.Size = new System.Drawing.Size(23, 22);
            this.tsbDeleteColumn.Text = "Удалить колонку";
            this.tsbDeleteColumn.Click += new System.EventHandler(this.tsbDeleteColumn_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
            // 
            // tsbUpColumn
            // 
            this.tsbUpColumn.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbUpColumn.Image = ((System.Drawing.Image)(resources.GetObject("tsbUpColumn.Image")));
            this.tsbUpColumn.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbUpColumn.Name = "tsbUpColumn";
            this.tsbUpColumn.Size = new System.Drawing.Size(23, 22);
            this.tsbUpColumn.Text = "Вверх";
            this.tsbUpColumn.Click += new System.EventHandler(this.tsbUpColumn_Click);
            // 
            // tsbDown
            // 
            this.tsbDown.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbDown.Image = ((System.Drawing.Image)(resources.GetObject("tsbDown.Image")));
            this.tsbDown.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbDown.Name = "tsbDown";
            this.tsbDown.Size = new System.Drawing.Size(23, 22);
            this.tsbDown.Text = "Вниз";
            this.tsbDown.Click += new System.EventHandler(this.tsbDown_Click);
            // 
            // gbxColProps
            // 
            this.gbxColProps.Controls.Add(this.splitContainer1);
            this.gbxColProps.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gbxColProps.Location = new System.Drawing.Point(0, 0);
            this.gbxColProps.Name = "gbxColProps";
            this.gbxColProps.Size = new System.Drawing.Size(296, 605);
            this.gbxColProps.TabIndex = 2;
            this.gbxColProps.TabStop = false;
            this.gbxColProps.Text = "Свойства колонки";
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(3, 16);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.splitContainer1.Panel1.Controls.Add(this.prgColumnProp);
            this.splitContainer1.Panel2.Controls.Add(this.prgExtendedProp);
            this.splitContainer1.Panel2.Controls.Add(this.label5);
            this.splitContainer1.Size = new System.Drawing.Size(290, 586);
            this.splitContainer1.SplitterDistance = 293;
            this.splitContainer1.TabIndex = 5;
            // 
            // prgColumnProp
            // 
            this.prgColumnProp.BackColor = System.Drawing.SystemColors.InactiveCaptionText;
            this.prgColumnProp.Dock = System.Windows.Forms.DockStyle.Fill;
            this.prgColumnProp.Location = new System.Drawing.Point(0, 0);
            this.prgColumnProp.Name = "prgColumnProp";
            this.prgColumnProp.Size = new System.Drawing.Size(290, 293);
            this.prgColumnProp.TabIndex = 2;
            this.prgColumnProp.PropertyValueChanged += new System.Windows.Forms.PropertyValueChangedEventHandler(this.prgColumnProp_PropertyValueChanged);
            // 
            // prgExtendedProp
            // 
            this.prgExtendedProp.BackColor = System.Drawing.SystemColors.InactiveCaptionText;
            this.prgExtendedProp.Dock = System.Windows.Forms.DockStyle.Fill;
            this.prgExtendedProp.Location = new System.Drawing.Point(0, 13);
            this.prgExtendedProp.Name = "prgExtendedProp";
            this.prgExtendedProp.Size = new System.Drawing.Size(290, 276);
            this.prgExtendedProp.TabIndex = 3;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Dock = System.Windows.Forms.DockStyle.Top;
            this.label5.Location = new System.Drawing.Point(0, 0);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(148, 13);
            this.label5.TabIndex = 4;
            this.label5.Text = "Дополнительные свойства:";
            // 
            // gbxDSTables
            // 
            this.gbxDSTables.Controls.Add(this.lbxDSTables);
            this.gbxDSTables.Controls.Add(this.lblSelectedTable);
            this.gbxDSTables.Controls.Add(this.prgTable);
            this.gbxDSTables.Controls.Add(this.toolStrip1);
            this.gbxDSTables.Dock = System.Windows.Forms.DockStyle.Left;
            this.gbxDSTables.Location = new System.Drawing.Point(3, 41);
            this.gbxDSTables.Name = "gbxDSTables";
            this.gbxDSTables.Size = new System.Drawing.Size(249, 605);
            this.gbxDSTables.TabIndex = 0;
            this.gbxDSTables.TabStop = false;
            this.gbxDSTables.Text = "Таблицы DataSet-а";
            // 
            // lbxDSTables
            // 
            this.lbxDSTables.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbxDSTables.FormattingEnabled = true;
            this.lbxDSTables.Location = new System.Drawing.Point(3, 41);
            this.lbxDSTables.Name = "lbxDSTables";
            this.lbxDSTables.Size = new System.Drawing.Size(243, 173);
            this.lbxDSTables.TabIndex = 0;
            this.lbxDSTables.SelectedIndexChanged += new System.EventHandler(this.lbxDSTables_SelectedIndexChanged);
            // 
            // lblSelectedTable
            // 
            this.lblSelectedTable.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.lblSelectedTable.Location = new System.Drawing.Point(3, 223);
            this.lblSelectedTable.Name = "lblSelectedTable";
            this.lblSelectedTable.Size = new System.Drawing.Size(243, 35);
            this.lblSelectedTable.TabIndex = 3;
            this.lblSelectedTable.Text = "Выбранная таблица:";
            // 
            // prgTable
            // 
            this.prgTable.AccessibleDescription = "7";
            this.prgTable.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.prgTable.Location = new System.Drawing.Point(3, 258);
            this.prgTable.Name = "prgTable";
            this.prgTable.Size = new System.Drawing.Size(243, 344);
            this.prgTable.TabIndex = 2;
            this.prgTable.PropertyValueChanged += new System.Windows.Forms.PropertyValueChangedEventHandler(this.prgTable_PropertyValueChanged);
            // 
            // toolStrip1
            // 
            this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsbAddTable,
            this.tsbDeleteTable});
            this.toolStrip1.Location = new System.Drawing.Point(3, 16);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(243, 25);
            this.toolStrip1.TabIndex = 1;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // tsbAddTable
            // 
            this.tsbAddTable.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbAddTable.Image = global::LANLALOR.CodeAPI.Properties.Resources.AddNewItem;
            this.tsbAddTable.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbAddTable.Name = "tsbAddTable";
            this.tsbAddTable.Size = new System.Drawing.Size(23, 22);
            this.tsbAddTable.Text = "Добавить таблицу";
            this.tsbAddTable.Click += new System.EventHandler(this.tsbAddTable_Click);
            // 
            // tsbDeleteTable
            // 
            this.tsbDeleteTable.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbDeleteTable.Image = global::LANLALOR.CodeAPI.Properties.Resources.DeleteItem;
            this.tsbDeleteTable.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbDeleteTable.Name = "tsbDeleteTable";
            this.tsbDeleteTable.Size = new System.Drawing.Size(23, 22);
            this.tsbDeleteTable.Text = "Удалить таблицу";
            this.tsbDeleteTable.Click += new System.EventHandler(this.tsbDeleteTable_Click);
            // 
            // toolStrip3
            // 
            this.toolStrip3.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip3.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsbNewDs,
            this.tsbOpenDs,
            this.tsbSaveDs,
            this.toolStripSeparator1,
            this.helpToolStripButton});
            this.toolStrip3.Location = new System.Drawing.Point(3, 16);
            this.toolStrip3.Name = "toolStrip3";
            this.toolStrip3.Size = new System.Drawing.Size(749, 25);
            this.toolStrip3.TabIndex = 4;
            this.toolStrip3.Text = "toolStrip3";
            // 
            // tsbNewDs
            // 
            this.tsbNewDs.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbNewDs.Image = ((System.Drawing.Image)(resources.GetObject("tsbNewDs.Image")));
            this.tsbNewDs.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbNewDs.Name = "tsbNewDs";
            this.tsbNewDs.Size = new System.Drawing.Size(23, 22);
            this.tsbNewDs.Text = "&Новый";
            this.tsbNewDs.Click += new System.EventHandler(this.tsbNewDs_Click);
            // 
            // tsbOpenDs
            // 
            this.tsbOpenDs.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbOpenDs.Image = ((System.Drawing.Image)(resources.GetObject("tsbOpenDs.Image")));
            this.tsbOpenDs.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbOpenDs.Name = "tsbOpenDs";
            this.tsbOpenDs.Size = new System.Drawing.Size(23, 22);
            this.tsbOpenDs.Text = "&Открыть";
            this.tsbOpenDs.Click += new System.EventHandler(this.tsbOpenDs_Click);
            // 
            // tsbSaveDs
            // 
            this.tsbSaveDs.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbSaveDs.Enabled = false;
            this.tsbSaveDs.Image = ((System.Drawing.Image)(resources.GetObject("tsbSaveDs.Image")));
            this.tsbSaveDs.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbSaveDs.Name = "tsbSaveDs";
            this.tsbSaveDs.Size = new System.Drawing.Size(23, 22);
            this.tsbSaveDs.Text = "&Сохранить";
            this.tsbSaveDs.Click += new System.EventHandler(this.tsbSaveDs_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // helpToolStripButton
            // 
            this.helpToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.helpToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("helpToolStripButton.Image")));
            this.helpToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.helpToolStripButton.Name = "helpToolStripButton";
            this.helpToolStripButton.Size = new System.Drawing.Size(23, 22);
            this.helpToolStripButton.Text = "He&lp";
            // 
            // ucDBDataSetBuilder
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splContainer);
            this.Name = "ucDBDataSetBuilder";
            this.Size = new System.Drawing.Size(953, 649);
            this.splContainer.Panel1.ResumeLayout(false);
            this.splContainer.Panel2.ResumeLayout(false);
            this.splContainer.ResumeLayout(false);
            this.gbxSqlDB.ResumeLayout(false);
            this.gbxTables.ResumeLayout(false);
            this.gbxConnectToServer.ResumeLayout(false);
            this.gbxConnectToServer.PerformLayout();
            this.gbxDSStructure.ResumeLayout(false);
            this.gbxDSStructure.PerformLayout();
            this.splDSStruct.Panel1.ResumeLayout(false);
            this.splDSStruct.Panel2.ResumeLayout(false);
            this.splDSStruct.ResumeLayout(false);
            this.gbxColumns.ResumeLayout(false);
            this.gbxColumns.PerformLayout();
            this.toolStrip2.ResumeLayout(false);
            this.toolStrip2.PerformLayout();
            this.gbxColProps.ResumeLayout(false);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.Panel2.PerformLayout();
            this.splitContainer1.ResumeLayout(false);
            this.gbxDSTables.ResumeLayout(false);
            this.gbxDSTables.PerformLayout();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.toolStrip3.ResumeLayout(false);
            this.toolStrip3.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.SplitContainer splContainer;
        private System.Windows.Forms.GroupBox gbxSqlDB;
        private System.Windows.Forms.GroupBox gbxDSStructure;
        private System.Windows.Forms.GroupBox gbxConnectToServer;
        private System.Windows.Forms.TextBox tbxPwd;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox tbxUser;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox tbxServer;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button btnConnectToServer;
        private System.Windows.Forms.GroupBox gbxTables;
        private System.Windows.Forms.ListBox lbxTables;
        private System.Windows.Forms.GroupBox gbxColumns;
        private System.Windows.Forms.GroupBox gbxDSTables;
        private System.Windows.Forms.ListBox lbxDSTables;
        private System.Windows.Forms.SplitContainer splDSStruct;
        private System.Windows.Forms.GroupBox gbxColProps;
        private System.Windows.Forms.ToolStrip toolStrip2;
        private System.Windows.Forms.ToolStripButton tsbAddColumn;
        private System.Windows.Forms.ToolStripButton tsbDeleteColumn;
        private System.Windows.Forms.Label lblAddTableInfo;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton tsbAddTable;
        private System.Windows.Forms.ToolStripButton tsbDeleteTable;
        private System.Windows.Forms.ListBox lbxColumns;
        private System.Windows.Forms.PropertyGrid prgColumnProp;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.PropertyGrid prgExtendedProp;
        private System.Windows.Forms.TextBox tbxDataBase;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.ToolStrip toolStrip3;
        private System.Windows.Forms.ToolStripButton tsbNewDs;
        private System.Windows.Forms.ToolStripButton tsbOpenDs;
        private System.Windows.Forms.ToolStripButton tsbSaveDs;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton helpToolStripButton;
        private System.Windows.Forms.PropertyGrid prgTable;
        private System.Windows.Forms.Label lblSelectedTable;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripButton tsbUpColumn;
        private System.Windows.Forms.ToolStripButton tsbDown;
    }
}
