/*
 * Checks that SaveChanges with an empty selection does not throw and leaves SurveyLine null.
 */
using ElleVo.SurveyLines.ViewModels;
using Xunit;

namespace ElleVo.SurveyLines.Tests
{
    public class MultiSurveyLineViewModelTests
    {
        [Fact]
        public void SaveChanges_WithNoLinesSelected_DoesNothing()
        {
            var viewModel = new MultiSurveyLineViewModel(new SurveyLineItemViewModel[0]);

            viewModel.SaveChanges();

            Assert.Null(viewModel.SurveyLine);
        }
    }
}
