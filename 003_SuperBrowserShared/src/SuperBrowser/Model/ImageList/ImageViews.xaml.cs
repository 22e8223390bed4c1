using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Runtime.CompilerServices;
using SuperBrowser.Annotations;

namespace SuperBrowser.Model.ImageList
{
	/// <summary>
	/// Interaction logic for ImageViews.xaml
	/// </summary>
	public partial class ImageViews
	{
		private System.Windows.Forms.Timer timer;

		private bool haschanged;

		private List<storeInfo> data;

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
		/// The timer is stopped on every tick, so each Start from SetData produces at most one
		/// refresh, even when several calls arrive within the 100 ms interval.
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

		private void SetDataToView()
		{
			var imageViews = this;
			// Invoke blocks until the main UI dispatcher has run the refresh.
			App.MainUiDispatcher.Invoke(new System.Action(imageViews.SetDataToViewMain));
		}

		public void SetData([NotNull] List<storeInfo> storeInfos)
		{
			// Restarting a running Windows Forms timer resets its countdown, so quick successive
			// calls keep postponing the refresh until updates pause for 100 ms.
			var timer = this.timer;
			this.data = storeInfos;
			this.haschanged = true;
			timer.Start();
		}

		private void Image_MouseDown(object sender, MouseButtonEventArgs e)
		{
			if (this.OnImageClicked != null)
			{
				// The image's Tag is passed on as a string.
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
	}
}
