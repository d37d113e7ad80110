/*
 * WinForms helpers for ListView items and their images, a prompt to confirm removal, and tooltips
 * built from an item's subitems. Images are stored in the view's image lists under the same key as
 * the item, and that key is how SetListImage links an item to its picture.
 */
using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace PluginSdk.Tools
{
    public static class UiTools
    {
        public static void ClearListItemsAndImages(ListView lv)
        {
            lv.Items.Clear();
            if (lv.LargeImageList != null) lv.LargeImageList.Images.Clear();
            if (lv.SmallImageList != null) lv.SmallImageList.Images.Clear();

        }
        private static void SetImageListImage(ImageList il, string id, Image img)
        {
            if (il == null) return;
            if (il.Images.ContainsKey(id))
            {
                // Any image already under this key is removed first, so the call replaces it; a
                // null image only removes it.
                il.Images.RemoveByKey(id);
            }
            if (img == null) return;
            il.Images.Add(id, img);
        }
        public static void SetListImage(ListView lv, string id, Image img)
        {
            SetImageListImage(lv.LargeImageList, id, img);
            SetImageListImage(lv.SmallImageList, id, img);

            // Items[id] finds an item by its Name key; only an item that exists gets its ImageKey
            // pointed at the image.
            if (lv.Items[id] != null) lv.Items[id].ImageKey = id;
        }
        public static bool UserWantToRemoveElement()
        {
            // Returns true only when the user clicks OK.
            return MessageBox.Show("Элемент будет удален", "Предупреждение", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.OK;
        }
        public static void SetToolTipFromSubItems(ListViewItem item)
        {
            if (item == null) throw new ArgumentNullException("item");
            var sb = new StringBuilder();
            foreach (ListViewItem.ListViewSubItem subItem in item.SubItems)
            {
                if (! string.IsNullOrEmpty(subItem.Text)) sb.AppendLine(subItem.Text);
            }
            // Puts the text of each non-empty subitem on its own line, the item's own text
            // included, and trims the final line break.
            item.ToolTipText =  sb.ToString().TrimEnd(new[] {'\n', '\r'});
        }
    }
}
