// Stand-in for the outside sketch program's component library: it keeps the
// sketch data as bytes and, in place of the program's renderer, saves a blank picture.
namespace RapidSketch {
    using System;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.IO;

    public class Sketch {
        private byte[] data;

        public static Sketch FromBase64String(string base64) {
            Sketch sketch = new Sketch();
            sketch.data = Convert.FromBase64String(base64);
            return sketch;
        }

        public bool IsEmpty {
            get {
                return data.Length == 0;
            }
        }

        public void Save(string fileName) {
            File.WriteAllBytes(fileName, data);
        }

        public void SaveImage(string fileName, int width, int height) {
            ImageFormat format;
            switch (Path.GetExtension(fileName).ToLowerInvariant()) {
                case ".png": format = ImageFormat.Png; break;
                case ".jpg": case ".jpeg": format = ImageFormat.Jpeg; break;
                case ".bmp": format = ImageFormat.Bmp; break;
                case ".gif": format = ImageFormat.Gif; break;
                default: throw new ArgumentException("Unknown image format '" + fileName + "'");
            }
            using (Bitmap bitmap = new Bitmap(width, height)) {
                using (Graphics g = Graphics.FromImage(bitmap)) {
                    g.Clear(Color.White);
                }
                bitmap.Save(fileName, format);
            }
        }
    }
}
