using System;

namespace SuperBrowser.Model.ImageList
{
	/// <summary>
	/// 看板上一个店铺窗口的位置（屏幕像素）；X 为 null 表示尚未保存位置
	/// </summary>
	public class Rect
	{
		public int? X;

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
			// A shallow copy is enough because every field is a value type.
			return (Rect)MemberwiseClone();
		}

		/// <summary>
		/// 扩大为同时包含 other 的最小矩形（other 尚未保存位置时不变）
		/// </summary>
		public void Join(Rect other)
		{
			if (other.X == null)
			{
				return;
			}
			// Right and bottom come from the old edges, so they must be computed before X and Y
			// move. Example: (0,0,10,10) joined with (5,5,10,10) gives (0,0,15,15).
			int right = Math.Max(X.Value + Width, other.X.Value + other.Width), bottom = Math.Max(Y + Height, other.Y + other.Height);
			X = Math.Min(X.Value, other.X.Value);
			Y = Math.Min(Y, other.Y);
			Width = right - X.Value;
			Height = bottom - Y;
		}
	}
}
