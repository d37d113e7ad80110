/*
 * An editable reference project stored in one folder. References.xml holds the raw data stream,
 * and ProjectInfo.xml holds the modified flag. The constructor creates the folder if needed and
 * loads the info or creates a new one. WriteData replaces the data and raises DataChanged, then
 * sets Modified, which saves the info file and raises ModifiedChanged. FixateAsUnmodified clears
 * the flag through the same setter.
 */
using System;
using System.IO;
using PluginSdk.Persistance;
using PluginInterfaces.Common;

namespace ProjectFramework.References
{
    public class ReferenceProject: ISingleStreamDataManager
    {
        private const string ReferencesFileName = "References.xml";
        private const string ProjectInfoFileName = "ProjectInfo.xml";

        private ReferenceProjectInfo _info;

        private string ReferencesFile { get { return Path.Combine(_baseDirectory, ReferencesFileName); } }
        private string ProjectInfoFile { get { return Path.Combine(_baseDirectory, ProjectInfoFileName); } }

        public ReferenceProject(string baseDirectory) 
        {
            _baseDirectory = baseDirectory;
            FileSystemTools.CreateDirectoryIfNotExist(_baseDirectory);
            LoadInfo();
        }

        readonly string _baseDirectory;
        #region ISingleStreamDataManager
        public string BaseDirectory
        {
            get { return _baseDirectory; }
        }

        public event EventHandler DataChanged;
        public event EventHandler ModifiedChanged;

        private void FireDataChanged()
        {
            if (DataChanged != null)
                DataChanged(this, EventArgs.Empty);
        }
        private void FireModifiedChanged()
        {
            if (ModifiedChanged != null)
                ModifiedChanged(this, EventArgs.Empty);
        }
        
        #endregion
        #region Modified
        public bool Modified
        {
            get { return _info.Modified; }
            // Every assignment rewrites ProjectInfo.xml and raises ModifiedChanged, even when the
            // value is unchanged.
            private set
            {
                _info.Modified = value;
                SaveInfo();
                FireModifiedChanged();
            }
        }
        public void FixateAsUnmodified()
        {
            Modified = false;
        }
        #endregion

        private void LoadInfo()
        {
            XmlFileStorer.LoadFromXmlFileOrCreateNew(ProjectInfoFile, out _info);
        }
        private void SaveInfo()
        {
            XmlFileStorer.SaveToXmlFile(ProjectInfoFile, _info);
        }

        #region ISingleStreamDataManager Members
        public void ReadData(StreamHandleDelegate reader)
        {
            // OpenOrCreate lets a new project be read as an empty stream, and doing so leaves an
            // empty References.xml on disk.
            using (Stream stream = new FileStream(ReferencesFile, FileMode.OpenOrCreate))
                reader(stream);
        }

        public void WriteData(Stream stream)
        {
            // FileMode.Create truncates, so the new data fully replaces the old.
            using (FileStream fs = new FileStream(ReferencesFile, FileMode.Create))
                FileSystemTools.CopyStream(stream, fs);
            // DataChanged is raised before Modified is set, so its handlers still see the previous
            // Modified value.
            FireDataChanged();
            Modified = true;
        }
        #endregion
    }
}
