namespace ReportsDesign.UserControls
{
  public partial class UcWorkControlsModules
  {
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
    
    #region Component Designer generated code

    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.lvWorkControls = new System.Windows.Forms.ListView();
      this.chElementType = (System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader());
      this.chDescription = (System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader());
      this.SuspendLayout();
      //
      // lvWorkControls
      //
      this.lvWorkControls.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.chElementType,
            this.chDescription});
      this.lvWorkControls.Dock = System.Windows.Forms.DockStyle.Fill;
      this.lvWorkControls.FullRowSelect = true;
      this.lvWorkControls.HideSelection = false;
      this.lvWorkControls.Location = new System.Drawing.Point(0, 0);
      this.lvWorkControls.MultiSelect = false;
      this.lvWorkControls.Name = "lvWorkControls";
      this.lvWorkControls.Size = new System.Drawing.Size(762, 398);
      this.lvWorkControls.TabIndex = 7;
      this.lvWorkControls.UseCompatibleStateImageBehavior = false;
      this.lvWorkControls.View = System.Windows.Forms.View.Details;
      this.lvWorkControls.SelectedIndexChanged += new System.EventHandler(this.lvWorkControls_SelectedIndexChanged);
      //
      // chElementType
      //
      this.chElementType.Text = "Тип элемента";
      this.chElementType.Width = 132;
      //
      // chDescription
      //
      this.chDescription.Text = "Описание";
      this.chDescription.Width = 327;
      //
      // UcWorkControlsModules
      //
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.lvWorkControls);
      this.Name = "UcWorkControlsModules";
      this.Size = new System.Drawing.Size(762, 398);
      this.ResumeLayout(false);
    }

    #endregion

    private System.Windows.Forms.ListView lvWorkControls;
    private System.Windows.Forms.ColumnHeader chElementType;
    private System.Windows.Forms.ColumnHeader chDescription;
  }
}
