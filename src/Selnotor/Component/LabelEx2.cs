/*
 * A Label that draws its own background and text so it can look transparent over a picture.
 */
using System.Windows.Forms;
using System.Resources;
using System.Drawing;

namespace Selnotor.Component
{
    public class LabelEx2 : Label
    {
        public LabelEx2()
        {

        }

        /// <summary>
        /// 背景无法透明，重新定义后，背景能透明
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }
        protected override void OnPaint(PaintEventArgs e)
        {
            if (this.BackgroundImage != null)
            {
                // The source rectangle starts at the label's Location, so if the parent's image is
                // assigned as BackgroundImage, the label shows the patch of that image lying
                // beneath it.
                e.Graphics.DrawImage(this.BackgroundImage,new Rectangle(0,0,this.Width,this.Height),
                    this.Location.X,this.Location.Y,this.Width,this.Height,GraphicsUnit.Pixel);
            }
               e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                SolidBrush drawBrush = new SolidBrush(this.ForeColor);
                e.Graphics.DrawString(this.Text,this.Font,drawBrush,
                    new RectangleF(0, 0, this.Width, this.Height));
                drawBrush.Dispose();
        }

    }
}
