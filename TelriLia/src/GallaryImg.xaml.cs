/*
 * Builds a three-column grid of event thumbnails from a comma-separated list of image names each
 * time the page appears. Each name becomes a URL under the server's event folder for ID, and each
 * thumbnail sits over a loading spinner. Tapping a thumbnail pushes Gallary_img_popup_view with
 * that image and the page title. Any exception while building is swallowed, leaving the page as it
 * was.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelriLia
{
    public partial class GallaryImg : ContentPage
    {
        /// <summary>
        /// Comma-separated image file names, split on each appearance.
        /// </summary>
        public string IMGS;
        public string ID;
        public string TI;
        public GallaryImg(string Imgs, string id, string ti)
        {
            InitializeComponent();
            IMGS = Imgs;
            ID = id;
            this.Title = ti;
            TI = ti;
            // Runs on every appearance, so the grid is rebuilt and replaces the content each time.
            this.Appearing += GallaryImgPopup_Appearing;
        }


        private void GallaryImgPopup_Appearing(object sender, EventArgs e)
        {
            try
            {
                // Empty entries are kept, e.g. "a,,b" yields three thumbnails, one with a URL
                // ending in "/".
                List<string> imgs = IMGS.Split(',').ToList();

                Grid ProductGrid = new Grid
                {
                    RowSpacing = 0,
                    ColumnSpacing = 3
                };

                int Row = 0;
                int Col = 0;

                foreach (string i in imgs)
                {

                    // Added to the cell before the image, so the image draws over the spinner once
                    // loaded.
                    ActivityIndicator Loading_Gif = new ActivityIndicator { IsVisible = true, IsRunning = true };
                    Image thumbnail = new Image
                    {
                        Source = App.Server + "/Quasarex_portal/staff/Event/" + ID + "/" + i + "",
                        WidthRequest = 100,
                        HeightRequest = 100,
                        Aspect = Aspect.AspectFit
                    };

                    Grid Imggrd = new Grid
                    {
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        VerticalOptions = LayoutOptions.CenterAndExpand
                    };
                    Imggrd.Children.Add(Loading_Gif);
                    Imggrd.Children.Add(thumbnail);

                    Frame frame = new Frame
                    {
                        BackgroundColor = Color.FromHex("#2196F3"),
                        Padding = 3,
                        HasShadow = true,
                        Content =  Imggrd
                    };

                   

                    AbsoluteLayout abs = new AbsoluteLayout
                    {
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        VerticalOptions = LayoutOptions.CenterAndExpand
                    };
                    abs.Children.Add(frame);

                    ProductGrid.Children.Add(abs, Col, Row);

                    // Three per row, e.g. 7 images fill rows 0–2 and leave Col at 1, Row at 2.
                    Col++;
                    if (Col == 3)
                    {
                        Col = 0;
                        Row++;
                    }

                    var gestureRecognizer = new TapGestureRecognizer();
                    gestureRecognizer.Tapped += (s, ev) =>
                    {
                        // The closure captures this iteration's thumbnail, so each tap opens its
                        // own image.
                        Navigation.PushAsync(new Gallary_img_popup_view(thumbnail.Source, TI));
                    };
                    thumbnail.GestureRecognizers.Add(gestureRecognizer);
                }

                // Row reaches 3 only after nine or more images.
                if (Row >= 3)
                {
                    ProductGrid.RowSpacing = 4;
                }
                
                scr_View.Content = ProductGrid;
                this.Content = scr_View;
                Content.BackgroundColor = Color.FromHex("#FFFFFF");
            }
            catch (Exception)
            {
            }
        }





        public void get_byte()
        {
            
        }
    }
}
