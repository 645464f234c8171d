/*
 * Builds the teacher home screen in code. A full-size background image sits under a grid that
 * holds an auto-advancing image carousel in the top row and the home content below it, all inside
 * a vertical scroll view. OnSizeAllocated rebuilds the whole layout whenever the page size
 * changes, which replaces the carousel and content fields each time. A one-second timer runs from
 * OnAppearing to OnDisappearing and advances whichever carousel the latest layout created.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Net.Http;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Extensions;

namespace TelriLia.Teacher
{
    public class Home_Tech : ContentPage
    {
        /// <summary>
        /// Last size the layout was built for, with width in X and height in Y; null until the
        /// first size allocation.
        /// </summary>
        Point? _dimensions;
        Grid _baseLayout;
        /// <summary>
        /// Reset on each appearance, so the even-second paging counts from when the page was shown.
        /// </summary>
        DateTime _timerStart;

        ManualCarouselView box1;
        ContentView box2;
        ManualCarouselView box3;
        ManualCarouselView box4;
        ContentView box5;

        readonly Classes.TimerWrapper timer;

        public Home_Tech()
        {
            Content = new ContentView();
            Title = "HOME";

            // One-second interval with TimerElapsedEvt as the callback; the appearance overrides
            // start and stop it.
            timer = new Classes.TimerWrapper(new TimeSpan(0, 0, 1), true, TimerElapsedEvt);
        }

        #region Timer Related Methods

        void TimerElapsedEvt()
        {
            // Pages on even values of the elapsed seconds component, so with one tick per second
            // the carousel moves about every two seconds: 4.3 s elapsed gives 4 and advances,
            // while 5.1 s gives 5 and skips.
            if (GetSecondsSinceTimerStart % 2 == 0)
            {
                box3.AdvancePage(1);
            }
        }

        int GetSecondsSinceTimerStart
        {
            // Uses the TimeSpan's Seconds component, which runs 0 to 59 and restarts each minute,
            // so 65 s elapsed yields 5, not 65.
            get { return (DateTime.Now - _timerStart).Seconds; }
        }

        #endregion

        #region Event Overrides

        protected override void OnAppearing()
        {
            base.OnAppearing();
            _timerStart = DateTime.Now;
            timer.Start();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            timer.Stop();
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // Rebuilds only when the size actually changes; for example, rotating from 400x800 to
            // 800x400 triggers a new layout, while a repeat of the same size keeps the current
            // views.
            if (_dimensions == null || (_dimensions.Value.X != width || _dimensions.Value.Y != height))
            {
                _dimensions = new Point(width, height);
                Content = GenerateLayout();
            }
        }

        #endregion

        #region Layout Generator and Setup Methods

        View GenerateLayout()
        {
            // Two equal star columns and three fixed rows, each half the page width tall. A
            // 360-wide page gives three 180-unit rows, 540 in total, and the ScrollView lets that
            // extra height be scrolled.
            _baseLayout = new Grid
            {
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                },
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition { Height = new GridLength(_dimensions.Value.X/2 , GridUnitType.Absolute) },
                    new RowDefinition { Height = new GridLength(_dimensions.Value.X/2 , GridUnitType.Absolute) },
                    new RowDefinition { Height = new GridLength(_dimensions.Value.X/2 , GridUnitType.Absolute) }
                }
            };

            box2 = new ContentView { BackgroundColor = Color.Transparent };
            // Pages must exist before SetupBox3 adds slides to it.
            box3 = new ManualCarouselView { Pages = new List<Layout>() };

            SetupBox2(box2);
            SetupBox3(box3);

            Image img1 = new Image
            {
                Source = "layout.jpg",
                Aspect = Aspect.Fill
            };

            // Added first so it is drawn beneath the carousel and the content. The end bounds are
            // exclusive, so it spans both columns and rows 0 through 3.
            _baseLayout.Children.Add(img1, 0, 2, 0, 4);
            _baseLayout.Children.Add(box3, 0, 2, 0, 1);
            // The content starts in the second row, directly below the carousel.
            _baseLayout.Children.Add(box2, 0, 2, 1, 4);

            return new ScrollView
            {
                Orientation = ScrollOrientation.Vertical,
                Content = _baseLayout
            };
        }

        private void SetupBox3(ManualCarouselView box)
        {
            TapGestureRecognizer tap = new TapGestureRecognizer();
            tap.Tapped += (sender, e) =>
            {
            };

            var image1 = new Image
            {
                Source = "slider1.jpg",
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                Aspect = Aspect.Fill
            };
            image1.GestureRecognizers.Add(tap);

            var image2 = new Image
            {
                Source = "slider2.jpg",
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                Aspect = Aspect.Fill
            };

            var image3 = new Image
            {
                Source = "slider3.jpg",
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                Aspect = Aspect.Fill
            };
            // Each slide sits in a view with 5-unit padding, which keeps a gap from the carousel
            // edges.
            ContentView ct1 = new ContentView
            {
                Padding = new Thickness(5),
                Content = image1
            };

            ContentView ct2 = new ContentView
            {
                Padding = new Thickness(5),
                Content = image2
            };

            ContentView ct3 = new ContentView
            {
                Padding = new Thickness(5),
                Content = image3
            };

            // Insertion order is the display and paging order.
            box.Pages.Add(ct1);
            box.Pages.Add(ct2);
            box.Pages.Add(ct3);

            // Called once all three slides are in Pages, starting on index 0.
            box.Initialise(0);
        }

        private void SetupBox2(ContentView box)
        {
            // The home content goes into a single-cell grid inside box2, and box2 adds 5-unit
            // padding around it.
            HomeContent_Tech Contentbox = new HomeContent_Tech
            {
            };

            box.Padding = new Thickness(5);

            var grid = new Grid();
            grid.Children.Add(new ContentView { Content = Contentbox }, 0, 0);

            box.Content = grid;
        }


        #endregion
    }
}
