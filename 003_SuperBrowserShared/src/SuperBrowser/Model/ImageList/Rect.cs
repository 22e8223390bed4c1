using System;

namespace SuperBrowser.Model.ImageList
{
	/// <summary>
	/// 看板上一个店铺窗口的位置（屏幕像素）
	/// </summary>
	public class Rect
	{
		public int X;

		public int Y;

		public int Width;

		public int Height;

		public Rect()
		{
		}

		public Rect(int x, int y, int width, int height)
		{
			X = x;
			Y = y;
			Width = width;
			Height = height;
		}

		public Rect Clone()
		{
			return new Rect(X, Y, Width, Height);
		}

		/// <summary>
		/// 扩大为同时包含 other 的最小矩形
		/// </summary>
		public void Join(Rect other)
		{
			int right = Math.Max(X + Width, other.X + other.Width), bottom = Math.Max(Y + Height, other.Y + other.Height);
			X = Math.Min(X, other.X);
			Y = Math.Min(Y, other.Y);
			Width = right - X;
			Height = bottom - Y;
		}
	}
}
