/*
 * Stores icon images as PNG files in one folder, and the file name serves as the icon's
 * identifier. The abstract base defines reading and writing by that identifier; the folder
 * implementation creates its folder when constructed, reads an icon by joining the id to the
 * folder path, and writes under a lock. Saving a null image deletes the file and returns an empty
 * id. Saving with no id makes a new name from the Icon prefix plus ".png".
 */
using System;
using System.IO;
using System.Drawing;
using System.Diagnostics;
using PluginSdk;
using PluginSdk.Tools;
using PluginSdk.Persistance;

namespace ProjectFramework.LinkedFiles
{
    public abstract class LinkedImagesManager
    {
        public abstract Image GetIcon(string id);

        /// <summary>
        /// Задать иконку. 
        /// </summary>
        /// <param name="id">Если имеющий используется в проекте идентификатор свободен - вернет его же. Если может -- изменяет и возвращает новый (соотсветствующий иконке)</param>
        /// <param name="icon">Иконка, которую сохраняет проект</param>
        /// <returns></returns>
        public abstract string SetIcon(string id, Image icon);

        public virtual string SetIcon(Image icon)
        {
            // A null id asks the implementation to choose the identifier; the folder
            // implementation generates a new file name that no existing file uses.
            return SetIcon(null, icon);
        }
    }

    public class FolderLinkedImagesManager : LinkedImagesManager
    {
        public FolderLinkedImagesManager(string directory)
        {
            _directory = directory;
            if (!Directory.Exists(_directory))
                Directory.CreateDirectory(_directory);
        }


        /// <summary>
        /// Каталог с картинками
        /// </summary>
        private readonly string _directory;

        const string IconFilePrefix = "Icon";

        private string IconFileFullPath(string fileName)
        {
            return Path.Combine(_directory, fileName);
        }

        #region LinkedImagesManager Members

        public override Image GetIcon(string id)
        {
            // An empty id means the owner has no icon, so the disk is not touched.
            if (string.IsNullOrEmpty(id))
                return null;

            // The id is used as the file name as it stands, extension included, because SetIcon
            // returns names that already end in ".png".
            string iconFile = IconFileFullPath(id);
            if (File.Exists(iconFile))
            {
                try
                {
                    // Image.FromStream needs its stream to stay open for the image's life, so the
                    // image reads a memory copy; the file itself is closed on return.
                    using (FileStream iconFileReader = new FileStream(iconFile, FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        MemoryStream iconData = new MemoryStream();
                        iconFileReader.CopyTo(iconData);
                        // The copy leaves the position at the end, so it is rewound; without this,
                        // FromStream would see no data.
                        iconData.Position = 0;
                        return Image.FromStream(iconData);
                    }
                }
                catch (Exception exc)
                {
                    // A corrupt or locked file is only traced and falls through to null, so
                    // callers cannot tell it from a missing icon.
                    Trace.WriteLine("Cannot load image from file '" + iconFile + "' : " + exc.Message);
                }
            }
            return null;
        }
        /// <summary>
        /// The lock spans name generation and the write together. Otherwise two calls on this
        /// instance could both find the same name free and overwrite each other.
        /// </summary>
        private readonly object _iconSetSync = new object();
        public override string SetIcon(string id, Image icon)
        {
            string iconId = id;
            lock (_iconSetSync)
            {

                if (icon == null)
                {
                    if (!string.IsNullOrEmpty(iconId) && File.Exists(IconFileFullPath(iconId)))
                        File.Delete(IconFileFullPath(iconId));
                    // The empty string returned here is what GetIcon treats as no icon.
                    return string.Empty;
                }

                // A given id keeps its name, and its file is overwritten in place; only a missing
                // id gets a new name.
                if (string.IsNullOrEmpty(iconId))
                {
                    iconId = CommonTools.GetUniqueName(
                        IconFilePrefix,
                        delegate(string name)
                        { return File.Exists(IconFileFullPath(name) + ".png"); })
                        + ".png";
                }


                // FileMode.Create truncates an existing file, so a smaller image leaves no stale
                // bytes behind.
                using (FileStream writer = new FileStream(IconFileFullPath(iconId), FileMode.Create))
                    icon.Save(writer, System.Drawing.Imaging.ImageFormat.Png);
                return iconId;
            }
        }

        #endregion
    }
}
