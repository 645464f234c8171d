/*
 * Shows a student's compulsory and optional fees and starts an online payment for the total the
 * student picks. The constructor opens the local SQLite connection, creates the collections and
 * calls on_Load. on_Load reads the logged-in student, fetches the fee structure and the fees
 * already paid from the school server, fills both list views and adds each unpaid compulsory fee
 * to the running total in Main_Amt. Tapping an optional fee's image adds that fee to the total or
 * takes it out again, and sets whether it is sent. The pay button logs a pending payment on the
 * server, copies the marked fees and opens Pay_Fees_WebView with a gateway URL that carries the
 * log id the server returned.
 */
using TelriLia.Classes.DATA.Fees;
using Rg.Plugins.Popup.Extensions;
using SQLite;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XamarinForms.SQLite;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Services;
using Plugin.Connectivity;
using Plugin.FilePicker;
using Plugin.FilePicker.Abstractions;
using System.Net.Http.Headers;
using Newtonsoft.Json.Linq;
using System.Xml.Serialization;

namespace TelriLia
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Pay_Fees : ContentPage
    {
        /// <summary>
        /// Set once in the constructor. Both on_Load and Button_Clicked use it to read the
        /// Student_login row with key 1.
        /// </summary>
        private readonly SQLiteConnection _sqLiteConnection;
        public ObservableCollection<Online_pay_Get> ol_get_data { get; set; }
        public ObservableCollection<StudTransChild> studTransChild { get; set; }
        public ObservableCollection<FeeMasterComp> feeMasterComp { get; set; }

        /// <summary>
        /// Filled from the transaction response in on_Load. IS_NEW filters which fees are listed,
        /// and the other four are passed unchanged to Pay_Fees_WebView when paying.
        /// </summary>
        string STUD_ID, AYID, CLASS_ID, YEAR, IS_NEW;
        public ObservableCollection<FeeMasterNonComp> feeMasterNonComp { get; set; }
        /// <summary>
        /// Rebuilt on every pay click. They hold fresh copies of only the fees whose IS_TO_SEND is
        /// true, so the objects bound to the lists are never handed to the web view.
        /// </summary>
        public ObservableCollection<FeeMasterNonComp> feeMasterNonComp_TOSend { get; set; }
        public ObservableCollection<FeeMasterComp> feeMasterComp_TOSend { get; set; }
        /// <summary>
        /// Holds the parsed transaction response. on_Load then walks this collection to build the
        /// fee rows.
        /// </summary>
        public ObservableCollection<RootObject> Root { get; set; }
        public Pay_Fees()
        {
            InitializeComponent();
            // The connection comes from a platform service resolved through DependencyService. It
            // must exist before on_Load runs, because on_Load reads from it at once.
            _sqLiteConnection = DependencyService.Get<XamarinForms.SQLite.SQLite.ISQLite>().GetConnection();

            feeMasterComp_TOSend = new ObservableCollection<FeeMasterComp>();
            feeMasterNonComp_TOSend = new ObservableCollection<FeeMasterNonComp>();
            ol_get_data = new ObservableCollection<Online_pay_Get>();
            studTransChild = new ObservableCollection<StudTransChild>();
            feeMasterComp = new ObservableCollection<FeeMasterComp>();

            // Clearing SelectedItem right away stops a tapped row from staying highlighted, and
            // lets the same row fire ItemSelected again later. Choices are made through the image
            // tap handler, not through list selection.
            Compulsory_List.ItemSelected += (sender, e) =>
            {
                var item = (ListView)sender;
                item.SelectedItem = null;
            };
            Non_Compulsory_List.ItemSelected += (sender, e) =>
            {
                var item = (ListView)sender;
                item.SelectedItem = null;
            };

            feeMasterNonComp = new ObservableCollection<FeeMasterNonComp>();

            Root = new ObservableCollection<RootObject>();

            // on_Load is async void and is not awaited, so the constructor returns before any data
            // arrives. Its errors are caught inside it, which alerts and removes the page.
            on_Load();
        }

        /// <summary>
        /// Runs only when connected. It downloads one RootObject for the student and turns its
        /// compulsory and optional fee lists into rows. Each fee's feeid is matched against the
        /// paid transactions in studTransChild. A fee with a match shows a label and is left out of
        /// the totals. A fee with no match shows the image, and for compulsory fees it is added to
        /// Com_Total_lbl and Main_Amt.
        /// </summary>
        private async void on_Load()
        {
            try
            {
                var networkConnection = CrossConnectivity.Current.IsConnected ? "Connected" : "No Connection";
                if (networkConnection == "Connected")
                {
                    // Starts from whatever Main_Amt shows when the page is built. Each unpaid
                    // compulsory fee is added on top of that. A non-numeric label text throws here
                    // and ends in the catch block.
                    int main_amt = Convert.ToInt32(Main_Amt.Text);

                    int Com_amt = 0;    //Storing values for reducing from Compulsory labels

                    // Only the first row added to each list gets these header texts. Once a row is
                    // added they are cleared to "", so later rows carry empty headers and the
                    // grid_row and isvis logic below hides the header on them.
                    string com_Particular = "Particular";
                    string com_amt_pay = "Amt/Type";
                    string com_Tot = "Total";
                    string com_Status = "Status";

                    string Non_com_Particular = "Particular";
                    string Non_com_amt_pay = "Amt/Type";
                    string Non_com_Tot = "Total";
                    string Non_com_Status = "Status";

                    // Row spacing for every row is "-5" unless the response holds exactly one fee
                    // of that kind. The count is taken before the stud_type filter.
                    string com_row_sp = "-5";
                    string Non_com_row_sp = "-5";

                    // Get throws if there is no row with key 1. The catch block then shows "No
                    // Data" and removes the page.
                    Student_login Data = _sqLiteConnection.Get<Student_login>(1);

                    Uri fee_uri = new Uri(App.Server + "/School_API/api/studTransaction?studid=" + Data.user_id);
                    using (var client = new HttpClient())
                    {
                        var content = await client.GetStringAsync(fee_uri);
                        RootObject jsonDynamicParse = JsonConvert.DeserializeObject<RootObject>(content);

                        STUD_ID = jsonDynamicParse.stud_id;
                        AYID = jsonDynamicParse.ayid;
                        CLASS_ID = jsonDynamicParse.class_id;
                        YEAR = jsonDynamicParse.year;
                        IS_NEW = jsonDynamicParse.is_new;

                        // Root gains one entry per load, and the loop below walks every entry in
                        // it.
                        Root.Add(jsonDynamicParse);

                        foreach (RootObject item in Root)
                        {
                            foreach (var c in item.studTransChild.ToList())
                            {
                                studTransChild.Add(c);       // STUD_TRANS_CHILD Data
                            }
                            // STUD_FEE_MASTER_CHILD_COMP DATA
                            if (item.feeMasterComp.Count == 1)
                            {
                                com_row_sp = "0";
                            }

                            foreach (var d in item.feeMasterComp.ToList())
                            {
                                // Only fees whose stud_type is "2" or equal to the student's
                                // is_new value are listed. For example, with IS_NEW "1", fees
                                // typed "0" are skipped, while "1" and "2" are shown.
                                if (d.stud_type == "2" || d.stud_type == IS_NEW)
                                {
                                    FeeMasterComp fee = new FeeMasterComp();

                                    fee.amount = d.amount;
                                    fee.feeid = d.feeid;
                                    fee.stud_type = d.stud_type;

                                    // The match ignores case on feeid. Any transaction with the
                                    // same feeid counts the fee as paid, however many there are.
                                    List<StudTransChild> res = studTransChild.Where(x => x.feeid.ToLower() == d.feeid.ToLower()).ToList();
                                    ObservableCollection<StudTransChild> res_concat = new ObservableCollection<StudTransChild>();
                                    foreach (var item2 in res)
                                    {
                                        res_concat.Add(item2);
                                    }

                                    // An unpaid compulsory fee is marked to be sent and shows the
                                    // image. A paid one is not sent and shows the label instead.
                                    // Compulsory fees have no tap toggle, so this flag stays as
                                    // set here.
                                    if (res_concat.Count == 0)
                                    {
                                        fee.IS_TO_SEND = true;
                                        fee.is_img_isvisi = true;
                                        fee.is_lbl_isvisi = false;
                                    }
                                    else
                                    {
                                        fee.IS_TO_SEND = false;
                                        fee.is_img_isvisi = false;
                                        fee.is_lbl_isvisi = true;
                                    }

                                    fee.is_main = d.is_main;
                                    fee.particular = d.particular;
                                    fee.pay_type = d.pay_type;
                                    fee.amt_yr = d.amount + "/" + d.pay_type;
                                    fee.h1 = com_Particular;
                                    fee.h2 = com_amt_pay;
                                    fee.h3 = com_Tot;
                                    fee.h4 = com_Status;

                                    // com_Tot is only non-empty for the first row added. So the
                                    // first row gets grid_row "1" with its header visible, and
                                    // every later row gets "0" with the header hidden.
                                    if (com_Tot == null || com_Tot == "")
                                    {
                                        fee.grid_row = "0";
                                        fee.isvis = false;
                                    }
                                    else
                                    {
                                        fee.grid_row = "1";
                                        fee.isvis = true;
                                    }
                                    fee.row_Spacing = com_row_sp;

                                    feeMasterComp.Add(fee);

                                    com_Particular = "";
                                    com_amt_pay = "";
                                    com_Tot = "";
                                    com_Status = "";

                                    // Adding total amount in "Total" Label
                                    if (res_concat.Count == 0)
                                    {
                                        // Com_amt keeps a running sum of unpaid compulsory fees,
                                        // and the label is rewritten after each one. For example,
                                        // fees of 300 and 200 leave Com_Total_lbl at 500, and
                                        // Main_Amt at its starting value plus 500.
                                        int aaa;
                                        aaa = Com_amt = Com_amt + Convert.ToInt32(d.amount); ;
                                        string aame = aaa.ToString();
                                        Com_Total_lbl.Text = aame;

                                        int main;
                                        // main_amt is the local copy read from Main_Amt at the
                                        // start. Adding to it and writing it back keeps the label
                                        // in step after each unpaid fee.
                                        main = main_amt = main_amt + Convert.ToInt32(d.amount); ;
                                        string mane = main.ToString();
                                        Main_Amt.Text = mane;
                                    }
                                }
                            }

                            // STUD_FEE_MASTER_CHILD_Non_COMP DATA
                            if (item.feeMasterNonComp.Count == 1)
                            {
                                Non_com_row_sp = "0";
                            }

                            // Same matching and header rules as the compulsory loop. Here, though,
                            // no amount is added to any total; optional fees reach the totals only
                            // through the tap handler.
                            foreach (var e in item.feeMasterNonComp.ToList())
                            {
                                if (e.stud_type == "2" || e.stud_type == IS_NEW)
                                {
                                    FeeMasterNonComp feee = new FeeMasterNonComp();

                                    feee.amount = e.amount;
                                    feee.feeid = e.feeid;
                                    feee.stud_type = e.stud_type;

                                    List<StudTransChild> res = studTransChild.Where(x => x.feeid.ToLower() == e.feeid.ToLower()).ToList();
                                    ObservableCollection<StudTransChild> res_concat = new ObservableCollection<StudTransChild>();
                                    foreach (var item3 in res)
                                    {
                                        res_concat.Add(item3);
                                    }

                                    // isvis_img and the two visibility flags decide whether an add
                                    // image or a paid label is shown. IS_TO_SEND is not set in
                                    // this loop, so selection is left to
                                    // TapGestureRecognizer_Tapped_1.
                                    if (res_concat.Count == 0)
                                    {
                                        feee.isvis_img = true;
                                        feee.is_img_isvisi = true;
                                        feee.is_lbl_isvisi = false;
                                    }
                                    else
                                    {
                                        feee.isvis_img = false;
                                        feee.is_img_isvisi = false;
                                        feee.is_lbl_isvisi = true;
                                    }

                                    feee.is_main = e.is_main;
                                    feee.particular = e.particular;
                                    feee.pay_type = e.pay_type;
                                    feee.amt_yr = e.amount + "/" + e.pay_type;
                                    feee.h1 = Non_com_Particular;
                                    feee.h2 = Non_com_amt_pay;
                                    feee.h3 = Non_com_Tot;
                                    feee.h4 = Non_com_Status;

                                    if (Non_com_Tot == null || Non_com_Tot == "")
                                    {
                                        feee.grid_row = "0";
                                        feee.isvis = false;
                                    }
                                    else
                                    {
                                        feee.grid_row = "1";
                                        feee.isvis = true;
                                    }
                                    feee.row_Spacing = Non_com_row_sp;

                                    feeMasterNonComp.Add(feee);

                                    Non_com_Particular = "";
                                    Non_com_amt_pay = "";
                                    Non_com_Tot = "";
                                    Non_com_Status = "";
                                }
                            }
                        }

                        // The lists are sized by row count, 100 per compulsory row and 60 per
                        // optional row. For example, 3 compulsory rows request a height of 300.
                        // The sources are only bound after both collections are filled.
                        Compulsory_List.HeightRequest = feeMasterComp.Count * 100;
                        Compulsory_List.ItemsSource = feeMasterComp;

                        Non_Compulsory_List.HeightRequest = feeMasterNonComp.Count * 60;
                        Non_Compulsory_List.ItemsSource = feeMasterNonComp;
                    }
                }
                else
                {
                    // Without a connection the page alerts and removes itself from the navigation
                    // stack, so nothing below runs.
                    await DisplayAlert("Notification", "No Internet", "OK");
                    Navigation.RemovePage(this);
                }
            }
            catch (System.Exception)
            {
                // Any failure while loading (a missing login row, a failed request, bad JSON or a
                // non-numeric amount) ends here with a generic alert, and the page is closed.
                await DisplayAlert("Notification", "No Data !!!", "OK");
                Navigation.RemovePage(this);
            }
        }

        /// <summary>
        /// Handles a tap on an optional fee's image. The image's current file name stands for the
        /// fee's state: "add_sign.png" means it is not chosen yet. Each tap flips the image, adds
        /// the fee's amount to or takes it from both Non_Com_Total_lbl and Main_Amt, and sets
        /// IS_TO_SEND to match.
        /// </summary>
        private void TapGestureRecognizer_Tapped_1(object sender, EventArgs e)
        {
            var imageSender = (Image)sender;
            var item = imageSender.BindingContext;

            // Both labels must hold integer text, or Convert.ToInt32 throws. No catch is shown in
            // this handler.
            int nc_amt = Convert.ToInt32(Non_Com_Total_lbl.Text);
            int ma_amt = Convert.ToInt32(Main_Amt.Text); ;

            // The image's BindingContext is the FeeMasterNonComp row it sits in. Changing
            // IS_TO_SEND on it changes the object that Button_Clicked later reads.
            FeeMasterNonComp fee = (FeeMasterNonComp)item;

            int aame, main;

            string p1 = (imageSender.Source as FileImageSource).File;
            int nc_feent;

            // Example: with Non_Com_Total_lbl at 0, Main_Amt at 500 and a fee of 200, the first
            // tap gives 200 and 700. The second tap brings them back to 0 and 500.
            if (p1 == "add_sign.png")
            {
                imageSender.Source = ImageSource.FromFile("cancel_sign.png");

                nc_feent = Convert.ToInt32(fee.amount);

                aame = nc_amt + nc_feent;
                string stgg = aame.ToString();
                Non_Com_Total_lbl.Text = stgg;

                main = ma_amt + nc_feent;
                string stg = main.ToString();
                Main_Amt.Text = stg;

                fee.IS_TO_SEND = true;
            }
            else
            {
                imageSender.Source = ImageSource.FromFile("add_sign.png");

                nc_feent = Convert.ToInt32(fee.amount);

                aame = nc_amt - nc_feent;
                string stgg = aame.ToString();
                Non_Com_Total_lbl.Text = stgg;

                main = ma_amt - nc_feent;
                string stg = main.ToString();
                Main_Amt.Text = stg;

                fee.IS_TO_SEND = false;
            }
        }

        /// <summary>
        /// A Main_Amt of exactly "0" blocks payment. Otherwise, when connected, this shows a
        /// loading popup, reads the merchant and parent details, posts a "save" record with status
        /// "process", builds the gateway URL and opens the web view with the fees marked for
        /// sending.
        /// </summary>
        private async void Button_Clicked(object sender, EventArgs e)
        {
            if (Main_Amt.Text == "0")
            {
                await DisplayAlert("Notification", "Nothing is selected to pay !!! please select some Amount..", "OK");
            }
            else
            {
                // Created before the try so the catch block can remove it. It is only pushed once
                // a connection is confirmed.
                LoadingPopupPage loadingPage = new LoadingPopupPage();
                try
                {
                    var networkConnection = CrossConnectivity.Current.IsConnected ? "Connected" : "No Connection";
                    if (networkConnection == "Connected")
                    {
                        await Navigation.PushPopupAsync(loadingPage);

                        XamarinForms.SQLite.Student_login Data = _sqLiteConnection.Get<XamarinForms.SQLite.Student_login>(1);

                        Uri mcode_uri = new Uri(App.Server + "/School_API/api/onlinepay?studid=" + Data.user_id);
                        using (var client = new HttpClient())
                        {
                            var mcode_content = await client.GetStringAsync(mcode_uri);
                            Online_pay_Get[] jsonDynamicParse = JsonConvert.DeserializeObject<Online_pay_Get[]>(mcode_content);

                            string Mid = null, name = null, address = null, city = null, state = null, pincode = null, parent_email = null, parent_mob = null;
                            // Each element overwrites the previous values, so the last one in the
                            // array wins. If the array is empty all stay null,
                            // Uri.EscapeDataString throws on the first null, and the catch block
                            // reports it.
                            foreach (Online_pay_Get item in jsonDynamicParse)
                            {
                                Mid = item.merchant_id;
                                name = item.name;
                                address = item.address;
                                city = item.city;
                                state = item.state;
                                pincode = item.pincode;
                                parent_email = item.parent_email;
                                parent_mob = item.parent_mob;
                            }

                            #region Create a Object to save in onlinepay table

                            DateTime cr = DateTime.Now;
                            int cr_CONVTT_MTH = cr.Month;
                            string cr_MTH_name = getMonthName(cr_CONVTT_MTH.ToString());
                            // Builds a day-Mon-year hour:minute:second text with no zero padding,
                            // so 9 hours, 7 minutes and 3 seconds becomes 9:7:3. The same text is
                            // sent as req_date and passed to the web view.
                            string cr_date = cr.Day + "-" + cr_MTH_name + "-" + cr.Year + " " + cr.Hour + ":" + cr.Minute + ":" + cr.Second;

                            studOnlinePayDetailClass stud_p_D = new studOnlinePayDetailClass
                            {
                                merchant_id = "Mobile" + "|" + Mid,
                                amount = Main_Amt.Text,
                                req_date = cr_date,
                                studid = Data.user_id,
                                currency = "INR",
                                order_id = "",
                                tracking_id = "",
                                bank_ref_no = "",
                                payment_mode = "",
                                card_name = "",
                                billing_email = "",
                                res_msg = "",
                                res_date = "",
                                status = "process"
                            };

                            DateTime cr_id = DateTime.Now;
                            // The tick count of the current time becomes the transaction id. The
                            // same value goes into the save record, the tid query parameter and
                            // the web view, which ties all three together.
                            long tt = cr_id.Ticks;
                            stud_p_D.tran_id = tt.ToString();
                            stud_p_D.type = "save";

                            #endregion

                            Uri uri_check = new Uri(App.Server + "/School_API/api/onlinepay/saveOnlinePay/");
                            string jSON_FORM_VAL = JsonConvert.SerializeObject(stud_p_D);
                            HttpClient stClient = new HttpClient();
                            // The record is posted as UTF-8 with media type "text/json". Only the
                            // response body is checked below; the HTTP status code is not.
                            var result = await stClient.PostAsync(uri_check, new StringContent(jSON_FORM_VAL, Encoding.UTF8, "text/json"));
                            var responJsonText = await result.Content.ReadAsStringAsync();

                            // The server signals failure with the JSON string "error", quotes
                            // included. In that case the loading popup is removed and no payment
                            // page opens.
                            if (responJsonText == "\"error\"")
                            {
                                await DisplayAlert("Notification", "Error while Maintaining Log Please Try Again", "OK");

                                await Navigation.RemovePopupPageAsync(loadingPage);
                            }
                            else
                            {
                                // The log id is the second part of the body split on '|', with
                                // quotes turned to spaces and trimmed. For example, a body of
                                // "ok|42" in JSON quotes gives the part 42" and then 42. A body
                                // with no '|' throws here and ends in the catch block.
                                string log_id = responJsonText.Split('|')[1].Replace('"', ' ').Trim();

                                // Every text value is escaped except amount and tid, which are the
                                // label digits and the tick count. The log id is sent as orderid.
                                string ev = App.Payments + "/online_payment/dataFromEdu.aspx?" +
                                    "name=" + Uri.EscapeDataString(name) + "&" +
                                    "phone=" + Uri.EscapeDataString(parent_mob) + "&" +
                                    "email=" + Uri.EscapeDataString(parent_email) + "&" +
                                    "address=" + Uri.EscapeDataString(address) + "&" +
                                    "city=" + Uri.EscapeDataString(city) + "&" +
                                    "state=" + Uri.EscapeDataString(state) + "&" +
                                    "pincode=" + Uri.EscapeDataString(pincode) + "&" +
                                    "mid=" + Uri.EscapeDataString(Mid) + "&" +
                                    "amount=" + Main_Amt.Text + "&" +
                                    "tid=" + tt + "&" +
                                    "orderid=" + Uri.EscapeDataString(log_id) + "&" +
                                    "studid=" + Uri.EscapeDataString(Data.user_id);

                                // Clearing first means a second press of the pay button starts
                                // from empty and does not add the same fees twice.
                                feeMasterNonComp_TOSend.Clear();
                                feeMasterComp_TOSend.Clear();
                                int count_non_Comp = feeMasterNonComp.Count;
                                // Copies each chosen optional fee into a new object. Only
                                // IS_TO_SEND rows are added; vv is still created for rows that are
                                // skipped.
                                for (int aa = 0; aa < count_non_Comp; aa++)
                                {
                                    FeeMasterNonComp list_item = feeMasterNonComp.ElementAt(aa);
                                    FeeMasterNonComp vv = new FeeMasterNonComp();
                                    if (list_item.IS_TO_SEND == true)
                                    {
                                        vv.amount = list_item.amount;
                                        vv.amt_yr = list_item.amt_yr;
                                        vv.feeid = list_item.feeid;
                                        vv.grid_row = list_item.grid_row;
                                        vv.h1 = list_item.h1;
                                        vv.h2 = list_item.h2;
                                        vv.h3 = list_item.h3;
                                        vv.isvis = list_item.isvis;
                                        vv.is_main = list_item.is_main;
                                        vv.IS_TO_SEND = list_item.IS_TO_SEND;
                                        vv.particular = list_item.particular;
                                        vv.pay_type = list_item.pay_type;
                                        vv.row_Spacing = list_item.row_Spacing;
                                        feeMasterNonComp_TOSend.Add(vv);
                                    }
                                }

                                int count_Comp = feeMasterComp.Count;
                                // The same copy for compulsory fees. Their IS_TO_SEND was fixed by
                                // on_Load, so these are exactly the fees that had no matching
                                // transaction.
                                for (int aa1 = 0; aa1 < count_Comp; aa1++)
                                {
                                    FeeMasterComp list_item_comp = feeMasterComp.ElementAt(aa1);
                                    FeeMasterComp vv_comp = new FeeMasterComp();
                                    if (list_item_comp.IS_TO_SEND == true)
                                    {
                                        vv_comp.amount = list_item_comp.amount;
                                        vv_comp.amt_yr = list_item_comp.amt_yr;
                                        vv_comp.feeid = list_item_comp.feeid;
                                        vv_comp.grid_row = list_item_comp.grid_row;
                                        vv_comp.h1 = list_item_comp.h1;
                                        vv_comp.h2 = list_item_comp.h2;
                                        vv_comp.h3 = list_item_comp.h3;
                                        vv_comp.isvis = list_item_comp.isvis;
                                        vv_comp.is_main = list_item_comp.is_main;
                                        vv_comp.IS_TO_SEND = list_item_comp.IS_TO_SEND;
                                        vv_comp.particular = list_item_comp.particular;
                                        vv_comp.pay_type = list_item_comp.pay_type;
                                        vv_comp.row_Spacing = list_item_comp.row_Spacing;
                                        feeMasterComp_TOSend.Add(vv_comp);
                                    }
                                }

                                // Hands the gateway URL, the two copied lists, the request date,
                                // the transaction id and the student fields taken from on_Load to
                                // the web view popup. The loading popup is removed only after this
                                // push.
                                await Navigation.PushPopupAsync(new Pay_Fees_WebView(ev, feeMasterComp_TOSend, feeMasterNonComp_TOSend, cr_date, tt.ToString(), STUD_ID, AYID, CLASS_ID, YEAR), true);

                                await Navigation.RemovePopupPageAsync(loadingPage);
                            }
                        }
                    }
                    else
                    {
                        await DisplayAlert("Notification", "No Internet !!! Please Try Again !!!", "OK");
                    }
                }
                catch (System.Exception ex)
                {
                    // Shows the full exception text, then removes the loading popup. If the
                    // failure came before the popup was pushed, the removal is still attempted.
                    await DisplayAlert("Notification", ex.ToString(), "OK");

                    await Navigation.RemovePopupPageAsync(loadingPage);
                }
            }
        }

        /// <summary>
        /// Turns a month number given as text into a three-letter English name. Anything other than
        /// "1" to "12" returns "". Its only caller passes DateTime.Month, which is always in that
        /// range.
        /// </summary>
        string getMonthName(string mntID)
        {
            string mn = "";
            if (mntID == "1")
            {
                mn = "Jan";
            }
            else if (mntID == "2")
            {
                mn = "Feb";
            }
            else if (mntID == "3")
            {
                mn = "Mar";
            }
            else if (mntID == "4")
            {
                mn = "Apr";
            }
            else if (mntID == "5")
            {
                mn = "May";
            }
            else if (mntID == "6")
            {
                mn = "Jun";
            }
            else if (mntID == "7")
            {
                mn = "Jul";
            }
            else if (mntID == "8")
            {
                mn = "Aug";
            }
            else if (mntID == "9")
            {
                mn = "Sep";
            }
            else if (mntID == "10")
            {
                mn = "Oct";
            }
            else if (mntID == "11")
            {
                mn = "Nov";
            }
            else if (mntID == "12")
            {
                mn = "Dec";
            }
            return mn;
        }

    }
}
