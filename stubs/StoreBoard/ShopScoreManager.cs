// Stand-in for the image-feature matcher that finds shops in a page's screenshot. types is the
// page's list of shop features, JSON [{"shopId","feature":"#RRGGBB"}]; a shop's best match is the
// box around the pixels of its colour. Shops whose colour is not in the picture are left out.
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using Newtonsoft.Json;

namespace SuperBrowser.Model.ImageFeature
{
    public static class ShopScoreManager
    {
        public static List<ShopScore> GetScore(Image image, string types, out Image processed)
        {
            processed = null;
            var shops = new List<ShopScore>();
            var bitmap = new Bitmap(image);
            var data = bitmap.LockBits(new Rectangle(Point.Empty, bitmap.Size), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            var pixels = new int[bitmap.Width * bitmap.Height];
            for (int row = 0; row < bitmap.Height; row++)
            {
                Marshal.Copy(data.Scan0 + row * data.Stride, pixels, row * bitmap.Width, bitmap.Width);
            }
            bitmap.UnlockBits(data);
            foreach (var shop in JsonConvert.DeserializeObject<List<ShopScore>>(types) ?? new List<ShopScore>())
            {
                int argb = ColorTranslator.FromHtml(shop.feature).ToArgb(), left = int.MaxValue, top = int.MaxValue, right = -1, bottom = -1;
                for (int i = 0; i < pixels.Length; i++)
                {
                    if (pixels[i] != argb) continue;
                    int x = i % bitmap.Width, y = i / bitmap.Width;
                    left = System.Math.Min(left, x);
                    top = System.Math.Min(top, y);
                    right = System.Math.Max(right, x);
                    bottom = System.Math.Max(bottom, y);
                }
                if (right < 0) continue;
                shop.bestMatch = new List<ShopMatch> { new ShopMatch { bounds = Rectangle.FromLTRB(left, top, right + 1, bottom + 1) } };
                shops.Add(shop);
            }
            bitmap.Dispose();
            return shops;
        }

        public class ShopScore
        {
            public string shopId;

            public string feature;

            public List<ShopMatch> bestMatch;
        }

        public class ShopMatch
        {
            public Rectangle bounds;
        }
    }
}
