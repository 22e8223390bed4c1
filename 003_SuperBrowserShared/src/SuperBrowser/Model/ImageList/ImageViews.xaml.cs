/*
 * Shows a window over a screen rectangle whose single panel holds either store rows or browser
 * thumbnails and ratio mark buttons, raising events with the browser id when they are clicked.
 * SetData only records the list and starts a 100 ms timer; the tick rebuilds the rows on the main
 * UI dispatcher and stops the timer, so the list shown is whatever was last set before the tick.
 * Resize sets both the window position and the layout area, and GetShowRect hands out consecutive
 * grid cells until RemoveBrowserImagePannels clears the panel and restarts at cell zero.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Runtime.CompilerServices;
using SuperBrowser.Annotations;
using SuperBrowserShared;
using System.Collections.Concurrent;
using System.Windows.Media.Imaging;
using Rectangle = System.Drawing.Rectangle;
using Size = System.Drawing.Size;

namespace SuperBrowser.Model.ImageList
{
	/// <summary>
	/// Interaction logic for ImageViews.xaml
	/// </summary>
	public partial class ImageViews
	{
		private System.Windows.Forms.Timer timer;

		/// <summary>
		/// Set by SetData and cleared after the tick rebuilds the view, so a tick with nothing new
		/// does no work.
		/// </summary>
		private bool haschanged;

		private List<storeInfo> data;

		// 看板覆盖的屏幕区域、排布缩略图的区域、下一个空位
		private Rectangle bounds;

		private Size display;

		/// <summary>
		/// Index of the next grid cell, counted row by row.
		/// </summary>
		private int slot;

		private ConcurrentStack<string> browserStack;

		/// <summary>
		/// Multicast delegate; each added listener is invoked for every mark click.
		/// </summary>
		private ImagePannel.OnBrowserButtonClickListener markListener;

		public delegate void ViewClicked(string browserid);

		public delegate void ViewCloseClicked(string browserid);

		public delegate void ImageClicked(string browserid);

		/// <summary>
		/// 店铺看板：窗口覆盖 bounds
		/// </summary>
		public ImageViews(Rectangle bounds) : this()
		{
			this.Resize(bounds);
		}

		public void Resize(Rectangle bounds)
		{
			// This also overwrites any size given earlier through SetDispalyBounds.
			this.bounds = bounds;
			this.display = bounds.Size;
			// Invoked on the window's dispatcher so callers on other threads can move the window.
			this.Dispatcher.Invoke(new System.Action(() =>
			{
				this.Left = bounds.X;
				this.Top = bounds.Y;
				this.Width = bounds.Width;
				this.Height = bounds.Height;
			}));
		}

		public Size GetSize()
		{
			return this.display;
		}

		public void SetDispalyBounds(Size size)
		{
			this.display = size;
		}

		public void SetDispalyBounds(Rectangle rect)
		{
			this.SetDispalyBounds(rect.Size);
		}

		/// <summary>
		/// 按行依次分配下一个 size 大小的空位（RemoveBrowserImagePannels 后从头开始）
		/// </summary>
		public Rect GetShowRect(Size size)
		{
			// For example, a display width of 1000 and a cell of 300 by 200 gives 3 columns, so
			// slot 4 lands at bounds.X + 300, bounds.Y + 200; a cell wider than the display still
			// yields one column.
			var columns = System.Math.Max(1, this.display.Width / System.Math.Max(1, size.Width));
			var rect = new Rect(this.bounds.X + this.slot % columns * size.Width, this.bounds.Y + this.slot / columns * size.Height, size.Width, size.Height);
			this.slot++;
			return rect;
		}

		public void AddBrowserImageMarkListener(ImagePannel.OnBrowserButtonClickListener listener)
		{
			this.markListener += listener;
		}

		public void SetEanbleTopmost(bool enable)
		{
			this.Dispatcher.Invoke(new System.Action(() => this.Topmost = enable));
		}

		/// <summary>
		/// 清空缩略图与标记；browserStack 为新的店铺顺序
		/// </summary>
		public void RemoveBrowserImagePannels(ConcurrentStack<string> browserStack)
		{
			this.browserStack = browserStack;
			// Resetting the slot makes the next GetShowRect start again at the top-left cell.
			this.slot = 0;
			this.Dispatcher.Invoke(new System.Action(() => this.listPan.Children.Clear()));
		}

		public void AddBrowserImagePannel(System.Windows.Forms.Form browser, int size, double ratio)
		{
			this.Dispatcher.Invoke(new System.Action(() => this.listPan.Children.Add(new ImagePannel(browser, size, ratio))));
		}

		/// <summary>
		/// 店铺的标记按钮：点击交给 AddBrowserImageMarkListener 的监听者
		/// </summary>
		public void AddBrowserImageMark(string browserid, double ratio)
		{
			this.Dispatcher.Invoke(new System.Action(() =>
			{
				// The label shows at most two decimals, so 1.2345 reads "1.23" and 2 reads "2";
				// the id is kept in Tag.
				var mark = new Button { Content = ratio.ToString("0.##"), Tag = browserid };
				mark.Click += (s, e) => this.markListener?.Invoke(browserid);
				this.listPan.Children.Add(mark);
			}));
		}

		public ImageViews()
		{
			this.InitializeComponent();
			this.timer = new System.Windows.Forms.Timer
			{
				Interval = 100
			};
			this.timer.Tick += this.Timer_Tick;
		}

		 
		/// <summary>
		/// The timer is stopped on every tick, so each SetData call causes at most one rebuild.
		/// </summary>
		private void Timer_Tick(object sender, System.EventArgs e)
		{
			if (this.haschanged)
			{
				this.SetDataToView();
				this.haschanged = false;
			}
			this.timer.Stop();
		}

		public event ImageViews.ViewClicked OnClicked;
		public event ImageViews.ViewCloseClicked OnCloseClicked;
		public event ImageViews.ImageClicked OnImageClicked;

		/// <summary>
		/// 每个店铺一行：缩略图（点击为 OnImageClicked）、名称（点击为 OnClicked）、关闭（OnCloseClicked）
		/// </summary>
		private void SetDataToViewMain()
		{
			// Thumbnails and marks share this panel, so a rebuild removes them as well.
			this.listPan.Children.Clear();
			foreach (var item in this.data)
			{
				var row = new StackPanel { Orientation = Orientation.Horizontal, Tag = item.browserid };
				if (!string.IsNullOrEmpty(item.image))
				{
					// The image field is decoded as Base64 bytes into a bitmap 64 pixels wide;
					// rows without an image show only the name and close buttons.
					var image = new Image { Width = 64, Tag = item.browserid, Source = BitmapFrame.Create(new System.IO.MemoryStream(System.Convert.FromBase64String(item.image))) };
					image.MouseDown += this.Image_MouseDown;
					row.Children.Add(image);
				}
				// The selected store's name is drawn in bold.
				var name = new Button { Content = item.name, FontWeight = item.selected ? FontWeights.Bold : FontWeights.Normal };
				name.Click += (s, e) => this.OnClicked?.Invoke(item.browserid);
				var close = new Button { Content = "×" };
				close.Click += (s, e) => this.OnCloseClicked?.Invoke(item.browserid);
				row.Children.Add(name);
				row.Children.Add(close);
				this.listPan.Children.Add(row);
			}
		}

		private void SetDataToView()
		{
			var imageViews = this;
			App.MainUiDispatcher.Invoke(new System.Action(imageViews.SetDataToViewMain));
		}

		public void SetData([NotNull] List<storeInfo> storeInfos)
		{
			var timer = this.timer;
			this.data = storeInfos;
			this.haschanged = true;
			timer.Start();
		}

		private void Image_MouseDown(object sender, MouseButtonEventArgs e)
		{
			if (this.OnImageClicked != null)
			{
				// The image's Tag holds the browser id set when the row was built.
				this.OnImageClicked(((Image)sender).Tag.ToString());
			}
		}
	}

	public class storeInfo
	{
		public string browserid;

		public string image;

		public string imageX;

		public string name;

		public bool sign;

		public bool selected;

		// 看板：模式（0、1 参与排布）、浏览器窗口与数据、排布位置、打分结果与截取区域
		public int mode;

		public SuperBrowser.Model.Browser.SBrowser browser;

		public SuperBrowserCommonShared.Browser.IBrowserDataProvider browserDataProvider;

		public Rect originRect = new Rect();

		public bool done;

		public double score;

		public double total;

		public double reject;

		public double other;

		public int sx;

		public int sy;

		public int sw;

		public int sh;
	}
}
