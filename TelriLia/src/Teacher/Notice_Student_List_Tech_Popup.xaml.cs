/*
 * Lets a teacher pick students for a notice, keeping the picks in a local SQLite table. Each time
 * the popup appears, that table is emptied and students matching the given ID are fetched from the
 * server and listed unselected. Tapping a row's image toggles a tick and inserts or deletes that
 * student's row in the table, which stays the only record of the choices. Both close paths read
 * the same table and ask for confirmation when it is empty before popping all popups.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net.Http;
using TelriLia.Classes.DATA.TeacherData.Notice;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Rg.Plugins.Popup.Extensions;
using SQLite;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XamarinForms.SQLite;

namespace TelriLia.Teacher
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Notice_Student_List_Tech_Popup
    {
        /// <summary>
        /// Search text passed in by the caller, trimmed and sent as the "sid" query value when
        /// students are fetched.
        /// </summary>
        private string STUDENT_ID;

        public Notice_Student_List_Tech_Popup(string student_id)
        {
            InitializeComponent();
            
            dt_st=new ObservableCollection<Student_list>();
            _sqLiteConnection = DependencyService.Get<XamarinForms.SQLite.SQLite.ISQLite>().GetConnection();
            STUDENT_ID = student_id;
        }
        private readonly SQLiteConnection _sqLiteConnection;
        

        /// <summary>
        /// Backing list for the ListView. It is filled only in PopupPage_Appearing and never
        /// cleared there, so each appearance appends the fetched students.
        /// </summary>
        public ObservableCollection<Student_list> dt_st { get; set; }



        /// <summary>
        /// The tick image's file name is the selection state. A "done_tick.png" source means
        /// selected, so a tap deselects; any other file means unselected, so a tap selects.
        /// </summary>
        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            Image img = (Image) sender;
            var parent_data = img.BindingContext;

            try
            {
                // If the source is not a FileImageSource, this cast throws and the outer catch
                // treats the tap as a selection.
                if (((FileImageSource) img.Source).File == "done_tick.png")
                {
                    var data = (Student_list) parent_data;

                    data.is_To_Send = false;
                    // The string converts implicitly to a file source with an empty name, so the
                    // next tap passes the cast and takes the select branch.
                    img.Source = (ImageSource) "";

                    //sqlite
                    try
                    {
                        // Deletes every row for this student, so duplicate rows left by repeated
                        // inserts are removed together. Delete failures are swallowed, and the
                        // tick is already cleared by then.
                        var delete_id = _sqLiteConnection.Table<Sql_Notice_Student_list>().ToList()
                            .Where(c => c.Student_id == data.studid).Select(c => c.ID).ToList();

                        foreach (var item in delete_id)
                        {
                            _sqLiteConnection.Delete<Sql_Notice_Student_list>(item);
                        }
                    }
                    catch (Exception)
                    {
                    }
                    //sqlite
                }
                else
                {
                    var data = (Student_list) parent_data;
                    data.is_To_Send = true;
                    img.Source = ImageSource.FromFile("done_tick.png");

                    //sqlite
                    _sqLiteConnection.Insert(new Sql_Notice_Student_list()
                    {
                        Student_id = data.studid,
                        name = data.name
                    });

                    //sqlite
                }
            }
            catch (Exception)
            {
                // Reached when the cast or the SQLite insert above throws. It repeats the select
                // path, so a failed insert is tried once more.
                var data = (Student_list) parent_data;

                data.is_To_Send = true;
                img.Source = ImageSource.FromFile("done_tick.png");

                //sqlite
                _sqLiteConnection.Insert(new Sql_Notice_Student_list()
                {
                    Student_id = data.studid,
                    name = data.name
                });
                //sqlite
            }
        }

        /// <summary>
        /// Dropping and recreating the table on each appearance makes the selection start empty
        /// every time the popup opens.
        /// </summary>
        private async void PopupPage_Appearing(object sender, EventArgs e)
        {
            // sqlite

            _sqLiteConnection.DropTable<Sql_Notice_Student_list>();
            _sqLiteConnection.CreateTable<Sql_Notice_Student_list>();

            //sqlite

            try
            {
                // internet connectivity
                var networkStatus = CrossConnectivity.Current.IsConnected ? "Connected" : "No Connection";

                // Deserialize your data here from JSON to object
                if (networkStatus == "Connected")
                {
                    // Reads the login row with primary key 1 for INS_ID. If that row is missing,
                    // Get throws and the outer catch shows the invalid-ID alert and closes the
                    // popup.
                    var get_user_id = _sqLiteConnection.Get<Student_login>(1);
                    var uri =
                        new Uri(App.Server + "/Quasarex_API/api/master/?ddID=SearchResult" +
                                "&sid=" + STUDENT_ID.Trim() + "&did=" + get_user_id.INS_ID);

                    using (var client = new HttpClient())
                    {
                        var response = await client.GetStringAsync(uri);

                        // Only name and studid are copied from each result. Every entry starts
                        // unselected with an empty image, matching the freshly emptied table.
                        var data = JsonConvert.DeserializeObject<Student_list[]>(response);
                    

                        foreach (var c in data)
                        {
                            var data_list = new Student_list();

                            data_list.img = (ImageSource) "";
                            data_list.is_To_Send = false;
                            data_list.name = c.name;
                            data_list.studid = c.studid;

                            dt_st.Add(data_list);
                        }

                        lv.ItemsSource = dt_st;
                        Name_Lbl_Stack.IsVisible = true;
                        await Name_Lbl_Stack.ScaleTo(1, App.AnimationSpeed, Easing.BounceIn);

                        Act.IsRunning = false;
                        Act.IsVisible = false;
                        ActLbl.IsVisible = false;
                    }
                }
                else
                {
                    Act.IsRunning = false;
                    Act.IsVisible = false;
                    ActLbl.IsVisible = false;
                    await DisplayAlert("Notification", "No Internet", "OK");
                }
            }
            catch (Exception)
            {
                // Any failure lands here, including network, JSON and SQLite errors, not only a
                // bad ID.
                await DisplayAlert("Notification", "Please Enter Valid Name/Student ID", "OK");
                Act.IsRunning = false;
                Act.IsVisible = false;
                ActLbl.IsVisible = false;
                await Navigation.PopAllPopupAsync();
            }

        }

        /// <summary>
        /// An empty selection table means no student was ticked, so the user must confirm before
        /// leaving; otherwise the popup closes at once.
        /// </summary>
        private async void OnCloseButtonTapped(object sender, EventArgs e)
        {
            var selected = _sqLiteConnection.Table<Sql_Notice_Student_list>().ToList();

            if (selected.Any())
            {
                CloseAllPopup();
            }
            else
            {
                if (await DisplayAlert("Notification", "No Student Is Selected Do You Want To Leave This Page ?", "OK",
                    "Cancel"))
                {
                    CloseAllPopup();
                }
            }
        }
        private async void CloseAllPopup()
        {
            await Navigation.PopAllPopupAsync();
        }
        /// <summary>
        /// Returning true marks the hardware back press as handled.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            base.OnBackButtonPressed();
            return true;

        }

        /// <summary>
        /// Same check as OnCloseButtonTapped, applied to the page's button.
        /// </summary>
        private async void Button_Clicked(object sender, EventArgs e)
        {
            var selected = _sqLiteConnection.Table<Sql_Notice_Student_list>().ToList();

            if (selected.Any())
            {
                CloseAllPopup();
            }
            else
            {
                if (await DisplayAlert("Notification", "No Student Is Selected Do You Want To Leave This Page ?", "OK",
                    "Cancel"))
                {
                    CloseAllPopup();
                }
            }
        }

    }
}
