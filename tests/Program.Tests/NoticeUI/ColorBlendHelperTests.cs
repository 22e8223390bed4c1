using NoticeUI;
using Xunit;

namespace Program.Tests.NoticeUI
{
    public class ColorBlendHelperTests
    {
        // The upper colour (first) over the lower one: half-transparent white over opaque black.
        [Fact]
        public void Blend_LaysFirstColourOverSecond()
        {
            Assert.Equal(1.0, ColorBlendHelper.ColorAlphaBlendCalculate(0.5, 1.0), 6);
            Assert.Equal(127.5, ColorBlendHelper.ColorRGBBlendCalculate(0.5, 1.0, 255, 0), 6);
            Assert.Equal(0.75, ColorBlendHelper.ColorAlphaBlendCalculate(0.5, 0.5), 6);
            Assert.Equal(0, ColorBlendHelper.ColorRGBBlendCalculate(0, 0, 255, 255));
        }
    }
}
