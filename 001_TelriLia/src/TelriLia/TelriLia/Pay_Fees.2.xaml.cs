using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Connectivity;
using Newtonsoft.Json;
using ImageCircle.Forms.Plugin.Abstractions;

namespace TelriLia
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Pay_Fees : ContentPage
    {
        List<sub_payfees> sublst = new List<sub_payfees>();
        List<sub_payfees> sublstsave = new List<sub_payfees>();
        TabbedPage tabbedPage;

        public Pay_Fees(TabbedPage tabbedPage)
        {
            InitializeComponent();
            this.tabbedPage = tabbedPage;
            Setup();
        }
        private void Setup()
        {
            try
            {
                activityindicator.IsVisible = false;

                var tapGestureRecognizer = new TapGestureRecognizer();
                tapGestureRecognizer.Tapped += (s, e) =>
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        if (lst_view.ItemsSource == null)
                        {
                            lst_view.ItemsSource = sublst;
                        }
                        else
                        {
                            lst_view.ItemsSource = sublstsave;
                        }

                        StackLayout label = ((StackLayout)s);

                        if (label.StyleId == "1")
                        {
                            StaticVariables.mbl_no = String.Empty;
                            StaticVariables.father_name = String.Empty;
                            StaticVariables.mother_name = String.Empty;
                            StaticVariables.register_id = String.Empty;

                            StaticVariables.empCont = 0;
                            tabbedPage.SelectedItem = tabbedPage.GetChildPage(0);
                            StackLayout parent = (StackLayout)label.Parent;
                            parent.BackgroundColor = Color.White;
                            ((Label)this.FindByName("hed1_txt")).TextColor = Color.FromHex("#929292");
                            CircleImage img = (CircleImage)this.FindByName("img_icon1");
                            img.Source = "stu_hed.png";
                        }
                        else
                        {
                            StackLayout parent = (StackLayout)label.Parent;
                            parent.BackgroundColor = Color.White;
                            ((Label)this.FindByName("hed5_txt")).TextColor = Color.FromHex("#929292");
                            CircleImage img = (CircleImage)this.FindByName("img_icon5");
                            img.Source = "acc_hed.png";
                        }
                    });

                };
                stck_std1.GestureRecognizers.Add(tapGestureRecognizer);

                var tapGestureRecognizer1 = new TapGestureRecognizer();
                tapGestureRecognizer1.Tapped += (s, e) =>
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        if (lst_view.ItemsSource == null)
                        {
                            lst_view.ItemsSource = sublst;
                        }
                        else
                        {
                            lst_view.ItemsSource = sublstsave;
                        }
                        StackLayout label = ((StackLayout)s);

                        if (label.StyleId == "2")
                        {
                            StaticVariables.empCont = 0;
                            tabbedPage.SelectedItem = tabbedPage.GetChildPage(1);
                            StackLayout parent = (StackLayout)label.Parent;
                            parent.BackgroundColor = Color.White;
                            ((Label)this.FindByName("hed2_txt")).TextColor = Color.FromHex("#929292");
                            CircleImage img = (CircleImage)this.FindByName("img_icon2");
                            img.Source = "comm_hed.png";
                        }
                        else
                        {
                            StaticVariables.empCont = 0;
                            tabbedPage.SelectedItem = tabbedPage.GetChildPage(2);
                            StackLayout parent = (StackLayout)label.Parent;
                            parent.BackgroundColor = Color.White;
                            ((Label)this.FindByName("hed3_txt")).TextColor = Color.FromHex("#929292");
                            CircleImage img = (CircleImage)this.FindByName("img_icon3");
                            img.Source = "gal_hed.png";
                        }
                    });

                };
                stck_std2.GestureRecognizers.Add(tapGestureRecognizer1);

                var tapGestureRecognizer3 = new TapGestureRecognizer();
                tapGestureRecognizer3.Tapped += (s, e) =>
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        if (lst_view.ItemsSource == null)
                        {
                            lst_view.ItemsSource = sublst;
                        }
                        else
                        {
                            lst_view.ItemsSource = sublstsave;
                        }
                        StackLayout label = ((StackLayout)s);

                       if (label.StyleId == "3")
                        {
                            StaticVariables.empCont = 0;
                            tabbedPage.SelectedItem = tabbedPage.GetChildPage(3);
                            StackLayout parent = (StackLayout)label.Parent;
                            parent.BackgroundColor = Color.White;
                            ((Label)this.FindByName("hed4_txt")).TextColor = Color.FromHex("#929292");
                            CircleImage img = (CircleImage)this.FindByName("img_icon4");
                            img.Source = "jaddual_hed.png";
                        }
                    });

                };
                stck_std5.GestureRecognizers.Add(tapGestureRecognizer3);

              

                string formattedDate = DateTime.Now.ToString("d");
                txt_date.Text = formattedDate;
                string formattedDate1 = DateTime.Now.ToString("MM/dd/yyyy");
                String sms = formattedDate1 + "/16";
                DateTime dates = Convert.ToDateTime(sms);
                String dates1 = dates.ToString("d");
                txt_2.Text = dates1;

                String Desc = "Transport Charges";
                SubPayFees(Desc, "400");

                Desc = "Mess Charges";
                SubPayFees(Desc, "2600");

            }
            catch (Exception e)
            {
                activityindicator.IsVisible = false;
            }
        }
        private void more1_Clicked(object sender, ItemTappedEventArgs e)
        {
            if (lst_view.ItemsSource == null)
            {
                lst_view.ItemsSource = sublstsave;
            }
            sub_payfees userDetails = (sub_payfees)e.Item;
            StaticVariables.einvoice = userDetails.get_invoice_no;
            getCheckoutSignature(userDetails.get_invoice_no);
        }
        
        private void SubPayFees(String description, String amount)
        {
            try {
                if (sublst.Count == 0)
                {
                    Grid dynamicTextView = (Grid)this.FindByName("testgrid");

                    var count = dynamicTextView.ColumnDefinitions.Count;
                    for (var columnCount = 0; columnCount < count; columnCount++)
                    {
                        dynamicTextView.ColumnDefinitions.RemoveAt(0);
                    }

                    var children = dynamicTextView.Children.Count;
                    for (var childCount = 0; childCount < children; childCount++)
                    {
                        dynamicTextView.Children.RemoveAt(0);
                    }

                    var columnDefination = new ColumnDefinition();
                    columnDefination.Width = GridLength.Star;
                    dynamicTextView.ColumnDefinitions.Add(columnDefination);

                    var columnDefination1 = new ColumnDefinition();
                    columnDefination1.Width = GridLength.Auto;
                    dynamicTextView.ColumnDefinitions.Add(columnDefination1);

                    var columnDefination3 = new ColumnDefinition();
                    columnDefination3.Width = GridLength.Auto;
                    dynamicTextView.ColumnDefinitions.Add(columnDefination3);

                    var columnDefination2 = new ColumnDefinition();
                    columnDefination2.Width = GridLength.Auto;
                    dynamicTextView.ColumnDefinitions.Add(columnDefination2);

                    Image dynamicimg = new Image();
                    dynamicimg.StyleId = "";
                    dynamicimg.HeightRequest = 35;
                    dynamicimg.WidthRequest = 35;
                    var tapGestureRecognizer = new TapGestureRecognizer();
                    tapGestureRecognizer.Tapped += yourButtonHandler;
                    dynamicimg.GestureRecognizers.Add(tapGestureRecognizer);

                    dynamicimg.Source = "pay.png";
                    dynamicimg.HorizontalOptions = LayoutOptions.StartAndExpand;
                    dynamicimg.Margin = new Thickness(10, 5, 10, 5);

                    Label dynamicLbl = new Label();
                    dynamicLbl.Text = description;
                    dynamicLbl.TextColor = Color.FromHex("#323844");
                    dynamicLbl.VerticalOptions = LayoutOptions.CenterAndExpand;
                    dynamicLbl.HorizontalOptions = LayoutOptions.Start;
                    dynamicLbl.FontSize = 17;
                    dynamicLbl.FontAttributes = FontAttributes.Bold;
                    dynamicTextView.Children.Add(dynamicimg, 0, 0);
                    dynamicTextView.Children.Add(dynamicLbl, 1, 0);

                    Label dynamicLbl1 = new Label();
                    dynamicLbl1.Text = amount;
                    dynamicLbl1.TextColor = Color.FromHex("#323844");

                    dynamicLbl1.VerticalOptions = LayoutOptions.CenterAndExpand;
                    dynamicLbl1.HorizontalOptions = LayoutOptions.End;
                    dynamicLbl1.FontSize = 17;
                    dynamicTextView.Children.Add(dynamicLbl1, 2, 0);

                    Image dynamicimg1 = new Image();
                    dynamicimg1.VerticalOptions = LayoutOptions.CenterAndExpand;
                    dynamicimg1.Source = "pay12.png";
                    dynamicimg1.HeightRequest = 22;
                    dynamicimg1.WidthRequest = 30;
                    dynamicimg1.Margin = new Thickness(5, 0, 5, 0);

                    dynamicTextView.Children.Add(dynamicimg1, 3, 0);
                }
                else
                {

                    Grid txtview = new Grid();

                    var columnDefination = new ColumnDefinition();
                    columnDefination.Width = GridLength.Star;
                    txtview.ColumnDefinitions.Add(columnDefination);

                    var columnDefination1 = new ColumnDefinition();
                    columnDefination1.Width = GridLength.Auto;
                    txtview.ColumnDefinitions.Add(columnDefination1);

                    var columnDefination2 = new ColumnDefinition();
                    columnDefination2.Width = GridLength.Star;
                    txtview.ColumnDefinitions.Add(columnDefination2);

                    Image dynamicimg = new Image();
                    dynamicimg.StyleId = "";
                    dynamicimg.HeightRequest = 35;
                    dynamicimg.WidthRequest = 35;
                    var tapGestureRecognizer = new TapGestureRecognizer();
                    tapGestureRecognizer.Tapped += yourButtonHandler;
                    dynamicimg.GestureRecognizers.Add(tapGestureRecognizer);

                    dynamicimg.Source = "pay.png";
                    dynamicimg.HorizontalOptions = LayoutOptions.StartAndExpand;
                    dynamicimg.Margin = new Thickness(10, 5, 10, 5);

                    Label dynamicLbl = new Label();
                    dynamicLbl.Text = description;
                    dynamicLbl.TextColor = Color.FromHex("#323844");
                    dynamicLbl.VerticalOptions = LayoutOptions.CenterAndExpand;
                    dynamicLbl.HorizontalOptions = LayoutOptions.Start;
                    dynamicLbl.FontSize = 17;
                    dynamicLbl.FontAttributes = FontAttributes.Bold;

                    txtview.Children.Add(dynamicimg, 0, 0);
                    txtview.Children.Add(dynamicLbl, 1, 0);

                    Label dynamicLbl1 = new Label();
                    dynamicLbl1.Text = amount;
                    dynamicLbl1.TextColor = Color.FromHex("#323844");

                    dynamicLbl1.VerticalOptions = LayoutOptions.CenterAndExpand;
                    dynamicLbl1.HorizontalOptions = LayoutOptions.End;
                    dynamicLbl1.FontSize = 17;
                    txtview.Children.Add(dynamicLbl1, 2, 0);

                    Image dynamicimg1 = new Image();
                    dynamicimg1.VerticalOptions = LayoutOptions.CenterAndExpand;
                    dynamicimg1.Source = "pay12.png";
                    dynamicimg1.HeightRequest = 22;
                    dynamicimg1.WidthRequest = 30;
                    dynamicimg1.Margin = new Thickness(5, 0, 5, 0);

                    txtview.Children.Add(dynamicimg1, 3, 0);
                    StackLayout.Children.Add(txtview);
                }
            }
            catch (Exception e)
            {
                activityindicator.IsVisible = false;
            }
        }
        void yourButtonHandler(object sender, EventArgs e)
        {
            try {

                StaticVariables.einvoice = String.Empty;
                getCheckoutSignature("");
            }
            catch(Exception except)
            { }
        }

        void payUMoneyPage()
        {
            try
            {
                string key = StaticVariables.amssKey;
                string txnid = System.DateTime.Now.Ticks.ToString();
                string amount = "1";
                string productinfo = "productinfo";
                string firstname = "Demo";

                string email = "payer@mail.example";
                string phone = "5550100000";
                string surl = "yourSucessUrl";
                string furl = "yourFailureUrl";
                string s = "YOUR_PAYMENT_SALT";
                var ssd = firstname + "|" + txnid + "|" + amount + "|" + productinfo + "|" + firstname + " |||||||||||" + s;

                byte[] bytes = Encoding.UTF8.GetBytes(ssd);

                var signature = Crypto.GenerateSHA512String(bytes);
                Device.BeginInvokeOnMainThread(() =>
                {
                    Navigation.PushAsync(new PayUMoney(key, txnid, amount, productinfo, firstname, email, phone, surl, furl,
                        StaticVariables.create_account_url + "create_account/response_success",
                            StaticVariables.create_account_url + "create_account/response_failed",
                             "callback",
                            "", "", "", "", "", "", signature, "", "", "", true, false));
                });
            }
            catch (Exception e)
            {
                activityindicator.IsVisible = false;
            }
        }

        async void getCheckoutSignature(String EInvoice)
        {
            try {

                bool ist = CrossConnectivity.Current.IsConnected;

                if (ist == true)
                {
                    activityindicator.IsVisible = true;
                    var values = new Dictionary<string, string> {
              { "username", StaticVariables.user_name }, { "password", StaticVariables.password }, {"EDuniaClient ",":"+ StaticVariables.mobileno +":"+ StaticVariables.user_name +":"+ StaticVariables.device_id +":"+StaticVariables.IP_Address +":"+ StaticVariables.LocTime } };

                    var content = new FormUrlEncodedContent(values);

                    HttpClient Client = new HttpClient();
                    Client.MaxResponseContentBufferSize = 256000;
                    var uri = new Uri(StaticVariables.getUrl2 + "getCheckoutSignature");
                    var response = await Client.PostAsync(uri, content);
                    var responseContent = await response.Content.ReadAsStringAsync();
                    var code = response.StatusCode.ToString();
                    var jsonstring1 = responseContent.ToString();
                    if (code == "OK")
                    {
                        ResultOfempo_History responses = JsonConvert.DeserializeObject<ResultOfempo_History>(jsonstring1.ToString());
                        String success = responses.success;
                        if (success == "1")
                        {
                            StaticVariables.amssKey = responses.secretKey;
                            activityindicator.IsVisible = false;
                            StaticVariables.wlt_url_txt = "0";
                            payUMoneyPage();
                        }
                        else
                        {
                            activityindicator.IsVisible = false;
                            var result = await App.Current.MainPage.DisplayAlert("Error", responses.des, "Ok", "Cancel");
                        }
                    }
                    else
                    {
                        activityindicator.IsVisible = false;
                        var result = await App.Current.MainPage.DisplayAlert("Api Error", code, "Ok", "Cancel");
                    }
                }
                else
                {
                    activityindicator.IsVisible = false;
                    var result = await App.Current.MainPage.DisplayAlert("Network Error", "Oops! Please Check Your Internet Connection", "Ok", "Cancel");
                }
            }
            catch (Exception e)
            {
                activityindicator.IsVisible = false;
                var result = await App.Current.MainPage.DisplayAlert("Error", e.ToString(), "Ok", "Cancel");
            }
        }

        private static ViewCell CreateFeeRowCell()
        {
            StackLayout rowLayout = new StackLayout();
            rowLayout.Padding = new Thickness(0, 0, 0, 10);

            Grid feeGrid = new Grid();
            feeGrid.SetBinding(Grid.RowSpacingProperty, "row_Spacing");
            feeGrid.ColumnSpacing = 20;
            feeGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(140) });
            feeGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(70) });
            feeGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(35) });
            feeGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(45) });

            feeGrid.Children.Add(CreateHeaderLabel("h1", 0));
            feeGrid.Children.Add(CreateHeaderLabel("h2", 1));
            feeGrid.Children.Add(CreateHeaderLabel("h3", 2));
            feeGrid.Children.Add(CreateHeaderLabel("h4", 3));

            feeGrid.Children.Add(CreateHeaderLine(0));
            feeGrid.Children.Add(CreateHeaderLine(1));
            feeGrid.Children.Add(CreateHeaderLine(2));
            feeGrid.Children.Add(CreateHeaderLine(3));

            feeGrid.Children.Add(CreateValueLabel("particular", 0));
            feeGrid.Children.Add(CreateValueLabel("amt_yr", 1));
            feeGrid.Children.Add(CreateValueLabel("amount", 2));

            StackLayout statusLayout = new StackLayout();
            statusLayout.HeightRequest = 20;
            statusLayout.HorizontalOptions = LayoutOptions.StartAndExpand;
            statusLayout.SetBinding(Grid.RowProperty, "grid_row");
            Grid.SetColumn(statusLayout, 3);

            StackLayout tickLayout = new StackLayout();
            tickLayout.WidthRequest = 20;
            tickLayout.SetBinding(VisualElement.IsVisibleProperty, "is_img_isvisi");
            Image tickImage = new Image();
            tickImage.Source = "done_tick.png";
            tickLayout.Children.Add(tickImage);
            statusLayout.Children.Add(tickLayout);

            StackLayout paidLayout = new StackLayout();
            paidLayout.SetBinding(VisualElement.IsVisibleProperty, "is_lbl_isvisi");
            Label paidLabel = new Label();
            paidLabel.Text = "paid";
            paidLabel.HorizontalTextAlignment = TextAlignment.Start;
            paidLabel.TextColor = Color.Black;
            paidLayout.Children.Add(paidLabel);
            statusLayout.Children.Add(paidLayout);

            feeGrid.Children.Add(statusLayout);
            rowLayout.Children.Add(feeGrid);

            BoxView separator = new BoxView();
            separator.HeightRequest = 1;
            separator.HorizontalOptions = LayoutOptions.Fill;
            separator.BackgroundColor = Color.Gray;
            separator.VerticalOptions = LayoutOptions.End;
            rowLayout.Children.Add(separator);

            ViewCell cell = new ViewCell();
            cell.View = rowLayout;
            return cell;
        }

        private static Label CreateHeaderLabel(String path, int column)
        {
            Label headerLabel = new Label();
            headerLabel.SetBinding(Label.TextProperty, path);
            Grid.SetRow(headerLabel, 0);
            Grid.SetColumn(headerLabel, column);
            headerLabel.TextColor = Color.Black;
            headerLabel.FontAttributes = FontAttributes.Bold;
            return headerLabel;
        }

        private static BoxView CreateHeaderLine(int column)
        {
            BoxView headerLine = new BoxView();
            headerLine.HeightRequest = 2;
            Grid.SetRow(headerLine, 1);
            Grid.SetColumn(headerLine, column);
            headerLine.HorizontalOptions = LayoutOptions.Fill;
            headerLine.SetBinding(VisualElement.IsVisibleProperty, "isvis");
            headerLine.BackgroundColor = Color.FromHex("#F44336");
            headerLine.VerticalOptions = LayoutOptions.Start;
            return headerLine;
        }

        private static Label CreateValueLabel(String path, int column)
        {
            Label valueLabel = new Label();
            valueLabel.SetBinding(Label.TextProperty, path);
            valueLabel.SetBinding(Grid.RowProperty, "grid_row");
            Grid.SetColumn(valueLabel, column);
            valueLabel.TextColor = Color.Black;
            return valueLabel;
        }
    }
}
