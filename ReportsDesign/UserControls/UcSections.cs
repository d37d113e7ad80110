/*
 * Shows report sections as tiles in a ListView. The tiles cover the sections of the assigned
 * ReportSectionsManager plus custom sections registered directly on the control. Setting
 * SectionsManager clears the list and detaches from the old manager and its sections. It then
 * subscribes to the new manager's created and removing events and to each section's change events,
 * and refills the list. Rows are keyed by section Id, so the change handlers find their row by Id
 * to update its text, description, icon or background. Selection changes are re-raised as
 * SelectedChanged, and disposal sets the manager to null to drop the subscriptions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ProjectFramework.Sections;
using ReportsDesign.Storage.Sections;
using PluginSdk.Tools;
using PluginSdk.Persistance;


namespace ReportsDesign.UserControls
{
	public class UcSections : UserControl
	{
		private System.Windows.Forms.ListView lvSections;
		private System.Windows.Forms.ColumnHeader chText;
		private System.Windows.Forms.ImageList ilSectionsBig;
		private System.Windows.Forms.ImageList ilSectionSmall;

		private System.ComponentModel.IContainer components = null;

		protected override void Dispose( bool disposing )
		{
			if( disposing && (components != null) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.lvSections = new System.Windows.Forms.ListView();
			this.chText = new System.Windows.Forms.ColumnHeader();
			this.ilSectionsBig = new System.Windows.Forms.ImageList( this.components );
			this.ilSectionSmall = new System.Windows.Forms.ImageList( this.components );
			this.SuspendLayout();
			// 
			// lvSections
			// 
			this.lvSections.Columns.AddRange( new System.Windows.Forms.ColumnHeader[] {
            this.chText} );
			this.lvSections.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lvSections.FullRowSelect = true;
			this.lvSections.HideSelection = false;
			this.lvSections.LargeImageList = this.ilSectionsBig;
			this.lvSections.Location = new System.Drawing.Point( 0, 0 );
			this.lvSections.MultiSelect = false;
			this.lvSections.Name = "lvSections";
			this.lvSections.ShowItemToolTips = true;
			this.lvSections.Size = new System.Drawing.Size( 333, 441 );
			this.lvSections.SmallImageList = this.ilSectionSmall;
			this.lvSections.TabIndex = 1;
			this.lvSections.UseCompatibleStateImageBehavior = false;
			this.lvSections.View = System.Windows.Forms.View.Tile;
			this.lvSections.SelectedIndexChanged += new System.EventHandler( this.lvSections_SelectedIndexChanged );
			// 
			// ilSectionsBig
			// 
			this.ilSectionsBig.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.ilSectionsBig.ImageSize = new System.Drawing.Size( 32, 32 );
			this.ilSectionsBig.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// ilSectionSmall
			// 
			this.ilSectionSmall.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.ilSectionSmall.ImageSize = new System.Drawing.Size( 16, 16 );
			this.ilSectionSmall.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// UcSections
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add( this.lvSections );
			this.Name = "UcSections";
			this.Size = new System.Drawing.Size( 333, 441 );
			this.ResumeLayout( false );

		}

		#endregion

		/// <summary>
		/// Custom sections are kept apart from the manager and re-added by FillList whenever the
		/// manager changes. Their Text, Description, Icon and Tag change events are not subscribed
		/// to.
		/// </summary>
		private readonly List<IReportSectionInfo> _unbindedSections = new List<IReportSectionInfo>();
		private ReportSectionsManager _sectionsManager = null;

		public UcSections()
		{
			InitializeComponent();
			// On disposal the manager is set to null, which removes the handlers this control
			// attached to the manager and its sections.
			Disposed += Cleanup;
		}

		void Cleanup( object sender, EventArgs e )
		{
			SectionsManager = null;
		}

		/// <summary>
		/// Рекомендуемый метод для регистрации разделов "неиз коробки"
		/// </summary>
		public void RegisterCustomSection( IReportSectionInfo unbindedSection )
		{
			// Registering the same section twice does nothing. Contains compares with Equals.
			if( _unbindedSections.Contains( unbindedSection ) )
				return;

			_unbindedSections.Add( unbindedSection );
			AddElementToList( unbindedSection );
		}

		/// <summary>
		/// Рекомендуемый метод для разрегистрации разделов "неиз коробки"
		/// </summary>
		public void UnregisterCustomSection( IReportSectionInfo unbindedSection )
		{
			if( !_unbindedSections.Contains( unbindedSection ) )
				return;

			// The row is removed before the list entry. Unknown sections are ignored.
			RemoveElementFromList( unbindedSection );
			_unbindedSections.Remove( unbindedSection );
		}

		private void ClearList()
		{
			UiTools.ClearListItemsAndImages( lvSections );
		}

		private void SetListImage( string id, Image img )
		{
			UiTools.SetListImage( lvSections, id, img );
		}

		private void AddElementToList( IReportSectionInfo section )
		{
			// The section Id is the image key, and item.Name below makes it the item key. Every
			// Items[Id] lookup below relies on Ids being unique.
			var item = new ListViewItem( new string[]{ 
                section.Text, section.Description,
            }, section.Id );

			lvSections.Items.Add( item );
			item.Tag = section;
			item.Name = section.Id;

			UiTools.SetToolTipFromSubItems( item );
			SetListImage( section.Id, section.Icon );

			RefreshSectionActive( section );
		}

		private void RemoveElementFromList( IReportSectionInfo section )
		{
			// The image stored under the Id is cleared before the row with that key is removed.
			SetListImage( section.Id, null );
			lvSections.Items.RemoveByKey( section.Id );
		}

		private void FillList()
		{
			// Manager sections are listed first and custom sections after them.
			foreach( IReportSectionInfo s in SectionsManager.GetReportSections() )
				AddElementToList( s );

			foreach( IReportSectionInfo s in _unbindedSections )
				AddElementToList( s );
		}

		private void BindToSections()
		{
			if( _sectionsManager == null )
				return;

			foreach( IReportSectionInfo section in SectionsManager.GetReportSections())
			{
				BindToSection( section );
			}
		}

		private void UnbindFromSections()
		{
			if( _sectionsManager == null )
				return;

			foreach( IReportSectionInfo section in SectionsManager.GetReportSections() )
			{
				UnbindFromSection( section );
			}
		}

		private void BindToSection( IReportSectionInfo section )
		{
			section.TextChanged += SectionTextChanged;
			section.DescriptionChanged += SectionDescriptionChanged;
			section.IconChanged += SectionIconChanged;
			section.TagChanged += SectionTagChanged;
		}

		private void UnbindFromSection( IReportSectionInfo section )
		{
			section.TextChanged -= SectionTextChanged;
			section.DescriptionChanged -= SectionDescriptionChanged;
			section.IconChanged -= SectionIconChanged;
			section.TagChanged -= SectionTagChanged;
		}

		void SectionIconChanged( IReportSectionInfo sender, EventArgs e )
		{
			SetListImage( sender.Id, sender.Icon );
		}

		void SectionTextChanged( IReportSectionInfo sender, EventArgs e )
		{
			// The row is found by the Id key set in AddElementToList. The tooltip is rebuilt
			// because it is built from the sub-items.
			lvSections.Items[ sender.Id ].Text = sender.Text;
			UiTools.SetToolTipFromSubItems( lvSections.Items[ sender.Id ] );
		}

		void SectionDescriptionChanged( IReportSectionInfo sender, EventArgs e )
		{
			// Sub-item 1 is the description, the second string given to the item in
			// AddElementToList.
			lvSections.Items[ sender.Id ].SubItems[ 1 ].Text = sender.Description;
			UiTools.SetToolTipFromSubItems( lvSections.Items[ sender.Id ] );
		}

		private void RefreshSectionActive( IReportSectionInfo section )
		{
			// Color.Empty restores the default background. Gray marks a section whose extended
			// info, parsed from its Tag on every refresh, says it is not included in the
			// publication.
			Color c = Color.Empty;

			SectionExtendedInfo extInfo = XmlStorer<SectionExtendedInfo>.TryLoadFrom( section.Tag );

			if( ! extInfo.IncludeToPublication )
				c = Color.Gray;

			lvSections.Items[ section.Id ].BackColor = c;
		}

		void SectionTagChanged( IReportSectionInfo sender, EventArgs e )
		{
			RefreshSectionActive( sender );
		}

		public ReportSectionsManager SectionsManager
		{
			get
			{
				return _sectionsManager;
			}
			set
			{
				// Assigning the current manager again does nothing, so its handlers are never
				// attached twice.
				if( value == _sectionsManager )
					return;

				//Если мы сейчас находимся в состоянии диспоузинга, то некорректно обращаться к контролам.
				if( !Disposing )
					ClearList();

				// The old manager is still in the field at this point, which UnbindFromSections
				// needs because it enumerates SectionsManager.
				if( _sectionsManager != null )
				{
					UnbindFromSections();
					_sectionsManager.ReportSectionCreated -= SectionCreated;
					_sectionsManager.ReportSectionRemoving -= SectionRemoving;
				}

				_sectionsManager = value;

				if( _sectionsManager != null )
				{
					// Each section is bound and both manager events are attached before the list
					// is filled.
					BindToSections();
					_sectionsManager.ReportSectionCreated += SectionCreated;
					_sectionsManager.ReportSectionRemoving += SectionRemoving;
					FillList();
				}
			}
		}

		public event EventHandler SelectedChanged;

		private void FireSelectedChanged()
		{
			if( SelectedChanged != null )
				SelectedChanged( this, EventArgs.Empty );
		}

		public IReportSectionInfo SelectedSection
		{
			get
			{
				// MultiSelect is off, so a count other than one means nothing is selected and null
				// is returned.
				if( lvSections.SelectedItems.Count == 1 )
					return (IReportSectionInfo)lvSections.SelectedItems[ 0 ].Tag;
				return null;
			}
		}

		private void SectionCreated( object sender,
			ProjectFramework.Common.ElementInstalledEventArgs<IReportSectionInfo> e )
		{
			// New sections are added, then bound. Removal does the reverse: it unbinds first, then
			// removes the row.
			AddElementToList( e.Element );
			BindToSection( e.Element );
		}

		private void SectionRemoving( object sender,
			ProjectFramework.Common.ElementUninstallingEventArgs<IReportSectionInfo> e )
		{
			UnbindFromSection( e.Element );
			RemoveElementFromList( e.Element );
		}

		private void lvSections_SelectedIndexChanged( object sender, EventArgs e )
		{
			FireSelectedChanged();
		}
	}
}
