/*
 * Extension methods that each add one animation to a Storyboard: four Margin slides and two
 * Opacity fades. No target element is set on them, so they act on whatever element the storyboard
 * is begun on, as FrameworkElementAnimation does with Begin(element). Each duration is seconds
 * times 1000 milliseconds, so 0.3 gives 300 ms.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace NoticeUI
{
    public static class StoryboardHelper
    {
        public static void AddSlideFromLeft(this Storyboard storyboard, float seconds,
            double offset, float decelerationRatio = 0.9f, bool keepMargin = true)
        {
            // The element starts offset pixels to the left, for example a left margin of -300, and
            // eases back to zero. A DecelerationRatio of 0.9 spends the last 90 percent of the
            // time slowing down.
            ThicknessAnimation animation = new()
            {
                From = new(-offset, 0, 0, 0),
                To = new(0, 0, 0, 0),
                Duration = TimeSpan.FromMilliseconds(seconds * 1000),
                DecelerationRatio = decelerationRatio
            };
            // Without keepMargin, the end value moves the offset to the right margin instead of
            // clearing it, so offset 300 ends at (0,0,300,0).
            if(!keepMargin)
                animation.To = new(0, 0, offset, 0);
            storyboard.Children.Add(animation);
            Storyboard.SetTargetProperty(animation, new("Margin"));
        }

        public static void AddSlideToLeft(this Storyboard storyboard, float seconds,
            double offset, float decelerationRatio = 0.9f, bool keepMargin = true)
        {
            ThicknessAnimation animation = new()
            {
                From = new(0, 0, 0, 0),
                To = new(-offset, 0, 0, 0),
                Duration = TimeSpan.FromMilliseconds(seconds * 1000),
                DecelerationRatio = decelerationRatio
            };
            if(!keepMargin)
                animation.From = new(0, 0, offset, 0);
            storyboard.Children.Add(animation);
            Storyboard.SetTargetProperty(animation, new("Margin"));
        }


        public static void AddSlideFromRight(this Storyboard storyboard, float seconds,
            double offset, float decelerationRatio = 0.9f, bool keepMargin = true)
        {
            ThicknessAnimation animation = new()
            {
                From = new(offset, 0, 0, 0),
                To = new(0, 0, 0, 0),
                Duration = TimeSpan.FromMilliseconds(seconds * 1000),
                DecelerationRatio = decelerationRatio
            };
            // Here the right margin ends at -offset, mirroring the left slide.
            if(!keepMargin)
                animation.To = new(0, 0, -offset, 0);
            storyboard.Children.Add(animation);
            Storyboard.SetTargetProperty(animation, new("Margin"));
        }

        public static void AddSlideToRight(this Storyboard storyboard, float seconds,
            double offset, float decelerationRatio = 0.9f, bool keepMargin = true)
        {
            ThicknessAnimation animation = new()
            {
                From = new(0, 0, 0, 0),
                To = new(offset, 0, 0, 0),
                Duration = TimeSpan.FromMilliseconds(seconds * 1000),
                DecelerationRatio = decelerationRatio
            };
            // For the To slides, keepMargin changes the start value rather than the end one.
            if(!keepMargin)
                animation.From = new(0, 0, -offset, 0);
            storyboard.Children.Add(animation);
            Storyboard.SetTargetProperty(animation, new("Margin"));
        }

        public static void AddFadeIn(this Storyboard storyboard, float seconds, bool from = false)
        {
            DoubleAnimation animation = new()
            {
                From = 0,
                To = 1,
                Duration = TimeSpan.FromMilliseconds(seconds * 1000)
            };
            // A null From makes the fade start from the element's current opacity, so a
            // half-visible element does not jump to 0 first.
            if(!from)
                animation.From = null;
            storyboard.Children.Add(animation);
            Storyboard.SetTargetProperty(animation, new("Opacity"));
        }

        public static void AddFadeOut(this Storyboard storyboard, float seconds)
        {
            DoubleAnimation animation = new()
            {
                From = 1,
                To = 0,
                Duration = TimeSpan.FromMilliseconds(seconds * 1000)
            };
            // The fade-out always starts from 1, so an element that is already partly faded jumps
            // to full opacity first.
            storyboard.Children.Add(animation);
            Storyboard.SetTargetProperty(animation, new("Opacity"));
        }
    }
}
