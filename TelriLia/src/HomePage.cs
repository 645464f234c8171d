/*
 * Builds the home screen as a vertically scrolling grid with a background image, an image carousel
 * in the top row and a HomeContent view below it. The layout is rebuilt only when the page size
 * changes, so the row heights follow the current width. A one-second timer, started when the page
 * appears and stopped when it disappears, advances the carousel on even seconds counted from when
 * the page last appeared.
 */
using System;
using System.Collections.Generic;
using TelriLia.Classes;
using Rg.Plugins.Popup.Pages;
using XamarinForms.SQLite;
using SQLite;
using Xamarin.Forms;


namespace TelriLia
{
    public class HomePage : ContentPage
    {
        Point? _dimensions;
        Grid _baseLayout;
        DateTime _timerStart;
        ManualCarouselView box1, box3, box4;
        ContentView box2, box5;

        TimerWrapper timer;

        public HomePage()
        {
            this.Content = new ContentView();
            this.Title = "HOME";
            // The callback fires once a second; TimerElapsedEvt decides whether the carousel
            // actually moves.
            this.timer = new TimerWrapper(new TimeSpan(0, 0, 1), true, TimerElapsedEvt);
        }

        void TimerElapsedEvt()
        {
            // Advances only on even second counts, so the carousel moves about every two seconds.
            if (GetSecondsSinceTimerStart % 2 == 0)
            {
                this.box3.AdvancePage(1);
            }
        }

        /// <summary>
        /// Uses the Seconds component of the elapsed time, which runs 0 to 59; for example, 61
        /// elapsed seconds gives 1.
        /// </summary>
        int GetSecondsSinceTimerStart { get { return (DateTime.Now - _timerStart).Seconds; } }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Resetting the start here makes the even-second rhythm restart from each appearance.
            _timerStart = DateTime.Now;
            this.timer.Start();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            this.timer.Stop();
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // Compares both dimensions so repeated size calls with the same size do not rebuild
            // the views, which would also replace the carousel the timer is advancing.
            if (!_dimensions.HasValue || (_dimensions.Value.X != width || _dimensions.Value.Y != height))
            {
                _dimensions = new Point(width, height);
                this.Content = GenerateLayout();
            }
        }

        View GenerateLayout()
        {
            // Each row is half the page width tall, so with two equal star columns every cell is
            // square; a width of 400 gives 200-wide columns and 200-high rows.
            _baseLayout = new Grid
            {
                ColumnDefinitions = new ColumnDefinitionCollection() {
                    new ColumnDefinition{ Width = new GridLength(1, GridUnitType.Star)          },
                    new ColumnDefinition{ Width = new GridLength(1, GridUnitType.Star)          },
                } ,
                RowDefinitions = new RowDefinitionCollection() {
                    new RowDefinition{ Height = new GridLength(_dimensions.Value.X/2, GridUnitType.Absolute)},
                    new RowDefinition{ Height = new GridLength(_dimensions.Value.X/2, GridUnitType.Absolute)},
                    new RowDefinition{ Height = new GridLength(_dimensions.Value.X/2, GridUnitType.Absolute)},
                }
            };

            box2 = new ContentView
            {
                BackgroundColor = Color.Transparent
            };

            box3 = new ManualCarouselView
            {
                Pages = new List<Layout> { }
            };





            SetupBox2(box2);
            SetupBox3(box3);

            // add items into grid

            #region adnomations

            Image ggg = new Image { Source = "layout.jpg", Aspect = Aspect.AspectFill };


            // The background image is added first so the carousel and content, added after it, are
            // drawn over it.
            _baseLayout.Children.Add(ggg, 0, 2, 0, 4);
            // The carousel takes both columns of the top row only.
            _baseLayout.Children.Add(box3, 0, 2, 0, 1);
            _baseLayout.Children.Add(box2, 0, 2, 1, 4);
            #endregion

            // scrolling layout
            ScrollView scroll = new ScrollView
            {
                Content = _baseLayout,
                Orientation = ScrollOrientation.Vertical
            };

            return scroll;
        }

        void SetupBox3(ManualCarouselView box)
        {
            TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += (object sender, EventArgs e) => {
            };

            var image1 = new Image
            {
                Source = "slider1.jpg",
            };
            image1.HorizontalOptions = LayoutOptions.Fill;
            image1.VerticalOptions = LayoutOptions.Fill;
            image1.Aspect = Aspect.AspectFill;
            image1.GestureRecognizers.Add(tapGestureRecognizer);
            var image2 = new Image
            {
                Source = "slider2.jpg",
            };
            image2.HorizontalOptions = LayoutOptions.Fill;
            image2.VerticalOptions = LayoutOptions.Fill;
            image2.Aspect = Aspect.AspectFill;
            var image3 = new Image
            {
                Source = "slider3.jpg",
            };
            image3.HorizontalOptions = LayoutOptions.Fill;
            image3.VerticalOptions = LayoutOptions.Fill;
            image3.Aspect = Aspect.AspectFill;

            var ggg = new ContentView()
            {
                Padding = new Thickness(5),
                Content = image1
            };
            var nnn = new ContentView()
            {
                Padding = new Thickness(5),
                Content = image2
            };
            var bbb = new ContentView()
            {
                Padding = new Thickness(5),
                Content = image3
            };


            // The order of adding sets the slide order, first to third.
            box.Pages.Add(ggg);
            box.Pages.Add(nnn);
            box.Pages.Add(bbb);

            // Runs only after all three slides are in Pages, with 0 as its argument.
            box.Initialise(0);
        }


        void SetupBox2(ContentView box)
        {
            // The home content sits inside a grid inside box2, whose 5-unit padding matches the
            // padding around each carousel slide.
            var homeContent = new HomeContent();

            box.Padding = new Thickness(5);



            Grid grid = new Grid
            {
                Children =
                {
                    new ContentView
                    {
                        Content = homeContent
                    },
                }
            };
            box.Content = grid;
        }
    }
}
