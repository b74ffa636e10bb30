/*
 * Pairs a display text with an image; ToString returns the text, so controls that list the object
 * show that text.
 */
using System.Drawing;
using System.Windows.Forms;

namespace APP1
{
    class MyItem
    {
        string Text;
        public Image Img;
        public MyItem(string text, Image img)
        {
            Text = text;
            Img = img;
        }
        public override string ToString()
        {
            return Text;
        }
    }

}
