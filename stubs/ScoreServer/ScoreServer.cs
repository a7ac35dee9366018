// Stand-in for the game's online score server (http://scores.example/duckyhunt/), which is not
// reachable here. It answers only the two calls Form2 makes and keeps the scores in memory:
//   GET /duckyhunt/sendscore.php?score=N&name=X  records the score and prints "N X";
//   GET /duckyhunt/                              a 200x194 PNG listing the scores, highest first.
// Run: mono ScoreServer.exe PORT, and start the game with http_proxy=http://127.0.0.1:PORT.
namespace DuckyHunt.Stubs
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.IO;
    using System.Net;

    static class ScoreServer
    {
        static void Main(string[] args)
        {
            List<KeyValuePair<int, string>> scores = new List<KeyValuePair<int, string>>();
            HttpListener listener = new HttpListener();
            // "*" because the game's requests come through the proxy with scores.example as host.
            listener.Prefixes.Add("http://*:" + args[0] + "/");
            listener.Start();
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                string path = context.Request.Url.AbsolutePath;
                if (path == "/duckyhunt/sendscore.php")
                {
                    int score = int.Parse(context.Request.QueryString["score"]);
                    string name = context.Request.QueryString["name"];
                    // Highest first; an equal score goes below the ones already there.
                    int i = scores.FindIndex(s => s.Key < score);
                    scores.Insert(i < 0 ? scores.Count : i, new KeyValuePair<int, string>(score, name));
                    Console.WriteLine(score + " " + name);
                }
                else if (path == "/duckyhunt/")
                {
                    context.Response.ContentType = "image/png";
                    byte[] png = DrawScores(scores);
                    context.Response.OutputStream.Write(png, 0, png.Length);
                }
                else
                {
                    context.Response.StatusCode = 404;
                }
                context.Response.Close();
            }
        }

        private static byte[] DrawScores(List<KeyValuePair<int, string>> scores)
        {
            using (Bitmap bitmap = new Bitmap(200, 194))
            using (Graphics graphics = Graphics.FromImage(bitmap))
            using (Font font = new Font("Arial", 10))
            using (MemoryStream stream = new MemoryStream())
            {
                graphics.Clear(Color.White);
                for (int i = 0; i < scores.Count && i < 10; i++)
                {
                    graphics.DrawString(scores[i].Value, font, Brushes.Black, 4, 4 + (19 * i));
                    graphics.DrawString(scores[i].Key.ToString(), font, Brushes.Black, 160, 4 + (19 * i));
                }
                bitmap.Save(stream, ImageFormat.Png);
                return stream.ToArray();
            }
        }
    }
}
