/*
 * Implements a report section whose Id, Text, Description and IconId serialize as XML attributes
 * and whose identifiers serialize as repeated PluginIdentifier elements. Setting Text,
 * Description, Icon or Tag raises the matching event after the value is stored, even when it is
 * unchanged. Add and remove notifications from the identifier list are re-raised with the section
 * as sender. The icon image itself is not serialized: it lives in a LinkedImagesManager and is
 * found through IconId, with an in-memory manager used until ImagesManager is replaced.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Xml.Serialization;
using ProjectFramework.LinkedFiles;

using PluginSdk.Exceptions;
using PluginSdk.Tools;

namespace ProjectFramework.Sections
{
    public class ReportSectionInfo : IReportSectionInfo, IIdentificable
    {
        private string _id = string.Empty;
        private string _text = string.Empty;
        private string _description = string.Empty;
        /// <summary>
        /// Unlike the other strings, Tag starts as null.
        /// </summary>
        private string _tag = null;
        private readonly KeyedList<PluginIdentifier> _pluginIdentifiers = new KeyedList<PluginIdentifier>();
        private string _iconId = string.Empty;
        /// <summary>
        /// The default manager lets Icon be read and set before any other manager is supplied.
        /// </summary>
        private LinkedImagesManager _imagesManager = new MemoryLinkedImageManager();

        public ReportSectionInfo()
        {
            // Subscribing here lets PluginIdentifierAdded and PluginIdentifierRemoving report
            // changes made directly on the PluginIdentifiers list.
            _pluginIdentifiers.ItemAdded += PluginIdAdded;
            _pluginIdentifiers.ItemRemoving += PluginIdRemoving;
        }

        public event ReportSectionInfoChangedDelegate TextChanged;

        public event ReportSectionInfoChangedDelegate DescriptionChanged;

        public event ReportSectionInfoChangedDelegate IconChanged;

        public event ReportSectionInfoChangedDelegate TagChanged;

        public event PluginIdentifiersChangedDelegate PluginIdentifierAdded;

        public event PluginIdentifiersChangedDelegate PluginIdentifierRemoving;

        private void FireTextChanged()
        {
            if (TextChanged != null)
                TextChanged(this, EventArgs.Empty);
        }

        private void FireDescriptionChanged()
        {
            if (DescriptionChanged != null)
                DescriptionChanged(this, EventArgs.Empty);
        }

        private void FireIconChanged()
        {
            if (IconChanged != null)
                IconChanged(this, EventArgs.Empty);
        }

        private void FireTagChanged()
        {
            if (TagChanged != null)
                TagChanged(this, EventArgs.Empty);
        }

        private void FirePluginIdentifierAdded(PluginIdentifier repId)
        {
            if (PluginIdentifierAdded != null)
            {
                var e = new PluginIdentifiersChangedEventArgs(repId);
                PluginIdentifierAdded(this, e);
            }
        }

        private void FirePluginIdentifierRemoving(PluginIdentifier repId)
        {
            if (PluginIdentifierRemoving != null)
            {
                var e = new PluginIdentifiersChangedEventArgs(repId);
                PluginIdentifierRemoving(this, e);
            }
        }


        private void PluginIdAdded(KeyedList<PluginIdentifier> sender,
            KeyedListChangedEventArgs<PluginIdentifier> e)
        {
            Debug.Assert(sender == _pluginIdentifiers);
            FirePluginIdentifierAdded(e.Item);
        }

        private void PluginIdRemoving(KeyedList<PluginIdentifier> sender,
            KeyedListChangedEventArgs<PluginIdentifier> e)
        {
            Debug.Assert(sender == _pluginIdentifiers);
            FirePluginIdentifierRemoving(e.Item);
        }

        [XmlAttribute]
        public string Id
        {
            get { return _id; }
            set
            {
                // Id is write-once: once it holds a non-empty value, any further set throws, while
                // null or empty may be assigned freely before that.
                if (!string.IsNullOrEmpty(_id))
                    throw new ReadonlyFieldSetException("Id");
                _id = value;
            }
        }

        [XmlAttribute]
        public string Text
        {
            get { return _text; }
            set
            {
                _text = value;
                FireTextChanged();
            }
        }

        [XmlAttribute]
        public string Description
        {
            get { return _description; }
            set
            {
                _description = value;
                FireDescriptionChanged();
            }
        }

        [XmlElement("PluginIdentifier")]
        public KeyedList<PluginIdentifier> PluginIdentifiers
        {
            get { return _pluginIdentifiers; }
        }

        [XmlAttribute]
        public string IconId
        {
            get { return _iconId; }
            // Setting IconId directly raises no IconChanged.
            set { _iconId = value; }
        }

        [XmlIgnore]
        public Image Icon
        {
            get { return ImagesManager.GetIcon(IconId); }
            set
            {
                // The manager returns the id under which it stored the image; the in-memory
                // manager returns an empty string.
                IconId = ImagesManager.SetIcon(IconId, value);
                FireIconChanged();
            }
        }

        /// <summary>
        /// With no XmlAttribute, XmlSerializer writes this public property as a child element.
        /// </summary>
        public string Tag
        {
            get { return _tag; }
            set
            {
                _tag = value;
                FireTagChanged();
            }
        }

        internal LinkedImagesManager ImagesManager
        {
            get { return _imagesManager; }
            set
            {
                Image icon = null;
                // Moving to a new manager: the icon is read from the old one and cleared there,
                // then stored again in the new one. IconChanged therefore fires twice, and IconId
                // takes the new manager's id.
                if (_imagesManager != null && Icon != null)
                {
                    icon = Icon;
                    Icon = null;
                }

                // A null manager is replaced by a fresh in-memory one, so Icon always has a
                // manager to call.
                if (value == null)
                    _imagesManager = new MemoryLinkedImageManager();
                else
                    _imagesManager = value;
                if (icon != null)
                    Icon = icon;
            }
        }
    }
}
