/*
 * Builds the payment page: a paying total with pay button, then compulsory and non-compulsory fee
 * lists with totals.
 */
using Xamarin.Forms;

namespace TelriLia
{
    public partial class Pay_Fees : ContentPage
    {
        private Label Main_Amt, Com_Total_lbl, Non_Com_Total_lbl;
        private ListView Compulsory_List, Non_Compulsory_List;

        private void InitializeComponent()
        {
            this.Title = "Pay Now";

            var T_Amt_hstk = new Grid
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = new GridLength(15) },
                    new ColumnDefinition { Width = GridLength.Auto }
                }
            };
            Label l1 = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                TextColor = Color.FromRgba(0, 0, 0, 1),
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                Text = " Total Paying : "
            };
            T_Amt_hstk.Children.Add(l1, 0, 0);
            Image iss = new Image
            {
                Source = "rupee.png"
            };
            T_Amt_hstk.Children.Add(iss, 1, 0);
            Main_Amt = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                TextColor = Color.FromRgba(0, 0, 0, 1),
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                Text = "0"
            };
            T_Amt_hstk.Children.Add(Main_Amt, 2, 0);

            var frame = new Frame
            {
                HasShadow = true,
                Padding = 1,
                BackgroundColor = Color.FromRgb(128, 222, 234),
                Content = T_Amt_hstk
            };

            Button button = new Button
            {
                BackgroundColor = Color.FromRgb(33, 150, 243),
                Text = "Pay Now"
            };
            button.Clicked += Button_Clicked;

            StackLayout hs = new StackLayout
            {
                Spacing = 5,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    new Grid { Children = { frame } },
                    button
                }
            };

            //========== Compulsory Fees
            Compulsory_List = new ListView
            {
                HasUnevenRows = true,
                SeparatorVisibility = SeparatorVisibility.None,
                ItemTemplate = new DataTemplate(new CompulsoryFeeTemplate { root = this }.LoadDataTemplate)
            };

            Com_Total_lbl = new Label
            {
                Text = "0",
                TextColor = Color.FromRgba(0, 0, 0, 1)
            };
            var com_total_grid = new Grid();
            com_total_grid.Children.Add(new Label { TextColor = Color.FromRgba(0, 0, 0, 1), Text = "Total : " });
            com_total_grid.Children.Add(Com_Total_lbl, 1, 0);

            //========== Non-Compulsory Fees
            Non_Compulsory_List = new ListView
            {
                HasUnevenRows = true,
                SeparatorVisibility = SeparatorVisibility.None,
                ItemTemplate = new DataTemplate(new NonCompulsoryFeeTemplate { root = this }.LoadDataTemplate)
            };

            Non_Com_Total_lbl = new Label
            {
                Text = "0",
                TextColor = Color.FromRgba(0, 0, 0, 1)
            };
            var non_com_total_grid = new Grid();
            non_com_total_grid.Children.Add(new Label { TextColor = Color.FromRgba(0, 0, 0, 1), Text = "Total : " });
            non_com_total_grid.Children.Add(Non_Com_Total_lbl, 1, 0);

            //=====================

            this.Content = new StackLayout
            {
                Padding = new Thickness(10),
                Spacing = 30,
                Children =
                {
                    hs,
                    new ScrollView
                    {
                        Content = new StackLayout
                        {
                            Spacing = 20,
                            Children =
                            {
                                new StackLayout
                                {
                                    Spacing = -4,
                                    Children =
                                    {
                                        new Frame
                                        {
                                            Padding = 5,
                                            HasShadow = true,
                                            BackgroundColor = Color.FromRgb(244, 67, 54),
                                            Content = new Label
                                            {
                                                Text = "Compulsory Fee",
                                                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                                                TextColor = Color.White
                                            }
                                        },
                                        new Frame
                                        {
                                            BackgroundColor = Color.FromRgb(244, 67, 54),
                                            Padding = 3,
                                            Content = new StackLayout
                                            {
                                                Padding = 5,
                                                BackgroundColor = Color.FromRgb(238, 238, 238),
                                                Children =
                                                {
                                                    Compulsory_List,
                                                    new StackLayout
                                                    {
                                                        Padding = new Thickness(10, 10, 50, 10),
                                                        HorizontalOptions = LayoutOptions.EndAndExpand,
                                                        Children = { com_total_grid }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                },
                                new StackLayout
                                {
                                    Spacing = -4,
                                    Children =
                                    {
                                        new Frame
                                        {
                                            Padding = 5,
                                            HasShadow = true,
                                            BackgroundColor = Color.FromRgb(0, 150, 136),
                                            Content = new Label
                                            {
                                                Text = "Non-Compulsory Fee",
                                                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                                                TextColor = Color.White
                                            }
                                        },
                                        new Frame
                                        {
                                            BackgroundColor = Color.FromRgb(0, 150, 136),
                                            Padding = 3,
                                            Content = new StackLayout
                                            {
                                                Padding = 5,
                                                BackgroundColor = Color.FromRgb(238, 238, 238),
                                                Children =
                                                {
                                                    Non_Compulsory_List,
                                                    new StackLayout
                                                    {
                                                        Padding = new Thickness(10, 10, 50, 10),
                                                        HorizontalOptions = LayoutOptions.EndAndExpand,
                                                        Children = { non_com_total_grid }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            };
        }
    }
}
