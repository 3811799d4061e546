/*
 * Fills the ZenvoVo sample controls with items and echoes each control's event into its text
 * block. Slides can be added and removed at run time through the observable collection. Buttons
 * toggle the popup and Spin. The tilt handlers read the rotation and depth of Tilt's first visual
 * child when it is pressed and after it is released.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Phone.Controls;

namespace ZenvoVoExample
{
    /// <summary>Each ZenvoVo control with a few items; the text blocks under them show what they did.</summary>
    public partial class MainPage : PhoneApplicationPage
    {
        private static readonly string[] Colours = { "Red", "Green", "Blue", "Yellow", "Purple", "Orange" };
        private readonly ObservableCollection<string> slides = new ObservableCollection<string> { "Red", "Green", "Blue" };

        public MainPage()
        {
            InitializeComponent();
            Slide.ItemsSource = slides;
            Slide.SelectedItem = slides[0];
            Cycling.ItemsSource = new[] { "Mon", "Tue", "Wed", "Thu", "Fri" };
            Cycling.SelectedItem = "Mon";
            Fruits.ItemsSource = new[] { "Apple", "Banana", "Cherry" };
        }

        private void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            SliderText.Text = "slider: " + e.NewValue;
        }

        private void Slide_SelectionChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            SlideText.Text = "slide: " + e.NewValue;
        }

        private void AddSlide_Click(object sender, RoutedEventArgs e)
        {
            // Cycles through Colours by count, so names repeat: with 3 slides the next is
            // Colours[3], "Yellow", and with 6 it wraps to "Red".
            slides.Add(Colours[slides.Count % Colours.Length]);
        }

        private void RemoveSlide_Click(object sender, RoutedEventArgs e)
        {
            // Never removes the last slide, so at least one always remains.
            if (slides.Count > 1)
                slides.RemoveAt(slides.Count - 1);
        }

        private void Cycling_SelectionChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            CyclingText.Text = "day: " + e.NewValue;
        }

        private void OpenPopup_Click(object sender, RoutedEventArgs e)
        {
            Popup.IsOpen = true;
        }

        private void ClosePopup_Click(object sender, RoutedEventArgs e)
        {
            Popup.IsOpen = false;
        }

        private void Spin_Click(object sender, EventArgs e)
        {
            Spin.Progress = !Spin.Progress;
        }

        private void Tilt_ManipulationStarted(object sender, ManipulationStartedEventArgs e)
        {
            PressedText.Text = "pressed: " + TiltOfContent();
        }

        private void Tilt_ManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            // The tilt eases back after the release; look once it has.
            Dispatcher.BeginInvoke(() => ReleasedText.Text = "released: " + TiltOfContent());
        }

        private string TiltOfContent()
        {
            // Needs Tilt to have a visual child already; the projection read is that child's, not
            // Tilt's own.
            var projection = ((UIElement)VisualTreeHelper.GetChild(Tilt, 0)).Projection as PlaneProjection;
            if (projection == null)
                return "flat";
            // Invariant culture keeps a '.' decimal point and "0.#" keeps at most one decimal.
            // Depth is the negated GlobalOffsetZ, e.g. -12.34 shows as "depth 12.3".
            return string.Format(CultureInfo.InvariantCulture, "rotation x {0:0.#} y {1:0.#}, depth {2:0.#}", projection.RotationX, projection.RotationY, -projection.GlobalOffsetZ);
        }
    }
}
