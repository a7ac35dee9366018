/*
 * A double-buffered picture box. It keeps an off-screen bitmap sized to the control, lets
 * OnPaintScene subscribers draw each frame into it, then copies the finished frame to the screen
 * in one draw. The buffer is made on resize, so nothing is painted until the control has been
 * sized at least once.
 */
namespace DuckyHunt
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    class PictureBox : System.Windows.Forms.PictureBox
    {
        public delegate void PaintSceneHandler(object sender, Graphics graphics, int width, int height);

        public event PaintSceneHandler OnPaintScene;

        private Bitmap buffer;
        private Graphics graphics;


        private void PaintScene(Graphics graphics, int width, int height)
        {
            // With no subscriber, the buffer keeps the previous frame's contents and is still
            // drawn.
            if (OnPaintScene != null)
            {
                OnPaintScene(this, graphics, width, height);                
            }
        }



        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
        {

            if (graphics != null)
            {
                PaintScene(graphics, buffer.Width, buffer.Height);                
                e.Graphics.DrawImage(buffer, 0, 0);
            }
        }

        /// <summary>
        /// Left empty so the background is not erased before each frame. The buffer covers the
        /// whole control, and erasing first would make it flicker.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }



        /// <summary>
        /// The buffer always matches the control size, though never under one pixel each way; the
        /// old bitmap and graphics are disposed first.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);

            // Draw into this buffer:
            if (buffer != null)
            {
                buffer.Dispose();
            }            
            buffer = new Bitmap(Math.Max(1, this.Width), Math.Max(1, this.Height));
            
            if (graphics != null)
            {
                graphics.Dispose();
            }
            graphics = Graphics.FromImage(buffer);
        }

    }
}
