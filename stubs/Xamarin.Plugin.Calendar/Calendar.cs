// Stand-in for the Xamarin.Plugin.Calendar package (not served here): a small working calendar control with only the members MelnoFen uses.
using System;
using System.Collections;
using System.Globalization;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Plugin.Calendar.Models;

namespace Xamarin.Plugin.Calendar.Controls
{
    /// <summary>Month grid of day buttons with a header template, a selected-date label and the selected day's events.</summary>
    public class Calendar : ContentView
    {
        static BindableProperty Prop<T>(string name, T defaultValue, BindableProperty.BindingPropertyChangedDelegate changed = null)
            => BindableProperty.Create(name, typeof(T), typeof(Calendar), defaultValue, propertyChanged: changed);

        static readonly BindableProperty.BindingPropertyChangedDelegate Rebuild = (b, o, n) => ((Calendar)b).RebuildDays();

        // Appearance (the animation and swipe flags are only stored).
        public static readonly BindableProperty AnimateCalendarProperty = Prop(nameof(AnimateCalendar), true);
        public static readonly BindableProperty DisableSwipeDetectionProperty = Prop(nameof(DisableSwipeDetection), false);
        public static readonly BindableProperty SwipeToChangeMonthEnabledProperty = Prop(nameof(SwipeToChangeMonthEnabled), false);
        public static readonly BindableProperty SwipeUpToHideEnabledProperty = Prop(nameof(SwipeUpToHideEnabled), false);
        public static readonly BindableProperty DayViewCornerRadiusProperty = Prop(nameof(DayViewCornerRadius), 0f, Rebuild);
        public static readonly BindableProperty DayViewSizeProperty = Prop(nameof(DayViewSize), 40d, Rebuild);
        public static readonly BindableProperty DaysTitleHeightProperty = Prop(nameof(DaysTitleHeight), 30d, Rebuild);
        public static readonly BindableProperty DaysTitleColorProperty = Prop(nameof(DaysTitleColor), Color.Default, Rebuild);
        public static readonly BindableProperty EventIndicatorColorProperty = Prop(nameof(EventIndicatorColor), Color.Default, Rebuild);
        public static readonly BindableProperty EventIndicatorSelectedColorProperty = Prop(nameof(EventIndicatorSelectedColor), Color.Default, Rebuild);
        /// <summary>
        /// OtherMonthDayColor is only stored in this stub, which draws no days of the neighbouring
        /// months. The plugin shows those days in this color.
        /// </summary>
        public static readonly BindableProperty OtherMonthDayColorProperty = Prop(nameof(OtherMonthDayColor), Color.Gray);
        public static readonly BindableProperty TodayFillColorProperty = Prop(nameof(TodayFillColor), Color.Default, Rebuild);
        public static readonly BindableProperty TodayOutlineColorProperty = Prop(nameof(TodayOutlineColor), Color.Default, Rebuild);
        /// <summary>
        /// YearLabelColor and MonthLabelColor are only stored here, because this stub draws a
        /// header only from HeaderSectionTemplate. The plugin's built-in month and year header uses
        /// these colors.
        /// </summary>
        public static readonly BindableProperty YearLabelColorProperty = Prop(nameof(YearLabelColor), Color.Default);
        public static readonly BindableProperty MonthLabelColorProperty = Prop(nameof(MonthLabelColor), Color.Black);
        public static readonly BindableProperty ShowMonthPickerProperty = Prop(nameof(ShowMonthPicker), true);

        // Data.
        public static readonly BindableProperty MonthYearProperty = BindableProperty.Create(nameof(MonthYear), typeof(DateTime), typeof(Calendar),
            defaultBindingMode: BindingMode.TwoWay, propertyChanged: OnMonthOrCultureChanged, defaultValueCreator: b => DateTime.Today);
        public static readonly BindableProperty CultureProperty = BindableProperty.Create(nameof(Culture), typeof(CultureInfo), typeof(Calendar),
            propertyChanged: OnMonthOrCultureChanged, defaultValueCreator: b => CultureInfo.CurrentCulture);
        public static readonly BindableProperty SelectedDateProperty = BindableProperty.Create(nameof(SelectedDate), typeof(DateTime), typeof(Calendar),
            propertyChanged: Rebuild, defaultValueCreator: b => DateTime.Today);
        public static readonly BindableProperty EventsProperty = Prop<EventCollection>(nameof(Events), null, Rebuild);
        public static readonly BindableProperty SelectedDateTextProperty = Prop<string>(nameof(SelectedDateText), null);
        public static readonly BindableProperty DayTappedCommandProperty = Prop<ICommand>(nameof(DayTappedCommand), null);
        public static readonly BindableProperty EventTemplateProperty = Prop<DataTemplate>(nameof(EventTemplate), null, Rebuild);
        public static readonly BindableProperty HeaderSectionTemplateProperty = Prop<DataTemplate>(nameof(HeaderSectionTemplate), null,
            (b, o, n) => ((Calendar)b).RebuildHeader());

        public bool AnimateCalendar { get => (bool)GetValue(AnimateCalendarProperty); set => SetValue(AnimateCalendarProperty, value); }
        public bool DisableSwipeDetection { get => (bool)GetValue(DisableSwipeDetectionProperty); set => SetValue(DisableSwipeDetectionProperty, value); }
        public bool SwipeToChangeMonthEnabled { get => (bool)GetValue(SwipeToChangeMonthEnabledProperty); set => SetValue(SwipeToChangeMonthEnabledProperty, value); }
        public bool SwipeUpToHideEnabled { get => (bool)GetValue(SwipeUpToHideEnabledProperty); set => SetValue(SwipeUpToHideEnabledProperty, value); }
        public float DayViewCornerRadius { get => (float)GetValue(DayViewCornerRadiusProperty); set => SetValue(DayViewCornerRadiusProperty, value); }
        public double DayViewSize { get => (double)GetValue(DayViewSizeProperty); set => SetValue(DayViewSizeProperty, value); }
        public double DaysTitleHeight { get => (double)GetValue(DaysTitleHeightProperty); set => SetValue(DaysTitleHeightProperty, value); }
        public Color DaysTitleColor { get => (Color)GetValue(DaysTitleColorProperty); set => SetValue(DaysTitleColorProperty, value); }
        public Color EventIndicatorColor { get => (Color)GetValue(EventIndicatorColorProperty); set => SetValue(EventIndicatorColorProperty, value); }
        public Color EventIndicatorSelectedColor { get => (Color)GetValue(EventIndicatorSelectedColorProperty); set => SetValue(EventIndicatorSelectedColorProperty, value); }
        public Color OtherMonthDayColor { get => (Color)GetValue(OtherMonthDayColorProperty); set => SetValue(OtherMonthDayColorProperty, value); }
        public Color TodayFillColor { get => (Color)GetValue(TodayFillColorProperty); set => SetValue(TodayFillColorProperty, value); }
        public Color TodayOutlineColor { get => (Color)GetValue(TodayOutlineColorProperty); set => SetValue(TodayOutlineColorProperty, value); }
        public Color YearLabelColor { get => (Color)GetValue(YearLabelColorProperty); set => SetValue(YearLabelColorProperty, value); }
        public Color MonthLabelColor { get => (Color)GetValue(MonthLabelColorProperty); set => SetValue(MonthLabelColorProperty, value); }
        public bool ShowMonthPicker { get => (bool)GetValue(ShowMonthPickerProperty); set => SetValue(ShowMonthPickerProperty, value); }

        public DateTime MonthYear { get => (DateTime)GetValue(MonthYearProperty); set => SetValue(MonthYearProperty, value); }
        public CultureInfo Culture { get => (CultureInfo)GetValue(CultureProperty); set => SetValue(CultureProperty, value); }
        public DateTime SelectedDate { get => (DateTime)GetValue(SelectedDateProperty); set => SetValue(SelectedDateProperty, value); }
        public EventCollection Events { get => (EventCollection)GetValue(EventsProperty); set => SetValue(EventsProperty, value); }
        public string SelectedDateText { get => (string)GetValue(SelectedDateTextProperty); set => SetValue(SelectedDateTextProperty, value); }
        public ICommand DayTappedCommand { get => (ICommand)GetValue(DayTappedCommandProperty); set => SetValue(DayTappedCommandProperty, value); }
        public DataTemplate EventTemplate { get => (DataTemplate)GetValue(EventTemplateProperty); set => SetValue(EventTemplateProperty, value); }
        public DataTemplate HeaderSectionTemplate { get => (DataTemplate)GetValue(HeaderSectionTemplateProperty); set => SetValue(HeaderSectionTemplateProperty, value); }

        /// <summary>Month name of <see cref="MonthYear"/> in <see cref="Culture"/>.</summary>
        public string MonthText => (Culture ?? CultureInfo.CurrentCulture).DateTimeFormat.GetMonthName(MonthYear.Month);
        /// <summary>Year of <see cref="MonthYear"/> in the Thai Buddhist era.</summary>
        public int BuddhistYear => MonthYear.Year + 543;
        public ICommand PrevMonthCommand { get; }
        public ICommand NextMonthCommand { get; }

        readonly ContentView headerHost = new ContentView();
        readonly Grid daysGrid = new Grid { ColumnSpacing = 2, RowSpacing = 2 };
        readonly StackLayout eventsList = new StackLayout();

        public Calendar()
        {
            PrevMonthCommand = new Command(() => MonthYear = MonthYear.AddMonths(-1));
            NextMonthCommand = new Command(() => MonthYear = MonthYear.AddMonths(1));
            for (int i = 0; i < 7; i++)
                daysGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var selectedDateLabel = new Label { HorizontalTextAlignment = TextAlignment.Center };
            selectedDateLabel.SetBinding(Label.TextProperty, new Binding(nameof(SelectedDateText), source: this));

            Content = new StackLayout { Children = { headerHost, daysGrid, selectedDateLabel, eventsList } };
            RebuildDays();
        }

        static void OnMonthOrCultureChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var calendar = (Calendar)bindable;
            calendar.OnPropertyChanged(nameof(MonthText));
            calendar.OnPropertyChanged(nameof(BuddhistYear));
            calendar.RebuildDays();
        }

        void RebuildHeader()
        {
            var header = HeaderSectionTemplate?.CreateContent() as View;
            if (header != null)
                header.BindingContext = this;
            headerHost.Content = header;
        }

        /// <summary>Rebuilds the day-of-week titles, the day buttons and the selected day's events.</summary>
        void RebuildDays()
        {
            var culture = Culture ?? CultureInfo.CurrentCulture;
            var first = new DateTime(MonthYear.Year, MonthYear.Month, 1);
            int offset = (int)first.DayOfWeek;
            int days = DateTime.DaysInMonth(first.Year, first.Month);
            int weeks = (offset + days + 6) / 7;

            daysGrid.Children.Clear();
            daysGrid.RowDefinitions.Clear();
            daysGrid.RowDefinitions.Add(new RowDefinition { Height = DaysTitleHeight });
            for (int w = 0; w < weeks; w++)
                daysGrid.RowDefinitions.Add(new RowDefinition { Height = DayViewSize });

            var dayNames = culture.DateTimeFormat.AbbreviatedDayNames; // Sunday first
            for (int i = 0; i < 7; i++)
                daysGrid.Children.Add(new Label
                {
                    Text = dayNames[i],
                    TextColor = DaysTitleColor,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                }, i, 0);

            for (int day = 1; day <= days; day++)
            {
                var date = first.AddDays(day - 1);
                bool hasEvents = Events != null && Events.ContainsKey(date);
                bool selected = date == SelectedDate.Date;
                var button = new Button
                {
                    Text = hasEvents ? day + "•" : day.ToString(),
                    Padding = 0,
                    WidthRequest = DayViewSize,
                    HeightRequest = DayViewSize,
                    CornerRadius = (int)DayViewCornerRadius,
                    Command = new Command(() => SelectDate(date)),
                };
                // In this stub the selected day, not today, is filled with TodayFillColor. The
                // plugin uses TodayFillColor for today's cell.
                if (selected)
                    button.BackgroundColor = TodayFillColor;
                if (hasEvents)
                {
                    button.BorderColor = selected ? EventIndicatorSelectedColor : EventIndicatorColor;
                    button.BorderWidth = 2;
                }
                else if (date == DateTime.Today)
                {
                    button.BorderColor = TodayOutlineColor;
                    button.BorderWidth = 1;
                }
                int cell = offset + day - 1;
                daysGrid.Children.Add(button, cell % 7, cell / 7 + 1);
            }

            RebuildEvents();
        }

        void RebuildEvents()
        {
            eventsList.Children.Clear();
            ICollection items;
            if (Events == null || EventTemplate == null || !Events.TryGetValue(SelectedDate, out items) || items == null)
                return;
            foreach (var item in items)
            {
                var content = EventTemplate.CreateContent();
                var view = content is ViewCell cell ? cell.View : content as View;
                if (view == null)
                    continue;
                view.BindingContext = item;
                eventsList.Children.Add(view);
            }
        }

        void SelectDate(DateTime date)
        {
            SelectedDate = date;
            var command = DayTappedCommand;
            if (command != null && command.CanExecute(date))
                command.Execute(date);
        }
    }
}
