/*
 * Runs the ObneTraExample app twice, once with a device value and once with null, and checks the
 * answer on screen and that LayoutRoot ends with no children.
 */
using System.Windows.Controls;
using Xunit;

namespace Tests.ObneTra
{
    public class ObneTraTests
    {
        [Theory]
        [InlineData("310-410", "LG device: yes")]
        [InlineData(null, "LG device: no")]
        public void TheCheckAnswersFromTheCameraAndRemovesTheViewfinder(string lg, string answer)
        {
            using var run = new PhoneRun("ObneTraExample", lg);
            Assert.Contains("Result \"" + answer + "\"", run.Screen);
            Assert.Empty(((Panel)run.Phone.Page.FindName("LayoutRoot")).Children);
        }
    }
}
