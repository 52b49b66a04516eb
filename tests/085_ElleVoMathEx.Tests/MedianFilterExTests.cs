/*
 * Feeds a three-sample median filter with two-element arrays, checks that each element is filtered
 * over its own window, then checks that Reset empties the window.
 */
using Xunit;

namespace ElleVo.MathEx.Tests
{
    public class MedianFilterExTests
    {
        [Fact]
        public void ProcessSample_FiltersEachPropertyOverItsWindow()
        {
            var filter = new MedianFilterEx<double[]>(3, v => v, s => s[0], s => s[1]);

            filter.ProcessSample(new[] { 5.0, -1.0 });
            filter.ProcessSample(new[] { 1.0, -7.0 });
            var third = filter.ProcessSample(new[] { 9.0, -4.0 });
            // The window now holds the last three: (1, 9, 3) and (-7, -4, 100).
            var fourth = filter.ProcessSample(new[] { 3.0, 100.0 });

            // For the third sample the medians of (5, 1, 9) and (-1, -7, -4) are 5 and -4.
            Assert.Equal(new[] { 5.0, -4.0 }, third);
            Assert.Equal(new[] { 3.0, -4.0 }, fourth);

            filter.Reset();
            // After Reset the window holds one sample, so the median is that sample.
            Assert.Equal(new[] { 8.0, 2.0 }, filter.ProcessSample(new[] { 8.0, 2.0 }));
        }
    }
}
