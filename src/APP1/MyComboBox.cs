/*
 * Paints each row of a picture picker: the picture is scaled to the row height, then the item's
 * text and the focus frame are drawn. ComboBox1_DrawItem runs only when attached to DrawItem,
 * which ComboBox raises only in an owner-draw DrawMode.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace APP1
{
    /// <summary>
    /// Owner-drawn combo box whose rows show a MyItem's picture at the left and its text beside it.
    /// </summary>
    class MyComboBox : ComboBox
    {
        public MyComboBox(IContainer container)
        {
            container.Add(this);
        }

        public void ComboBox1_DrawItem(object sender, DrawItemEventArgs e)
        {
            e.DrawBackground();
            // Index is -1 when there is no item to draw, so only the background is painted.
            if (e.Index < 0)
            {
                return;
            }
            MyItem item = (MyItem)Items[e.Index];
            // The width keeps the picture's aspect ratio at the row height. For example, a 64×32
            // picture in a 20-pixel row is drawn 64*20/32 = 40 wide, and the text starts 45 pixels
            // in. Every item must be a MyItem or the cast throws.
            int imageWidth = item.Img.Width * e.Bounds.Height / item.Img.Height;
            e.Graphics.DrawImage(item.Img, e.Bounds.X, e.Bounds.Y, imageWidth, e.Bounds.Height);
            using (SolidBrush brush = new SolidBrush(e.ForeColor))
            {
                e.Graphics.DrawString(item.ToString(), e.Font, brush,
                    e.Bounds.X + imageWidth + 5, e.Bounds.Y + (e.Bounds.Height - e.Font.Height) / 2);
            }
            e.DrawFocusRectangle();
        }
    }
}
