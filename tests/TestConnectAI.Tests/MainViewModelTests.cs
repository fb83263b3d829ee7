/*
 * Tests MainViewModel's four questionnaire scales. Items are selected through each item's
 * SelectCommand, and after LoadData(1) every scale should hold exactly one selected item, value 1.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Xunit;

namespace TestConnectAI.Tests
{
    /// <summary>The session's health questionnaire: four scales of ten items, one selected in each.</summary>
    public class MainViewModelTests
    {
        /// <summary>
        /// Gives the values of every selected item, so comparing it with a one-element array also
        /// checks that nothing else is selected.
        /// </summary>
        private static int[] Selected(ObservableCollection<ScaleItem> scale)
        {
            return scale.Where(item => item.IsSelected).Select(item => item.Value).ToArray();
        }

        private static ObservableCollection<ScaleItem>[] Scales(MainViewModel viewModel)
        {
            return new[] { viewModel.HealthSatisfactionScale, viewModel.MoodScale, viewModel.WellbeingScale, viewModel.ProductivityScale };
        }

        [Fact]
        public void LoadDataSelectsJustOneInEveryScale()
        {
            var viewModel = new MainViewModel();
            foreach (var scale in Scales(viewModel))
            {
                // Item 6 is selected first, so the test fails unless LoadData clears an earlier
                // choice as well as setting value 1.
                scale[6].SelectCommand.Execute(scale[6]);
            }

            viewModel.LoadData(1);

            Assert.All(Scales(viewModel), scale => Assert.Equal(new[] { 1 }, Selected(scale)));
        }

        [Fact]
        public void SelectingAnItemLeavesJustItSelectedInItsScale()
        {
            var viewModel = new MainViewModel();
            viewModel.LoadData(1);
            ScaleItem item = viewModel.MoodScale[4];

            // The item is passed as its own command parameter; item 4 has value 5.
            item.SelectCommand.Execute(item);

            Assert.Equal(new[] { 5 }, Selected(viewModel.MoodScale));
            Assert.Equal(new[] { 1 }, Selected(viewModel.HealthSatisfactionScale));
            Assert.Equal(new[] { 1 }, Selected(viewModel.WellbeingScale));
            Assert.Equal(new[] { 1 }, Selected(viewModel.ProductivityScale));
        }

        [Fact]
        public void ParameterThatIsNotAnItemChangesNothing()
        {
            var viewModel = new MainViewModel();
            viewModel.LoadData(1);

            // The parameter is a string, not a ScaleItem, so every scale has to keep its loaded
            // selection.
            viewModel.MoodScale[4].SelectCommand.Execute("5");

            Assert.All(Scales(viewModel), scale => Assert.Equal(new[] { 1 }, Selected(scale)));
        }
    }
}
