using System.Drawing;
using System.IO;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace SuperBrowser.Model.ImageList
{
	/// <summary>
	/// 看板上一个店铺浏览器的缩略图，下方标出其比值
	/// </summary>
	public class ImagePannel : StackPanel
	{
		public delegate void OnBrowserButtonClickListener(string key);

		public ImagePannel(System.Windows.Forms.Form browser, int size, double ratio)
		{
			// Tag holds browser.Name so the panel can be matched back to its window.
			Tag = browser.Name;
			var image = new System.Windows.Controls.Image { Width = size };
			using (var bitmap = new Bitmap(browser.Width, browser.Height))
			using (var stream = new MemoryStream())
			{
				browser.DrawToBitmap(bitmap, new Rectangle(0, 0, bitmap.Width, bitmap.Height));
				bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
				stream.Position = 0;
				// OnLoad copies the pixels now, so the stream can be disposed when the using block
				// ends.
				image.Source = BitmapFrame.Create(stream, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
			}
			Children.Add(image);
			// Shows up to two decimals: 1.5 shows as "1.5" and 0.3333 as "0.33".
			Children.Add(new TextBlock { Text = ratio.ToString("0.##") });
		}
	}
}
