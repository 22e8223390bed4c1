/*
 * Declares the static ImageExtensions class, which holds no members.
 */
using System.Drawing.Imaging;

namespace Localization
{
	public static class ImageExtensions
	{
	}
}
