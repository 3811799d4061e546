/*
 * Exercises the custom phone controls through their example page running in PhoneRun, by dragging
 * and tapping them and reading the screen dump, including the event lines the page prints such as
 * "slider: 20". Some tests reach into the live page with FindName through dynamic and set
 * properties directly, then read the result from the screen or the visual tree. One test builds a
 * DiscreteSlider on its own to check clamping, the ValueChanged event and range checks without any
 * page.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows.Controls;
using System.Windows.Media;
using Xunit;
using ZenvoVo.Phone.Controls;

namespace Tests.ZenvoVo
{
    /// <summary>The ZenvoVo phone controls, used through their example page.</summary>
    public class ZenvoVoTests
    {
        [Fact]
        public void SliderDragAndTapSetASteppedValueAndRaiseValueChanged()
        {
            using var run = new PhoneRun("ZenvoVoExample");
            Assert.Contains("Slider Value=50", run.Screen);
            var screen = run.Do("drag Slider -120 0");      // 120 of the track's 400 pixels: 30 down
            Assert.Contains("Slider Value=20", screen);
            Assert.Contains("slider: 20", screen);
            // A drag moves the value by its distance, while a tap sets the value from where it
            // lands on the track.
            Assert.Contains("slider: 70", run.Do("tap Slider 292 20"));     // 73, to the step of 10
        }

        [Fact]
        public void SliderStaysWithinItsRange()
        {
            using var run = new PhoneRun("ZenvoVoExample");
            // A tap past the end of the 400-pixel track is held at the maximum, 100.
            Assert.Contains("slider: 100", run.Do("tap Slider 450 20"));
            dynamic shown = run.Phone.Page.FindName("Slider");
            shown.Maximum = 200;                                    // Value 100 stays: half filled
            // The first column of the Grid inside the template's Border is the filled part: 100 of
            // 200 gives 0.5.
            Assert.Equal(0.5, ((Grid)((Border)VisualTreeHelper.GetChild(shown, 0)).Child).ColumnDefinitions[0].Width.Value);
            // Dragging far to the left is held at the minimum, 0.
            Assert.Contains("slider: 0", run.Do("drag Slider -1000 0"));
            var slider = new DiscreteSlider { Maximum = 20, Minimum = 10 };
            double raised = 0;
            slider.ValueChanged += (s, e) => raised = e.NewValue;
            slider.Value = 35;
            // A Value above Maximum is held at 20, and ValueChanged reports that held value, not
            // 35.
            Assert.Equal(20, slider.Value);
            Assert.Equal(20, raised);
            slider.Maximum = 15;
            // Lowering Maximum below the current Value pulls the Value down to it.
            Assert.Equal(15, slider.Value);
            // Setting Maximum equal to Minimum (10) must throw, as must setting Minimum to 100 on
            // a new slider.
            Assert.ThrowsAny<Exception>(() => slider.Maximum = 10);
            Assert.ThrowsAny<Exception>(() => new DiscreteSlider().Minimum = 100);
        }

        [Fact]
        public void SlideMovesOnADragPastHalfAnItemOrAFlickAndWrapsAround()
        {
            using var run = new PhoneRun("ZenvoVoExample");
            Assert.Contains("slide: Red", run.Screen);
            Assert.Contains("slide: Green", run.Do("drag Slide -250 0"));   // past half of its 400 pixels
            // A short drag counts as a flick: 60 pixels to the right goes back one item.
            Assert.Contains("slide: Red", run.Do("drag Slide 60 0"));       // a flick
            // From the first item a right flick wraps to the last.
            Assert.Contains("slide: Blue", run.Do("drag Slide 60 0"));
            // And a left flick from the last wraps to the first.
            Assert.Contains("slide: Red", run.Do("drag Slide -60 0"));
        }

        [Fact]
        public void SlideShowsItemsAddedToAndRemovedFromItsCollection()
        {
            using var run = new PhoneRun("ZenvoVoExample");
            // The added item appears on the page at once.
            Assert.Contains("\"Yellow\"", run.Do("tap AddSlide"));
            // A right flick from the first item wraps to the new last item, Yellow.
            Assert.Contains("slide: Yellow", run.Do("drag Slide 60 0"));
            var screen = run.Do("tap RemoveSlide");
            Assert.DoesNotContain("Yellow", screen);
            // Removing the item that is showing moves the slide back to Red.
            Assert.Contains("slide: Red", screen);
        }

        [Fact]
        public void CyclingListSelectsATappedOrDraggedToItemWithItsSelectedTemplate()
        {
            using var run = new PhoneRun("ZenvoVoExample");
            Assert.Contains("SelectedDay \"Mon\"", run.Screen);
            var screen = run.Do("tap Wed");
            Assert.Contains("day: Wed", screen);
            Assert.Equal("Wed", Regex.Match(screen, "SelectedDay \"(\\w+)\"").Groups[1].Value);
            // Only the selected item uses the selected template, so the name shows once.
            Assert.Single(Regex.Matches(screen, "SelectedDay"));
            // Dragging 100 pixels to the left moves one item on.
            Assert.Contains("day: Thu", run.Do("drag Cycling -100 0"));
            dynamic cycling = run.Phone.Page.FindName("Cycling");      // the app's own load of the controls
            cycling.ItemsSource = new[] { "Sat", "Sun", "Thu" };   // no wider than the control: the panel keeps its size
            // With a new ItemsSource that still holds Thu, Thu stays selected.
            Assert.Contains("SelectedDay \"Thu\"", run.Do("wait 0"));
        }

        [Fact]
        public void CyclingListWrapsAroundAndStaysOnASlowDrag()
        {
            using var run = new PhoneRun("ZenvoVoExample");
            // From Mon, a right drag wraps to Fri.
            Assert.Contains("day: Fri", run.Do("drag Cycling 100 0"));
            Assert.Contains("day: Mon", run.Do("drag Cycling -100 0"));
            // A slower 60-pixel drag leaves the selection where it is.
            Assert.Contains("day: Mon", run.Do("drag Cycling -60 0"));
            dynamic cycling = run.Phone.Page.FindName("Cycling");
            cycling.Width = 300;
            // The clip follows a new Width.
            Assert.Equal(300, cycling.Clip.Rect.Width);
        }

        [Fact]
        public void PopupShowsOverThePageWithoutTheApplicationBarWhileOpen()
        {
            using var run = new PhoneRun("ZenvoVoExample");
            Assert.DoesNotContain("hello from the popup", run.Screen);
            var screen = run.Do("tap OpenPopup");
            Assert.Contains("hello from the popup", screen);
            // The application bar is hidden while the popup is open.
            Assert.DoesNotContain("appbar:", screen);
            screen = run.Do("tap ClosePopup");
            Assert.DoesNotContain("hello from the popup", screen);
            // It comes back once the popup closes.
            Assert.Contains("appbar: [spin]", screen);
        }

        [Fact]
        public void SpinProgressSpinsWhileInProgress()
        {
            using var run = new PhoneRun("ZenvoVoExample");
            Assert.DoesNotContain("Spinner", run.Screen);
            var screen = run.Do("appbar spin");
            // The spinner ellipse sits directly under the Spin element while Progress is true.
            Assert.Matches("Spin .*Progress=True\n +Ellipse Spinner", screen);
            // Tapping spin again removes it.
            Assert.DoesNotContain("Spinner", run.Do("appbar spin"));
        }

        [Fact]
        public void TiltTiltsWhilePressedAndTheTiltListShowsItsItems()
        {
            using var run = new PhoneRun("ZenvoVoExample");
            var screen = run.Do("tap Tilt 150 40");     // right of the centre: turns about the vertical axis
            Assert.Contains("pressed: rotation x 0 y -4.3, depth 18.8", screen);
            // The tilt ends as soon as the press is released.
            Assert.Contains("released: flat", screen);
            // With no coordinates, the tap gives no rotation and the full depth.
            Assert.Contains("pressed: rotation x 0 y 0, depth 25", run.Do("tap Tilt"));
            // The tilt list shows each item in its own TiltContentControl.
            Assert.Matches("Fruits\n +\\[0\\]\n +TiltContentControl\n +TextBlock \"Apple\"\n +\\[1\\]\n.*\n +TextBlock \"Banana\"\n +\\[2\\]", screen);
        }

        [Fact]
        public void AboutShowsTheAppAndLaunchesItsLinks()
        {
            using var run = new PhoneRun("ZenvoVoExample");
            Assert.Matches("\"version \"\n +TextBlock \"1.2.0\"\n +TextBlock \"© \"\n +TextBlock \"" + DateTime.Now.Year + "\"\n.*\n +TextBlock \"ZenvoVo\"", run.Screen);
            Assert.StartsWith("task: browser http://zenvovo.com\n", run.Do("tap SiteLink"));
            Assert.StartsWith("task: email to info@zenvovo.com\n", run.Do("tap EmailLink"));
            // With an empty EmailBox, tapping the email link launches nothing.
            Assert.DoesNotContain("task:", run.Do("type EmailBox", "tap EmailLink"));
        }
    }
}
