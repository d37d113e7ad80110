/*
 * Holds a report plugin's published description for XML serialization: identifier, icon,
 * descriptions, embedding flag, host-version limits and the build info it was published from.
 * Versions are stored as string attributes and parsed back into Version objects. The icon stays
 * out of the XML and lives in a linked-image manager under IconId.
 */
using System;
using System.Drawing;
using System.Xml.Serialization;
using PluginSdk.Exceptions;
using PluginSdk.Tools;
using ProjectFramework.LinkedFiles;
using ReportPluginInstall.BuildInfo;
using ReportsDesign.Storage.Published;

namespace ReportsDesign.Storage.Publications
{
  public class PublicatedPluginInfo : IPublicatedPluginInfo, IIdentificable
  {

    #region Fields

    private string _pluginId = string.Empty;
    private string _shortDescription = string.Empty;
    private string _fullDescription = string.Empty;
    private bool _acceptEmbeddedOnly = false;
    private Version _requiredHostVersion = null;
    string _iconId = string.Empty;
    private LinkedImagesManager _imagesManager = new MemoryLinkedImageManager();

    #endregion

    #region IPublictedPluginInfo

    [XmlAttribute]
    public string PluginId
    {
      get { return _pluginId; }
      // Write-once: while the id is empty any value is accepted. Once a non-empty id is stored,
      // every later set throws, e.g. setting "a" then "b" fails on "b".
      set
      {
        if (!string.IsNullOrEmpty(_pluginId))
          throw new ReadonlyFieldSetException("_pluginId");
        _pluginId = value;
      }
    }

    [XmlAttribute]
    public string IconId { get { return _iconId; } set { _iconId = value; } }

    [XmlAttribute]
    public string ShortDescription { get { return _shortDescription; } set { _shortDescription = value; } }

    [XmlAttribute]
    public string FullDescription { get { return _fullDescription; } set { _fullDescription = value; } }

    [XmlAttribute]
    public bool AcceptEmbeddedOnly { get { return _acceptEmbeddedOnly; } set { _acceptEmbeddedOnly = value; } }

    [XmlIgnore]
    public Version RequiredHostVersion { get { return _requiredHostVersion; } set { _requiredHostVersion = value; } }

    /// <summary>
    /// Serialized form of RequiredHostVersion: null or empty means no requirement, and any other
    /// text goes through new Version, so "2.1" round-trips and malformed text throws during load.
    /// </summary>
    [XmlAttribute]
    public string RequiredHostVersionStr
    {
      get { return RequiredHostVersion == null ? null : RequiredHostVersion.ToString(); }
      set { RequiredHostVersion = string.IsNullOrEmpty(value) ? null : new Version(value); }
    }

    private Version _minSupportedVersion = null;

    [XmlIgnore]
    public Version MinSupportedVersion { get { return _minSupportedVersion; } set { _minSupportedVersion = value; } }

    [XmlAttribute]
    public string MinSupportedVersionStr
    {
      get { return MinSupportedVersion == null ? null : MinSupportedVersion.ToString(); }
      set { MinSupportedVersion = string.IsNullOrEmpty(value) ? null : new Version(value); }
    }

    private ReportBuildInfo _projectBuild = new ReportBuildInfo();

    public ReportBuildInfo BuildInfo { get { return _projectBuild; } set { _projectBuild = value; } }

    /// <summary>
    /// The interface view returns the same instance through its read-only interface.
    /// </summary>
    IReadonlyReportBuildInfo IPublicatedPluginInfo.BuildInfo { get { return _projectBuild; } }

    /// <summary>
    /// Reading asks the manager for the image under IconId; writing hands the image to the manager
    /// and keeps the id it returns.
    /// </summary>
    [XmlIgnore]
    public Image Icon { get { return ImagesManager.GetIcon(IconId); } set { IconId = ImagesManager.SetIcon(IconId, value); } }
    #endregion

    internal LinkedImagesManager ImagesManager
    {
      get { return _imagesManager; }
      set
      {
        // Если уже присутвтует менеджер, и идет замена, то выгодно перенести иконку.
        Image icon = null;
        // The icon is read and cleared through the old manager before the swap, then stored
        // through the new one, so IconId ends up pointing into the new manager.
        if (_imagesManager != null && Icon != null)
        {
          icon = Icon;
          Icon = null;
        }

        // A null value is replaced with a fresh in-memory manager, so ImagesManager is never left
        // null.
        if (value == null)
          _imagesManager = new MemoryLinkedImageManager();
        else
          _imagesManager = value;

        if (icon != null)
          Icon = icon;
      }
    }

    #region IIdentificable

    public string Id
    {
      get { return _pluginId; }
    }

    #endregion

  }
}
