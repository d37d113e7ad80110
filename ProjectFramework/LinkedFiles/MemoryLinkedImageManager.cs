/*
 * Keeps one image in memory whatever the id: GetIcon ignores the id, and SetIcon stores the image
 * and returns an empty id.
 */
using System.Drawing;

namespace ProjectFramework.LinkedFiles
{
    public class MemoryLinkedImageManager : LinkedImagesManager
    {
        private Image _icon = null;

        public override Image GetIcon(string id)
        {
            return _icon;
        }

        public override string SetIcon(string id, Image icon)
        {
            _icon = icon;
            return string.Empty;
        }
    }
}
