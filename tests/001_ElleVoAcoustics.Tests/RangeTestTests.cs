/*
 * Checks two parts of the range test: the statistics over selected result rows, and the handling
 * of the G6 transceiver's measure-range reply. The statistics tests give ResultsViewModel rows
 * built by Row and then read back the mean and standard deviation. The reply tests pass a raw
 * string through G6TransceiverResponseFactory to get a MeasureRangeResponse. They then hand that
 * response to a RequestMeasureRange, whose retry decision follows the reply status.
 */
using System;
using System.Linq;
using ElleVo.Acoustics.IO.G6Transceiver;
using ElleVo.Acoustics.Models;
using ElleVo.Acoustics.RangeTestTool.Models;
using ElleVo.Acoustics.RangeTestTool.ViewModels;
using ElleVo.Common.Units;
using Xunit;

namespace ElleVo.Acoustics.Tests
{
    public class RangeTestTests
    {
        /// <summary>
        /// Only the range length is set, because it is the only field these tests read back.
        /// </summary>
        private static ResultItem Row(double metres) => new ResultItem { RangeLength = Length.FromMetres(metres) };

        [Fact]
        public void SelectedRangesGiveMeanAndSampleStandardDeviation()
        {
            var results = new ResultsViewModel();

            results.SelectedItems = new[] { Row(100), Row(102), Row(104), Row(106) };

            Assert.Equal(103.0, results.AverageOfSelected.Metres, 9);
            // Worked: the deviations from 103 are -3, -1, 1 and 3, whose squares sum to 20.
            // Dividing by n - 1 = 3 gives sqrt(20/3), about 2.582. Dividing by 4 would give
            // sqrt(5), about 2.236, so this assertion tells the sample deviation from the
            // population deviation.
            Assert.Equal(Math.Sqrt(20.0 / 3.0), results.StdOfSelected.Metres, 9);
        }

        [Fact]
        public void EmptyRangeSetThrowsAndKeepsTheLastStatistics()
        {
            var results = new ResultsViewModel();
            results.SelectedItems = new[] { Row(50), Row(52) };

            // An empty selection must throw, and the mean of the earlier pair, (50 + 52) / 2 = 51,
            // must still be readable afterwards.
            Assert.Throws<InvalidOperationException>(() => results.SelectedItems = Enumerable.Empty<ResultItem>());
            Assert.Equal(51.0, results.AverageOfSelected.Metres, 9);
        }

        [Fact]
        public void MeasureRangeReplyGivesTravelTimeAndAddress()
        {
            // The reply carries address 1201, an R field of 1320000 that the test expects to read
            // as 1320 ms, and an OK status.
            var response = (MeasureRangeResponse)G6TransceiverResponseFactory.Create("MR:1201;R1320000,OK", TimeSpan.Zero);

            Assert.Equal("1201", response.Address);
            Assert.Equal(TimeSpan.FromMilliseconds(1320), response.TravelTime);
            Assert.Equal(ResponseStatus.Good, response.ResponseStatus);

            // A null argument is enough here, since only SetResponse and RequiresRetry are used. A
            // good reply must not ask for a retry.
            var request = new RequestMeasureRange(null);
            request.SetResponse(response);
            Assert.False(request.RequiresRetry());
        }

        [Fact]
        public void MeasureRangeWithoutReplyIsRetried()
        {
            var request = new RequestMeasureRange(null);
            request.SetResponse(G6TransceiverResponseFactory.Create("MR:1201,NO_REPLY", TimeSpan.Zero));

            Assert.Equal(ResponseStatus.NoReply, request.Response.ResponseStatus);
            Assert.True(request.RequiresRetry());
            // A reply of another kind, ARND, must be refused with ArgumentException rather than
            // stored as the measure-range response.
            Assert.Throws<ArgumentException>(() => request.SetResponse(G6TransceiverResponseFactory.Create("ARND:1201,RN12", TimeSpan.Zero)));
        }
    }
}
