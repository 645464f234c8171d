/*
 * Shows a student's fee transactions fetched from the server, with per-transaction detail rows
 * that expand on tap. Load runs from the constructor. When the device is online, it reads the
 * login row with key 1 from local SQLite, requests that user's transactions, and deserializes one
 * root object. It then builds labelled, coloured copies of the master records for MainList and
 * keeps every child record in studTransChild. Minus_Tab later filters those child records by the
 * tapped row's trans_id. With no connection, or on any exception, an alert is shown and the page
 * removes itself from navigation.
 */
using Newtonsoft.Json;
using SQLite;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XamarinForms.SQLite;

namespace TelriLia
{
    public partial class Fees_stud : ContentPage
    {
        /// <summary>
        /// Used only to read the stored login row in Load.
        /// </summary>
        private readonly SQLiteConnection _sqLiteConnection;
        /// <summary>
        /// Display copies built in Load, bound as MainList's items.
        /// </summary>
        public ObservableCollection<TelriLia.Classes.DATA.Fees.StudTransMaster> studTransMaster { get; set; }
        /// <summary>
        /// Every child record from the response, filtered per tap by Minus_Tab.
        /// </summary>
        public ObservableCollection<TelriLia.Classes.DATA.Fees.StudTransChild> studTransChild { get; set; }
        public ObservableCollection<TelriLia.Classes.DATA.Fees.StudTransChild> studTransChild1 { get; set; }
        public ObservableCollection<TelriLia.Classes.DATA.Fees.RootObject> Root { get; set; }
        public Fees_stud()
        {
            InitializeComponent();
            _sqLiteConnection = DependencyService.Get<XamarinForms.SQLite.SQLite.ISQLite>().GetConnection();
            studTransMaster = new ObservableCollection<TelriLia.Classes.DATA.Fees.StudTransMaster>();
            studTransChild = new ObservableCollection<TelriLia.Classes.DATA.Fees.StudTransChild>();
            studTransChild1 = new ObservableCollection<TelriLia.Classes.DATA.Fees.StudTransChild>();

            Root = new ObservableCollection<TelriLia.Classes.DATA.Fees.RootObject>();

            // Load is not awaited, so the constructor returns before the response arrives and the
            // UI switches later.
            Load();
        }

        public async void Load()
        {
            try
            {
                string checkConnection = Plugin.Connectivity.CrossConnectivity.Current.IsConnected ? "Connected" : "No Connection";
                if (checkConnection.Equals("Connected"))
                {
                    // Get by primary key 1; a missing login row raises an exception, which the
                    // catch below turns into the "No Data" alert.
                    var data = _sqLiteConnection.Get<Student_login>(1);


                    Uri uri = new Uri(App.Server + @"/Quasarex_API/api/studTransaction?studid=" + data.user_id + "");
                    using (var client = new HttpClient())
                    {
                        // An HTTP or JSON failure here also falls through to the catch.
                        var fees = JsonConvert.DeserializeObject<TelriLia.Classes.DATA.Fees.RootObject>(await client.GetStringAsync(uri));
                        // Root is never cleared, so a second call to Load would walk earlier
                        // responses again and add their rows twice.
                        Root.Add(fees);
                        foreach (var fee in Root)
                        {
                            foreach (var Sm in fee.studTransMaster)
                            {
                                // A fresh object receives the copied fields plus the label
                                // prefixes below; fields not copied keep their defaults.
                                TelriLia.Classes.DATA.Fees.StudTransMaster R1 = new TelriLia.Classes.DATA.Fees.StudTransMaster();

                                R1.amount = Sm.amount;
                                R1.authorized_by = Sm.authorized_by;
                                R1.extra1 = Sm.extra1;
                                R1.extra2 = Sm.extra2;
                                R1.extra3 = Sm.extra3;
                                R1.extra4 = Sm.extra4;
                                R1.extra5 = Sm.extra5;
                                R1.pay_remark = Sm.pay_remark;
                                R1.receipt = Sm.receipt;
                                R1.trans_id = Sm.trans_id;
                                R1.tran_date = Sm.tran_date;
                                R1.pay_mode = Sm.pay_mode;
                                // Match is exact and case-sensitive; Cheque and DD fill the same
                                // four fields with different labels, e.g. cheque_no 123 becomes
                                // "Cheque No : 123".
                                if (Sm.pay_mode == "Cheque")
                                {
                                    R1.isvis = true;
                                    R1.cheque_no =  "Cheque No : " + Sm.cheque_no;
                                    R1.cheque_date = "Cheque Date : " + Sm.cheque_date;
                                    R1.bank =  "Bank Name : " + Sm.bank;
                                    R1.bank_branch =  "Bank Branch : " + Sm.bank_branch;
                                }
                                else if (Sm.pay_mode == "DD")
                                {
                                    R1.isvis = true;
                                    R1.cheque_no =  "DD No. : " + Sm.cheque_no;
                                    R1.cheque_date = "DD Date : " + Sm.cheque_date;
                                    R1.bank = "Bank Name : " + Sm.bank;
                                    R1.bank_branch = "Bank Branch : " + Sm.bank_branch;
                                }
                                else
                                {
                                    // Other modes hide the bank block and leave those fields
                                    // unset.
                                    R1.isvis = false;
                                }
                                R1.pay_status = "Payment Status: "+ Sm.pay_status;
                                // Only the exact text "Pending" gets red; any other status,
                                // including null, gets green.
                                if (Sm.pay_status == "Pending")
                                {
                                    R1.bckClr = Color.FromHex("#CA314E");
                                }
                                else
                                {
                                    R1.bckClr= Color.FromHex("#00A65A");
                                }
                                studTransMaster.Add(R1);
                            }
                            foreach (var StudTransChi in fee.studTransChild)
                            {
                                studTransChild.Add(StudTransChi);
                            }
                            // Loader is hidden and the list shown only after the master and child
                            // records are collected.
                            ActLayout.IsVisible = false;
                            MainLayout.IsVisible = true;
                            MainList.ItemsSource = studTransMaster;
                        }
                    }
                }
                else
                {
                    await DisplayAlert("Notification", "No Internet", "OK");
                    Navigation.RemovePage(this);
                }
            }
            catch (Exception)
            {
                // Any failure, including a null studTransMaster or studTransChild list in the
                // response, ends here.
                await DisplayAlert("Notification", "No Data !!!", "OK");
                Navigation.RemovePage(this);
            }
        }

        /// <summary>
        /// Tap handler for a row's Frame: expects the Frame two parents below the ListView and a
        /// Grid content whose second child is the detail Frame.
        /// </summary>
        private void Minus_Tab(object sender, EventArgs e)
        {
            var grid = ((Frame)sender).BindingContext;
            var item = grid as TelriLia.Classes.DATA.Fees.StudTransMaster;
            // Convert.ToInt32 throws on a non-numeric trans_id, and nothing here catches it.
            int tid = Convert.ToInt32(item.trans_id);

            // Case-insensitive match; a child with a null trans_id throws.
            var ch = studTransChild.Where(x => x.trans_id.ToLower().Equals(item.trans_id.ToLower())).ToList();

            studTransChild1.Clear();
            var obList = new ObservableCollection<TelriLia.Classes.DATA.Fees.StudTransChild>();
            foreach (var Sm in ch)
            {
                obList.Add(Sm);
            }
            var frm = (Frame)sender;

            ListView lv =(ListView) frm.Parent.Parent;

            var items_lv = lv.ItemsSource;
            var enum_lv = items_lv.GetEnumerator();

            View lc = frm.Content;
            if (lc.GetType() == typeof(Grid))
            {
                var grid1 = (Grid)lc;

                var Detail_frm = grid1.Children[1];
                if (Detail_frm.GetType() == typeof(Frame))
                {
                    var frm1 = (Frame)Detail_frm;
                    var count_ = obList.Count;
                    // Toggles the detail frame; on opening, height is 20 per child row, e.g. 3
                    // rows give 60.
                    if (frm1.IsVisible == true)
                    {
                        frm1.IsVisible = false;
                    }
                    else
                    {
                        frm1.IsVisible = true;
                        frm1.HeightRequest = count_ * 20;
                    }

                    View type = frm1.Content;
                    if (type.GetType() == typeof(ListView))
                    {
                        ListView lv1 = (ListView)type;
                        var item_lv = lv1.SelectedItem;
                        Element parent = type.Parent;

                        lv1.IsVisible = true;

                        // A new list is assigned on every tap, so the child rows reflect the
                        // current filter.
                        lv1.ItemsSource = obList;
                    }

                }
            }
        }

    }
}
