namespace DuckyHunt
{
    using System;
    using System.Drawing;
    using System.Collections;
    using System.Net;
    using System.IO;
    using System.Drawing.Imaging;

    class BitmapManager
    {
        /// <summary>
        /// Maps a file path, URL or text message to its Bitmap. Paths and messages share this one
        /// table, and entries stay until RemoveBitmap drops them.
        /// </summary>
        private Hashtable bitmaps = new Hashtable();
        
        /// <summary>
        /// The brush and font are used only by GetBitmapString, which renders text in white bold
        /// Arial 12.
        /// </summary>
        private Brush brush = new SolidBrush(Color.White);
        private Font font = new Font("Arial", 12, FontStyle.Bold);

        /// <summary>
        /// Returns the shared instance created by the static field below. The public constructor
        /// still allows separate instances, each with its own cache.
        /// </summary>
        public static BitmapManager Instance
        { 
            get
            {
                return instance;
            }
        }

        public BitmapManager()
        {
           
        }

        private static readonly BitmapManager instance = new BitmapManager();

        /// <summary>
        /// This only drops the cache entry. The Bitmap itself is not disposed here, so code still
        /// holding it can keep drawing it.
        /// </summary>
        public void RemoveBitmap(string path)
        {
            bitmaps.Remove(path);
        }

        public Bitmap GetBitmap(string path)
        {
            return GetBitmap(path, false);
        }
        /// <summary>
        /// The cache key is the path alone, so whichever flag first loads a path decides the bitmap
        /// returned for that path afterwards.
        /// </summary>
        public Bitmap GetBitmap(string path, bool transparent)
        {
            Bitmap bitmap = (Bitmap)bitmaps[path];
            // A null value in the table counts as a miss, so a failed network load, which is
            // stored as null below, is tried again on the next call.
            if (bitmap == null)
            {
                if (transparent)
                {
                    bitmap = loadCompatibleBitmap(path);
                }
                else if (path.StartsWith("http://"))
                {
                    bitmap = LoadBitmapFromNetwork(path);
                }                
                else
                {
                    bitmap = new Bitmap(path);
                }
                
                bitmaps[path] = bitmap;
            }
            return bitmap;
        }

        /// <summary>
        /// Renders msg into a 200x50 bitmap, then rotates it 270 degrees into a 50x200 bitmap that
        /// is cached under the message text itself.
        /// </summary>
        public Bitmap GetBitmapString(string msg)
        {
            Bitmap bitmap = (Bitmap)bitmaps[msg];
            if (bitmap == null)
            {
                bitmap = new Bitmap(200,50);
                Graphics graph = Graphics.FromImage(bitmap);
                graph.DrawString(msg, font, brush, 0, 0);                        
                graph.Dispose();
                // Rotation writes into a new bitmap, so the unrotated one is disposed once it has
                // been copied.
                Bitmap unrotated = bitmap;
                bitmap = RotateImage(270, unrotated);
                unrotated.Dispose();
                bitmaps.Add(msg, bitmap);
            }
            return bitmap;
        }


        /// <summary>
        /// Produces a copy of the file on a gray background, in which pixels matching the source's
        /// top-left colour are keyed out and show gray. The source corner always has the key
        /// colour, so the copy's top-left pixel is gray. Drawing the copy with transparency then
        /// treats every gray pixel of it as transparent.
        /// </summary>
        private Bitmap loadCompatibleBitmap(string filename)
        {
            Bitmap bitmap = new Bitmap(filename);
            Color transparentColor = bitmap.GetPixel(0, 0);
            Bitmap outputBitmap = new Bitmap(bitmap.Size.Width, bitmap.Size.Height);
            Graphics graph = Graphics.FromImage(outputBitmap);
            graph.Clear(Color.Gray);
            ImageAttributes imageAttribute = new ImageAttributes();
            imageAttribute.SetColorKey(transparentColor, transparentColor);
            graph.DrawImage(bitmap,
                          new Rectangle(0, 0, outputBitmap.Size.Width, outputBitmap.Size.Height),
                          0, 0, bitmap.Size.Width, bitmap.Size.Height,
                          GraphicsUnit.Pixel, imageAttribute);
            graph.Dispose();
            // The source is disposed because only the redrawn copy is kept and cached.
            bitmap.Dispose();
            return outputBitmap;
        }



        public void Draw(Graphics g, string path, int x, int y)
        {            
            Draw(g, path, x, y, false);
        }

        /// <summary>
        /// Both branches center the image on (x, y); for example, a 30x20 bitmap drawn at (100, 50)
        /// gets its top-left corner at (85, 40).
        /// </summary>
        public void Draw(Graphics g, string path,int x, int y, bool transparent)
        {
            
            Bitmap bitmap = GetBitmap(path, transparent);
            if (transparent)
            {
                
                // The colour of the top-left pixel is keyed as the only transparent colour for
                // this draw.
                Color transparentColor = bitmap.GetPixel(0, 0);
                ImageAttributes imageAttribute = new ImageAttributes();
                int decalX = bitmap.Size.Width / 2;
                int decalY = bitmap.Size.Height / 2; 
                imageAttribute.SetColorKey(transparentColor, transparentColor);
                g.DrawImage(bitmap,
                         new Rectangle(x - decalX, y - decalY, bitmap.Size.Width, bitmap.Size.Height),
                          0, 0, bitmap.Size.Width, bitmap.Size.Height,
                          GraphicsUnit.Pixel, imageAttribute);
                imageAttribute.Dispose();
            }
            else
            {
                g.DrawImage(bitmap, x - bitmap.Width / 2, y - bitmap.Height / 2);
            }                   
        }

        /// <summary>
        /// Returns null on any exception, so callers such as GetBitmap and the score form may
        /// receive null.
        /// </summary>
        public Bitmap LoadBitmapFromNetwork(string path)
        {
            try
            {
                System.Net.HttpWebRequest req = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(path);             
                req.Credentials = System.Net.CredentialCache.DefaultCredentials;
                System.Net.HttpWebResponse resp = (System.Net.HttpWebResponse)req.GetResponse();

                Stream str = resp.GetResponseStream();
                
                StreamReader sr = new StreamReader(str);
                // This will make it work in the CF.
                MemoryStream data = new MemoryStream();
                sr.BaseStream.CopyTo(data);
                // Rewinding is needed because the copy leaves the position at the end, and the
                // Bitmap must see the data from its first byte.
                data.Position = 0;

                // Closing the reader closes the stream before the response; the bitmap is made
                // from the copy, which stays open as long as the bitmap.
                sr.Close();
                resp.Close();
                return new Bitmap(data);
            }
            catch (IOException)
            {
               return null;
            }
            catch (Exception)
            {
                return null;
            }
        }
        

        /// <summary>
        /// Draws msg as vertical text centered on (x, y), keying out the colour of its top-left
        /// pixel. After the 270-degree turn, that pixel comes from the top-right corner of the
        /// 200x50 text image, source (199, 0).
        /// </summary>
        public void DrawString(Graphics g, string msg, int x, int y)
        {
            Bitmap bitmap = GetBitmapString(msg);


            Color transparentColor = bitmap.GetPixel(0, 0);
            ImageAttributes imageAttribute = new ImageAttributes();
           
            int decalX = bitmap.Size.Width / 2;
            int decalY = bitmap.Size.Height / 2; 
            imageAttribute.SetColorKey(transparentColor, transparentColor);
            g.DrawImage(bitmap,
                        new Rectangle(x - decalX, y - decalY, bitmap.Size.Width, bitmap.Size.Height),
                        0, 0, bitmap.Size.Width, bitmap.Size.Height,
                        GraphicsUnit.Pixel, imageAttribute);
            imageAttribute.Dispose();
        }
                

        /// <summary>
        /// Only 90 and 270 swap width and height; any other angle keeps the source size. Angles
        /// other than 90, 180 and 270 return a blank bitmap because the copy loop has no case for
        /// them.
        /// </summary>
        unsafe private Bitmap RotateImage(int rotationAngle, Bitmap originalBitmap)
        {
            bool rotate90 = (rotationAngle == 90 || rotationAngle == 270);
            int destWidth = rotate90 ? originalBitmap.Height : originalBitmap.Width;
            int destHeight = rotate90 ? originalBitmap.Width : originalBitmap.Height;

            Bitmap rotatedBitmap = new Bitmap(destWidth, destHeight);

            InternalRotateImage(rotationAngle, originalBitmap, rotatedBitmap);

            return rotatedBitmap;
        }
              

        /// <summary>
        /// Both bitmaps are locked as 32-bit pixels, so each pixel is read and written as one int
        /// at offset x + y * width.
        /// </summary>
        unsafe private void InternalRotateImage(int rotationAngle, Bitmap originalBitmap, Bitmap rotatedBitmap)
        {
            // Lock bitmaps
            int destWidth = rotatedBitmap.Width;
            int destHeight = rotatedBitmap.Height;
            int sourceWidth = originalBitmap.Width;
            int sourceHeight = originalBitmap.Height;
            // These are the last column and row of the destination, used to mirror coordinates.
            int xEnd = destWidth - 1;
            int yEnd = destHeight - 1;

            BitmapData sourceData = originalBitmap.LockBits(new Rectangle(0, 0, 
                                                                          sourceWidth, 
                                                                          sourceHeight),
                                                                          ImageLockMode.ReadOnly, 
                                                                          PixelFormat.Format32bppRgb);

            BitmapData rotatedImageData = rotatedBitmap.LockBits(new Rectangle(0, 0, 
                                                                               rotatedBitmap.Width, rotatedBitmap.Height), 
                                                                               ImageLockMode.WriteOnly, 
                                                                               PixelFormat.Format32bppRgb);

            int* sourcePtr = (int*)sourceData.Scan0.ToPointer();
            int* destPtr = (int*)rotatedImageData.Scan0.ToPointer();

            switch (rotationAngle)
            {
                // Source (xOld, yOld) goes to (xEnd - yOld, xOld), so the top row of the source
                // becomes the rightmost column.
                case 90:
                    for (int yOld = 0; yOld < sourceHeight; yOld++)
                    {
                        int xNew = xEnd - yOld;
                        for (int xOld = 0; xOld < sourceWidth; xOld++)
                        {
                            int sourceOffset = xOld + (yOld * sourceWidth);
                            int yNew = xOld;
                            int destOffset = xNew + (yNew * destWidth);
                            destPtr[destOffset] = sourcePtr[sourceOffset];
                        }
                    }
                    break;

                // Source (xOld, yOld) goes to (xEnd - xOld, yEnd - yOld), mirroring both axes. The
                // destination row offset is computed once per source row.
                case 180:
                    for (int yOld = 0; yOld < sourceHeight; yOld++)
                    {
                        int yNew = (yEnd - yOld) * destWidth;
                        for (int xOld = 0; xOld < sourceWidth; xOld++)
                        {
                            int sourceOffset = xOld + (yOld * sourceWidth);
                            int xNew = xEnd - xOld;
                            int destOffset = xNew + yNew;
                            destPtr[destOffset] = sourcePtr[sourceOffset];
                        }
                    }
                    break;

                // Source (xOld, yOld) goes to (yOld, yEnd - xOld). For a 200x50 source yEnd is
                // 199, so source (0, 0) lands at (0, 199) and the text reads from bottom to top.
                case 270:
                    for (int yOld = 0; yOld < sourceHeight; yOld++)
                    {
                        int xNew = yOld;
                        for (int xOld = 0; xOld < sourceWidth; xOld++)
                        {
                            int sourceOffset = xOld + (yOld * sourceWidth);
                            int yNew = yEnd - xOld;
                            int destOffset = xNew + (yNew * destWidth);
                            destPtr[destOffset] = sourcePtr[sourceOffset];
                        }
                    }
                    break;
            }

            // Unlocking copies the written pixels back into the bitmap. Both bitmaps must be
            // unlocked before they are drawn or locked again.
            originalBitmap.UnlockBits(sourceData);
            rotatedBitmap.UnlockBits(rotatedImageData);
        }

    }
}
