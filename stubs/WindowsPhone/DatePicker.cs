// Stand-in for the Silverlight for Windows Phone Toolkit's date picker pieces: DateTimePickerBase (a button that
// opens its PickerPageUri and takes the page's Value back), DateTimeValueChangedEventArgs, and in .Primitives the
// picker page base, the LoopingSelector wheel, ILoopingSelectorDataSource and DateTimeWrapper.
// The wheel shows its selected item and three neighbours on each side as toggle buttons; tapping one selects it,
// and the wheel shows the data source's new selection when the source raises SelectionChanged.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls.Primitives;
using Microsoft.Phone.Shell;

namespace Microsoft.Phone.Controls
{
    public class DateTimeValueChangedEventArgs : EventArgs
    {
        public DateTimeValueChangedEventArgs(DateTime? oldDateTime, DateTime? newDateTime) { OldDateTime = oldDateTime; NewDateTime = newDateTime; }
        public DateTime? OldDateTime { get; private set; }
        public DateTime? NewDateTime { get; private set; }
    }

    /// <summary>Shows Value through ValueStringFormat on the template's "DateTimeButton"; a click opens the picker page.</summary>
    public class DateTimePickerBase : Control
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(DateTime?), typeof(DateTimePickerBase),
            new PropertyMetadata(null, (d, e) => ((DateTimePickerBase)d).ValueChangedCore((DateTime?)e.OldValue, (DateTime?)e.NewValue)));
        public static readonly DependencyProperty ValueStringProperty = DependencyProperty.Register("ValueString", typeof(string), typeof(DateTimePickerBase), null);
        public static readonly DependencyProperty ValueStringFormatProperty = DependencyProperty.Register("ValueStringFormat", typeof(string), typeof(DateTimePickerBase),
            new PropertyMetadata("{0:d}", (d, e) => ((DateTimePickerBase)d).UpdateValueString()));

        public DateTime? Value { get { return (DateTime?)GetValue(ValueProperty); } set { SetValue(ValueProperty, value); } }
        public string ValueString { get { return (string)GetValue(ValueStringProperty); } }
        public string ValueStringFormat { get { return (string)GetValue(ValueStringFormatProperty); } set { SetValue(ValueStringFormatProperty, value); } }
        public Uri PickerPageUri { get; set; }
        public event EventHandler<DateTimeValueChangedEventArgs> ValueChanged;

        object hostPage;
        DateTimePickerPageBase pickerPage;

        void ValueChangedCore(DateTime? oldValue, DateTime? newValue)
        {
            UpdateValueString();
            OnValueChanged(new DateTimeValueChangedEventArgs(oldValue, newValue));
        }

        void UpdateValueString() { SetValue(ValueStringProperty, Value.HasValue ? string.Format(CultureInfo.CurrentCulture, ValueStringFormat ?? "{0}", Value.Value) : ""); }

        protected virtual void OnValueChanged(DateTimeValueChangedEventArgs e) { ValueChanged?.Invoke(this, e); }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (GetTemplateChild("DateTimeButton") is ButtonBase button) button.Click += (s, e) => OpenPickerPage();
        }

        void OpenPickerPage()
        {
            var frame = Application.Current.RootVisual as PhoneApplicationFrame;
            if (frame == null || PickerPageUri == null) return;
            hostPage = frame.Content;
            frame.Navigated += OnFrameNavigated;
            frame.Navigate(PickerPageUri);
        }

        /// <summary>Hands Value to the picker page; on leaving it takes the page's Value (null when cancelled).</summary>
        void OnFrameNavigated(object sender, NavigationEventArgs e)
        {
            if (e.Content is DateTimePickerPageBase page)
            {
                pickerPage = page;
                page.Value = Value;
                return;
            }
            ((PhoneApplicationFrame)sender).Navigated -= OnFrameNavigated;
            var picked = pickerPage != null && e.Content == hostPage ? pickerPage.Value : null;
            pickerPage = null;
            hostPage = null;
            if (picked.HasValue) Value = picked;
        }
    }
}

namespace Microsoft.Phone.Controls.Primitives
{
    public interface ILoopingSelectorDataSource
    {
        object GetNext(object relativeTo);
        object GetPrevious(object relativeTo);
        object SelectedItem { get; set; }
        event EventHandler<SelectionChangedEventArgs> SelectionChanged;
    }

    public class DateTimeWrapper
    {
        public DateTimeWrapper(DateTime dateTime) { DateTime = dateTime; }
        public DateTime DateTime { get; private set; }
    }

    /// <summary>The wheel: its data source's selected item with up to three neighbours each side, tap one to select it.</summary>
    public class LoopingSelector : Control
    {
        const int Neighbours = 3;

        public static readonly DependencyProperty DataSourceProperty = DependencyProperty.Register("DataSource", typeof(ILoopingSelectorDataSource), typeof(LoopingSelector),
            new PropertyMetadata(null, (d, e) => ((LoopingSelector)d).OnDataSourceChanged((ILoopingSelectorDataSource)e.OldValue, (ILoopingSelectorDataSource)e.NewValue)));

        public ILoopingSelectorDataSource DataSource { get { return (ILoopingSelectorDataSource)GetValue(DataSourceProperty); } set { SetValue(DataSourceProperty, value); } }
        public Size ItemSize { get; set; }
        public Thickness ItemMargin { get; set; }

        StackPanel panel;

        internal override FrameworkElement BuildDefaultVisual()
        {
            panel = new StackPanel();
            ShowItems();
            return panel;
        }

        /// <summary>As the toolkit's wheel, it shows its data source's selection again whenever the source reports a change.</summary>
        void OnDataSourceChanged(ILoopingSelectorDataSource oldSource, ILoopingSelectorDataSource newSource)
        {
            if (oldSource != null) oldSource.SelectionChanged -= OnSelectionChanged;
            if (newSource != null) newSource.SelectionChanged += OnSelectionChanged;
            ShowItems();
        }

        void OnSelectionChanged(object sender, SelectionChangedEventArgs e) { ShowItems(); }

        internal void ShowItems()
        {
            if (panel == null) return;
            panel.Children.Clear();
            var source = DataSource;
            var selected = source?.SelectedItem;
            if (selected == null) return;
            var items = new List<object> { selected };
            for (object p = source.GetPrevious(selected); p != null && items.Count <= Neighbours; p = source.GetPrevious(p)) items.Insert(0, p);
            var before = items.Count - 1;
            for (object n = source.GetNext(selected); n != null && items.Count <= before + Neighbours; n = source.GetNext(n)) items.Add(n);
            foreach (var item in items)
            {
                var button = new ToggleButton { Content = Label(source, item), IsChecked = item == selected };
                button.Click += (s, e) => source.SelectedItem = item;
                panel.Children.Add(button);
            }
        }

        /// <summary>The page gives no item template: a date shows the part its data source steps (year, month or day).</summary>
        static string Label(ILoopingSelectorDataSource source, object item)
        {
            var date = item as DateTimeWrapper;
            var other = (source.GetNext(item) ?? source.GetPrevious(item)) as DateTimeWrapper;
            if (date == null || other == null) return item.ToString();
            var a = date.DateTime;
            var b = other.DateTime;
            if (a.Year != b.Year) return a.Year.ToString(CultureInfo.InvariantCulture);
            if (a.Month != b.Month) return a.ToString("MMMM", CultureInfo.CurrentCulture);
            if (a.Day != b.Day) return a.Day.ToString(CultureInfo.InvariantCulture);
            return a.ToString("t", CultureInfo.CurrentCulture);
        }
    }

    /// <summary>
    /// A picker page: its Value goes to the selectors when shown; the application bar's done takes the primary
    /// selector's date, cancel and the Back key leave Value null; both go back.
    /// </summary>
    public abstract class DateTimePickerPageBase : PhoneApplicationPage
    {
        LoopingSelector primary;

        public DateTime? Value { get; set; }

        protected void InitializeDateTimePickerPage(LoopingSelector primarySelector, LoopingSelector secondarySelector, LoopingSelector tertiarySelector)
        {
            primary = primarySelector;
            var bar = new ApplicationBar();
            var done = new ApplicationBarIconButton(new Uri("/Toolkit.Content/ApplicationBar.Check.png", UriKind.Relative)) { Text = "done" };
            done.Click += (s, e) => Close(((DateTimeWrapper)primary.DataSource.SelectedItem).DateTime);
            var cancel = new ApplicationBarIconButton(new Uri("/Toolkit.Content/ApplicationBar.Cancel.png", UriKind.Relative)) { Text = "cancel" };
            cancel.Click += (s, e) => Close(null);
            bar.Buttons.Add(done);
            bar.Buttons.Add(cancel);
            ApplicationBar = bar;
        }

        /// <summary>The selectors in the order the culture's date pattern puts them.</summary>
        protected abstract IEnumerable<LoopingSelector> GetSelectorsOrderedByCulturePattern();

        /// <summary>Each selector goes where its letter first comes in the pattern; a letter not there puts it last.</summary>
        protected static IEnumerable<LoopingSelector> GetSelectorsOrderedByCulturePattern(string pattern, char[] patternCharacters, LoopingSelector[] selectors)
        {
            return selectors.Select((s, i) => new { s, at = pattern.IndexOf(patternCharacters[i]) })
                .OrderBy(x => x.at < 0 ? int.MaxValue : x.at).Select(x => x.s).ToList();
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            var start = new DateTimeWrapper(Value ?? DateTime.Now);
            int column = 0;
            foreach (var selector in GetSelectorsOrderedByCulturePattern())
            {
                Grid.SetColumn(selector, column++);
                selector.DataSource.SelectedItem = start;
                selector.ShowItems();
            }
            VisualStateManager.GoToState(this, "Open", true);
        }

        protected override void OnBackKeyPress(CancelEventArgs e)
        {
            Value = null;
            base.OnBackKeyPress(e);
        }

        void Close(DateTime? value)
        {
            Value = value;
            VisualStateManager.GoToState(this, "Closed", true);
            NavigationService.GoBack();
        }
    }
}
