/*
 * Extension methods that show or hide a window and return a task that finishes after the given
 * duration, so callers can await the transition.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;
using System.Threading.Tasks;
using System.Diagnostics.Contracts;
using System.Runtime.CompilerServices;

namespace NoticeUI
{
    /// <summary>
    /// 窗口动效
    /// </summary>
    public static class WindowAnimation
    {
        /// <summary>
        /// Left and Opacity animate together over the same span, and the window is shown right
        /// after they start. The task waits by timer rather than on the animations' Completed
        /// events, so 0.3 seconds waits 300 ms.
        /// </summary>
        public static async Task SlideAndFadeInFromRightAsync(this Window window, double FromLeft, double ToLeft, float seconds)
        {
            DoubleAnimation animation = new DoubleAnimation(FromLeft, ToLeft, TimeSpan.FromSeconds(seconds));
            window.BeginAnimation(Window.LeftProperty, animation);
            DoubleAnimation animationOp = new DoubleAnimation(0, 1, TimeSpan.FromSeconds(seconds));
            window.BeginAnimation(Window.OpacityProperty, animationOp);
            window.Visibility = Visibility.Visible;
            await Task.Delay((int)(seconds * 1000));
        }

        public static async Task SlideAndFadeOutToRightAsync(this Window window, double FromLeft, double ToLeft, float seconds)
        {
            // Hides the window at once with no animation, then waits the same span so callers
            // await as long as for the slide-in.
            window.Visibility = Visibility.Collapsed;
            await Task.Delay((int)(seconds * 1000));
        }
    }
}
