/*
 * Extension methods that run slide-and-fade entrance and exit animations on a FrameworkElement and
 * return a task that finishes after a fixed wait. Each method builds one Storyboard from the
 * StoryboardHelper pieces: a Margin animation chosen by direction, plus an Opacity animation. It
 * then starts the storyboard on the element itself. For the Top and Bottom directions, the offset
 * comes from size when size is nonzero, and otherwise from the element's measured height.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Animation;

namespace NoticeUI
{
    public static class FrameworkElementAnimation
    {
        public static async Task SlideAndFadeInAsync(
            this FrameworkElement element,
            AnimationSlideInDirection direction,
            bool firstLoad,
            float seconds = 0.3f,
            bool keepMargin = true, 
            int size = 0)
        {
            Storyboard storyboard = new();
            switch(direction)
            {
                case AnimationSlideInDirection.Left:
                    storyboard.AddSlideFromLeft(seconds, element.ActualWidth, keepMargin: keepMargin);
                    break;
                case AnimationSlideInDirection.Right:
                    storyboard.AddSlideFromRight(seconds, element.ActualWidth, keepMargin: keepMargin);
                    break;
                case AnimationSlideInDirection.Top:
                    // A collapsed element reports ActualHeight 0. So when no size is given, the
                    // element is first made visible and 10 ms pass before ActualHeight is read as
                    // the offset.
                    if(size == 0)
                    {
                        element.Visibility = Visibility.Visible;
                        await Task.Delay(10);
                        storyboard.AddSlideFromLeft(0, element.ActualHeight, 0, keepMargin);
                    }
                    else
                        storyboard.AddSlideFromLeft(0, size, 0, keepMargin);
                    storyboard.AddSlideToRight(seconds, element.ActualHeight, keepMargin: keepMargin);
                    break;
                case AnimationSlideInDirection.Bottom:
                    if(size == 0)
                    {
                        element.Visibility = Visibility.Visible;
                        await Task.Delay(10);
                        storyboard.AddSlideToLeft(0, element.ActualHeight, 0, keepMargin);
                    }
                    else
                        storyboard.AddSlideToLeft(0, size, 0, keepMargin);
                    storyboard.AddSlideToRight(seconds, element.ActualHeight, keepMargin: keepMargin);
                    break;
            }

            // On the first load the fade starts from opacity 0 and runs for the full time. Later
            // fades start from the current opacity and take half the time, so 0.3 s gives 150 ms.
            if(firstLoad)
                storyboard.AddFadeIn(seconds, true);
            else
                storyboard.AddFadeIn(seconds / 2);
            storyboard.Begin(element);

            // The returned task waits 1000 ms whenever size is set, regardless of seconds.
            // Otherwise it waits seconds in milliseconds, so 0.3 s gives 300 ms. Storyboard.Begin
            // itself returns without waiting for the animation.
            int value = (int)(seconds * 1000);
            if(size != 0)
                await Task.Delay(1000);
            else
                await Task.Delay(value);
        }

        public static async Task SlideAndFadeOutAsync(
            this FrameworkElement element,
            AnimationSlideInDirection direction,
            bool firstLoad,
            float seconds = 0.3f,
            bool keepMargin = true, 
            int size = 0)
        {
            Storyboard storyboard = new();
            switch(direction)
            {
                case AnimationSlideInDirection.Left:
                    storyboard.AddSlideToLeft(seconds, element.ActualWidth, keepMargin: keepMargin);
                    break;
                case AnimationSlideInDirection.Right:
                    storyboard.AddSlideToRight(seconds, element.ActualWidth, keepMargin: keepMargin);
                    break;
                case AnimationSlideInDirection.Top:
                    if(size == 0)
                        storyboard.AddSlideToLeft(seconds, element.ActualHeight, keepMargin: keepMargin);
                    else
                        storyboard.AddSlideFromLeft(seconds, size, keepMargin: keepMargin);
                    break;
                case AnimationSlideInDirection.Bottom:
                    if(size == 0)
                        storyboard.AddSlideFromLeft(seconds, element.ActualHeight, keepMargin: keepMargin);
                    else
                        storyboard.AddSlideToLeft(seconds, size, keepMargin: keepMargin);
                    break;
            }

            // The fade-out uses the same duration as the slide, so both parts finish together.
            storyboard.AddFadeOut(seconds);
            storyboard.Begin(element);

            // The element is collapsed only after the whole duration has passed. It stays in
            // layout while it animates, and the caller's await ends once it is hidden.
            await Task.Delay((int)(seconds * 1000));
            element.Visibility = Visibility.Collapsed;
        }
    }
}
