/*
 * Runs a swipeable onboarding carousel built from a list of image paths, with indicator dots, a
 * next button and a skip button. The constructor wraps each path in an item, binds the carousel
 * and hooks its position changes, so each change rebuilds the dots and bumps a view counter. A
 * stopwatch started at construction times the visit. Skipping, or tapping next on the last page,
 * sends the rounded duration and the view count as analytics events and then hands off to the
 * app's booter pages.
 */
using Microsoft.Maui.Controls.Shapes;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

namespace Obviria.Maui.Views;

public partial class OnboardingPage : ContentPage
{
    public List<OnboardingItem> OnboardingItems { get; set; }
    public Stopwatch _TimeOnScreen { get; set; }
    public int _NumberOfPagesViewed { get; set; }

    /// <summary>
    /// The setter redraws the dots itself instead of relying only on the carousel's position-change
    /// handler.
    /// </summary>
    public int CurrentPosition
    {
        get => carouselView.Position;
        set
        {
            carouselView.Position = value;
            UpdateIndicatorDots();
        }
    }

    public OnboardingPage(List<string> images)
    {
        InitializeComponent();
        _TimeOnScreen = Stopwatch.StartNew();

        this.OnboardingItems = new List<OnboardingItem>();
        foreach (var imagePath in images)
        {
            this.OnboardingItems.Add(new OnboardingItem { Image = imagePath });
        }


        carouselView.ItemsSource = OnboardingItems;
        carouselView.PositionChanged += CarouselView_PositionChanged;

        BindingContext = this;

        // With one image there is nothing to skip or indicate. The next button stays visible and
        // already reads "GO", because position 0 equals Count - 1.
        if (OnboardingItems.Count == 1)
        {
            PasserButton.IsVisible = false;
            indicatorStackLayout.IsVisible = false;
        }

        UpdateIndicatorDots();
    }
    protected override async void OnAppearing()
    {
        var padding = MauiTools.GetUnsafeAreaPadding();
        // The inset plus 5 units keeps the skip button clear of the top unsafe area. The bottom
        // inset plus 5 lifts the next button and the dots the same way.
        double seuil = padding.Top + 5;
        PasserButton.Margin = new Thickness(PasserButton.Margin.Left, seuil, PasserButton.Margin.Right, PasserButton.Margin.Bottom);
        double seuil2 = padding.Bottom + 5;
        NextButton.Margin = new Thickness(NextButton.Margin.Left, NextButton.Margin.Top, NextButton.Margin.Right, seuil2);
        indicatorStackLayout.Margin = new Thickness(indicatorStackLayout.Margin.Left, indicatorStackLayout.Margin.Top, indicatorStackLayout.Margin.Right, seuil2);

        carouselView.Margin = new Thickness(0, 0, 0, 0);

        base.OnAppearing();

        MauiProgram.TelemetryClient.TrackPageView("Onboarding");
       
    }

    private void CarouselView_PositionChanged(object sender, PositionChangedEventArgs e)
    {
        UpdateIndicatorDots();
        // This counts position changes, not distinct pages, so swiping back and forth raises it
        // again.
        _NumberOfPagesViewed++;
    }

    private void UpdateIndicatorDots()
    {
        indicatorStackLayout.Children.Clear();
        // The last index turns the next button into "GO", which then routes to the skip path in
        // OnNextClicked.
        NextButton.Text = CurrentPosition == OnboardingItems.Count - 1 ? "GO" : ">";

        for (int i = 0; i < OnboardingItems.Count; i++)
        {
            // The selected dot is 30 wide and the others are 10. Unselected dots use the same
            // colour with an alpha prefix.
            var boxView = new BoxView
            {
                WidthRequest = i == CurrentPosition ? 30 : 10,
                HeightRequest = 10,
                CornerRadius = 5,
                BackgroundColor = Colors.Transparent,
                Color = i == CurrentPosition ? Color.FromArgb("#087187") : Color.FromArgb("#88087187"),
            };
            var boxView2 = new BoxView
            {
                WidthRequest = boxView.WidthRequest,
                HeightRequest = boxView.HeightRequest + 4,
                CornerRadius = 5,
                Color = Colors.White,
                BackgroundColor = Colors.Transparent,
            };


            var grid2 = new Grid();
            grid2.Children.Add(boxView2);
            grid2.Children.Add(boxView);

            indicatorStackLayout.Children.Add(boxView);
        }
    }

    private void OnNextClicked(object sender, EventArgs e)
    {
        // Scrolls one page forward. On the last page it finishes onboarding exactly as skip does.
        if (CurrentPosition < OnboardingItems.Count - 1)
        {
            int newPosition = carouselView.Position + 1;
            carouselView.ScrollTo(newPosition);
        }
        else
        {
            OnSkipClicked(this, EventArgs.Empty);
        }
    }

    private void OnSkipClicked(object sender, EventArgs e)
    {
        // Integer division floors the time into 5-second buckets: 23.7 s becomes 23, then 4, then
        // 20, sent as "020s".
        int roundedSecs = ((int)_TimeOnScreen.Elapsed.TotalSeconds / 5) * 5;
        MELNERIOAnalytics.SendEvent("OnboardingPage", "Duration", $"{roundedSecs:000}s");
        // The count is padded to two digits, so 3 is sent as "03".
        MELNERIOAnalytics.SendEvent("OnboardingPage", "NumberOfPages", $"{_NumberOfPagesViewed:00}");

        App.LaunchBooterPages(this);
    }
}

public class OnboardingItem 
{
    public string Image { get; set; } 
}

/// <summary>
/// Copies SelectedColor onto the attached BoxView each time that view's binding context changes.
/// </summary>
public class IndicatorColorBehavior : Behavior<BoxView>
{
    public static readonly BindableProperty SelectedColorProperty =
        BindableProperty.Create(nameof(SelectedColor), typeof(Color), typeof(IndicatorColorBehavior), Colors.Transparent, BindingMode.TwoWay);

    public Color SelectedColor
    {
        get => (Color)GetValue(SelectedColorProperty);
        set => SetValue(SelectedColorProperty, value);
    }

    protected override void OnAttachedTo(BoxView bindable)
    {
        base.OnAttachedTo(bindable);
        bindable.BindingContextChanged += Bindable_BindingContextChanged;
    }

    protected override void OnDetachingFrom(BoxView bindable)
    {
        base.OnDetachingFrom(bindable);
        // Unsubscribing here undoes the hook added in OnAttachedTo.
        bindable.BindingContextChanged -= Bindable_BindingContextChanged;
    }

    private void Bindable_BindingContextChanged(object sender, EventArgs e)
    {
        var boxView = sender as BoxView;
        if (boxView != null)
        {
            // A later change to SelectedColor alone does not repaint the box. It only applies on
            // the next binding context change.
            boxView.Color = SelectedColor;
        }
    }
}
