/*
 * Tracks a report project's editable description and build history, and tells listeners about
 * changes. Setters for descriptions, versions, embedding flag and icon mark a rebuild, raise
 * ReportProjectInfoChanged and then their own event. Items added to or removed from ExtendedItems
 * get their Report back-reference set or cleared, and they also mark a rebuild. RegisterBuild
 * clears these flags: it puts the newest build at the front of ProjectBuilds and resets
 * NeedRebuild and every item's recompilation flag.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Xml.Serialization;
using PluginSdk.Exceptions;
using PluginSdk.Tools;
using ProjectFramework.LinkedFiles;
using ReportPluginInstall.BuildInfo;
using ReportsDesign.Storage.Published;

namespace ReportsDesign.Storage.ReportProject
{
  public class ReportProjectInfo : IReportProjectInfo, IIdentificable
  {
    #region Fields

    private string _pluginId = string.Empty;
    private string _directoryName = string.Empty;

    string _iconId = string.Empty;
    private string _shortDescription = string.Empty;
    private string _fullDescription = string.Empty;

    private bool _acceptEmbeddedOnly = false;
    /// <summary>
    /// Starts true: a project with no registered build counts as needing one until RegisterBuild
    /// clears it.
    /// </summary>
    private bool _needRebuild = true;
    private PublicationLevel _publicationLevel = PublicationLevel.Normal;

    private bool _includeForTest = false;
    private Version _requiredHostVersion = null;

    private Version _minSupportedVersion = null;

    private LinkedImagesManager _imagesManager = new MemoryLinkedImageManager();

    /// <summary>
    /// Newest first: RegisterBuild inserts at index 0, and LastBuildInfo and GetLastBuildInfo rely
    /// on that order.
    /// </summary>
    private readonly List<ReportBuildFileInfo> _projectBuilds = new List<ReportBuildFileInfo>();

    private readonly KeyedList<ReportItemExtendedInfo> _extendedItems = new KeyedList<ReportItemExtendedInfo>();

    #endregion

    #region Extended items list works

    /// <summary>
    /// The hooks are set here so every add or remove, whoever makes it, keeps the back-reference
    /// and rebuild flag in step.
    /// </summary>
    public ReportProjectInfo()
    {
      _extendedItems.ItemAdded += ItemAdded;
      _extendedItems.ItemRemoving += ItemRemoving;
    }

    private void ItemAdded(KeyedList<ReportItemExtendedInfo> sender, KeyedListChangedEventArgs<ReportItemExtendedInfo> e)
    {
      // Only top-level items are expected in this list; children are reached through ChildNodes.
      Debug.Assert(e.Item.Parent == null);
      e.Item.Report = this;
      SetNeedRebuild();
    }

    private void ItemRemoving(KeyedList<ReportItemExtendedInfo> sender, KeyedListChangedEventArgs<ReportItemExtendedInfo> e)
    {
      e.Item.Report = null;
      SetNeedRebuild();
    }

    #endregion

    #region IReportProjectInfo

    [XmlAttribute]
    public string PluginId
    {
      get { return _pluginId; }
      set
      {
        if (!string.IsNullOrEmpty(_pluginId))
          throw new ReadonlyFieldSetException("_pluginId");
        _pluginId = value;
      }
    }

    #region Events

    public event ReportProjectInfoChangedDelegate ReportProjectInfoChanged;
    public event ReportProjectInfoChangedDelegate IconChanged;
    public event ReportProjectInfoChangedDelegate ShortDescriptionChanged;
    public event ReportProjectInfoChangedDelegate FullDescriptionChanged;
    public event ReportProjectInfoChangedDelegate AcceptEmbeddedOnlyChanged;
    public event ReportProjectInfoChangedDelegate RequiredHostVersionChanged;
    public event ReportProjectInfoChangedDelegate MinSupportedVersionChanged;
    public event ReportProjectInfoChangedDelegate BuildRegistered;
    public event ReportProjectInfoChangedDelegate NeedBuildChanged;
    public event ReportProjectInfoChangedDelegate PublicationLevelChanged;

    private void firePublicationLevelChanged(){
      if(PublicationLevelChanged != null)
        PublicationLevelChanged(this, EventArgs.Empty);
    }

    private void fireReportProjectChanged()
    {
      if (ReportProjectInfoChanged != null)
        ReportProjectInfoChanged(this, EventArgs.Empty);
    }

    /// <summary>
    /// Content-change helpers first mark a rebuild, so NeedBuildChanged fires before the general
    /// and specific events, and their handlers already see the flag set.
    /// </summary>
    private void fireIconChanged()
    {
      SetNeedRebuild();
      fireReportProjectChanged();

      if (IconChanged != null)
        IconChanged(this, EventArgs.Empty);
    }

    private void fireShortDescriptionChanged()
    {
      SetNeedRebuild();
      fireReportProjectChanged();

      if (ShortDescriptionChanged != null)
        ShortDescriptionChanged(this, EventArgs.Empty);
    }

    private void fireFullDescriptionChanged()
    {
      SetNeedRebuild();
      fireReportProjectChanged();

      if (FullDescriptionChanged != null)
        FullDescriptionChanged(this, EventArgs.Empty);
    }

    private void fireAcceptEmbeddedOnlyChanged()
    {
      SetNeedRebuild();
      fireReportProjectChanged();

      if (AcceptEmbeddedOnlyChanged != null)
        AcceptEmbeddedOnlyChanged(this, EventArgs.Empty);
    }

    private void fireRequiredHostVersionChanged()
    {
      SetNeedRebuild();
      fireReportProjectChanged();

      if (RequiredHostVersionChanged != null)
        RequiredHostVersionChanged(this, EventArgs.Empty);
    }

    private void fireMinSupportedVersionChanged()
    {
      SetNeedRebuild();
      fireReportProjectChanged();

      if (MinSupportedVersionChanged != null)
        MinSupportedVersionChanged(this, EventArgs.Empty);
    }

    private void fireBuildRegistered()
    {
      fireReportProjectChanged();

      if (BuildRegistered != null)
        BuildRegistered(this, EventArgs.Empty);
    }

    /// <summary>
    /// NeedRebuild's setter calls this only after the value has actually changed.
    /// </summary>
    private void fireNeedBuildChanged()
    {
      fireReportProjectChanged();

      if (NeedBuildChanged != null)
        NeedBuildChanged(this, EventArgs.Empty);
    }

    #endregion

    /// <summary>
    /// IconId and DirectoryName are set without raising any event; the Icon setter is what raises
    /// IconChanged.
    /// </summary>
    [XmlAttribute]
    public string IconId { get { return _iconId; } set { _iconId = value; } }

    [XmlAttribute]
    public string DirectoryName { get { return _directoryName; } set { _directoryName = value; } }

    [XmlAttribute]
    public string ShortDescription { get { return _shortDescription; } set { _shortDescription = value; fireShortDescriptionChanged(); } }

    [XmlAttribute]
    public string FullDescription { get { return _fullDescription; } set { _fullDescription = value; fireFullDescriptionChanged(); } }

    [XmlAttribute]
    public bool AcceptEmbeddedOnly { get { return _acceptEmbeddedOnly; } set { _acceptEmbeddedOnly = value; fireAcceptEmbeddedOnlyChanged(); } }

    /// <summary>
    /// Raises PublicationLevelChanged and does not mark a rebuild.
    /// </summary>
    [XmlAttribute]
    public bool IncludeForTest
    {
      get { return _includeForTest; }
      set { _includeForTest = value; firePublicationLevelChanged(); }
    }

    [XmlIgnore]
    public Version RequiredHostVersion { get { return _requiredHostVersion; } set { _requiredHostVersion = value; fireRequiredHostVersionChanged(); } }

    [XmlAttribute]
    public string RequiredHostVersionStr
    {
      get { return RequiredHostVersion == null ? null : RequiredHostVersion.ToString(); }
      set { RequiredHostVersion = string.IsNullOrEmpty(value) ? null : new Version(value); }
    }

    [XmlIgnore]
    public Version MinSupportedVersion { get { return _minSupportedVersion; } set { _minSupportedVersion = value; fireMinSupportedVersionChanged(); } }

    [XmlAttribute]
    public string MinSupportedVersionStr
    {
      get { return MinSupportedVersion == null ? null : MinSupportedVersion.ToString(); }
      set { MinSupportedVersion = string.IsNullOrEmpty(value) ? null : new Version(value); }
    }

    /// <summary>
    /// Inserting through this list directly skips RegisterBuild, so no flags are cleared and no
    /// event is raised.
    /// </summary>
    public List<ReportBuildFileInfo> ProjectBuilds { get { return _projectBuilds; } }

    /// <summary>
    /// The build is recorded and every item flag cleared before NeedRebuild goes false, so
    /// NeedBuildChanged and BuildRegistered handlers see a fully built state.
    /// </summary>
    public void RegisterBuild(ReportBuildFileInfo buildInfo)
    {
      ProjectBuilds.Insert(0, buildInfo);

      foreach (var item in _extendedItems){
        ClearItemNeedCompilationFlag(item);
      }

      NeedRebuild = false;
      fireBuildRegistered();
    }

    /// <summary>
    /// Depth-first over the item tree, clearing the flag on each node and all its descendants.
    /// </summary>
    private void ClearItemNeedCompilationFlag(ReportItemExtendedInfo item)
    {
      item.NeedRecompilation = false;
      foreach (var child in item.ChildNodes){
        ClearItemNeedCompilationFlag(child);
      }
    }

    [XmlIgnore]
    public IReadonlyReportBuildInfo[] ProjectBuildsReadonly { get { return _projectBuilds.ToArray(); } }

    public IReadonlyReportBuildInfo LastBuildInfo { get { return _projectBuilds.Count == 0 ? null : _projectBuilds[0]; } }

    /// <summary>
    /// Scans newest to oldest and returns the first build whose level is at least pubLevel by enum
    /// order. If the newest build is below the requested level, an older qualifying build is
    /// returned; if no build qualifies, the result is null.
    /// </summary>
    public IReadonlyReportBuildInfo GetLastBuildInfo(PublicationLevel pubLevel)
    {
      for (int i = 0; i < _projectBuilds.Count; i++){
        if (_projectBuilds[i].PublicationLevel >= pubLevel)
          return _projectBuilds[i];
      }
      return null;
    }

    [XmlIgnore]
    public Image Icon { get { return ImagesManager.GetIcon(IconId); } set { IconId = ImagesManager.SetIcon(IconId, value); fireIconChanged(); } }

    public PublicationLevel PublicationLevel
    {
      get { return _publicationLevel; }
      set
      {
        _publicationLevel = value;
        firePublicationLevelChanged();
      }
    }


    internal LinkedImagesManager ImagesManager
    {
      get { return _imagesManager; }
      set
      {
        // Если уже присутвтует менеджер, и идет замена, то выгодно перенести иконку.
        Image icon = null;
        // Clearing and re-setting the icon goes through the Icon setter, so swapping managers
        // while an icon is present raises IconChanged twice and marks a rebuild.
        if (_imagesManager != null && Icon != null)
        {
          icon = Icon;
          Icon = null;
        }

        if (value == null)
          _imagesManager = new MemoryLinkedImageManager();
        else
          _imagesManager = value;

        if (icon != null)
          Icon = icon;
      }
    }


    public KeyedList<ReportItemExtendedInfo> ExtendedItems { get { return _extendedItems; } }

    /// <summary>
    /// This is an element, not an attribute. XmlSerializer reads attributes first, so the attribute
    /// setters that mark a rebuild run before this stored value is applied, and the stored value
    /// wins.
    /// </summary>
    [XmlElement]
    public bool NeedRebuild
    {
      get { return _needRebuild; }
      set
      {
        // Equal values return early, so repeated SetNeedRebuild calls raise NeedBuildChanged only
        // on the false-to-true change.
        if (value == _needRebuild)
          return;
        _needRebuild = value;
        fireNeedBuildChanged();
      }
    }

    /// <summary>
    /// Устанавливает NeedRebuild в true
    /// </summary>
    public void SetNeedRebuild()
    {
      NeedRebuild = true;
    }



    #endregion

    #region IIdentificable Members

    public string Id
    {
      get { return _pluginId; }
    }

    #endregion
  }
}
