/*
 * Lists the accounts stored in the local Sql_Accounts table inside a popup and lets the user
 * switch the active login to one of them. When the page appears it loads every stored account into
 * dt behind a loading popup. If there are none, or the read fails, it sends the user to the Login
 * page instead. Selecting an account copies that account's row over the Student_login row with key
 * 1. CloseAllPopup("force") then rereads that row and installs the student or teacher main page
 * according to its LoginType. The NAV string given to the constructor decides whether closing the
 * popup is allowed and what the button handler does.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SQLite;
using XamarinForms.SQLite;
using TelriLia.Classes.DATA;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Extensions;
using System.Threading.Tasks;


namespace TelriLia
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class manage_account : PopupPage
	{
        /// <summary>
        /// Obtained once from the platform's ISQLite service and shared by every handler; all reads
        /// and writes of Sql_Accounts and Student_login go through this connection.
        /// </summary>
        private readonly SQLiteConnection _sqLiteConnection;
        /// <summary>
        /// Backing list for ListView1; ContentPage_Appearing appends one entry per stored account
        /// and then assigns the list as the ItemsSource.
        /// </summary>
        public ObservableCollection<Accounts> dt { get; set; }

        /// <summary>
        /// Compared against "Main_Login" and "set_Main"; any other value follows the default
        /// branches in CloseAllPopup and ListView1_ItemSelected.
        /// </summary>
        public string NAV;
        public manage_account (string nav)
		{
			InitializeComponent ();
            // Taken right after InitializeComponent, so the connection exists before Appearing or
            // any tap handler reads the database.
            _sqLiteConnection = DependencyService.Get<XamarinForms.SQLite.SQLite.ISQLite>().GetConnection();
            dt = new ObservableCollection<Accounts>
            {

            };
            NAV = nav;
        }

       

        async private void ContentPage_Appearing(object sender, EventArgs e)
        {

            LoadingPopupPage loadingPage = new LoadingPopupPage();
            await Navigation.PushPopupAsync(loadingPage, true);

         
            // Waits 800 ms with the loading popup already shown before the database is read.
            await Task.Delay(800);

            try
            {
                // Reads the whole Sql_Accounts table into memory; the Any check below separates
                // the empty case from the case with accounts to list.
                var accounts = (from c in _sqLiteConnection.Table<Sql_Accounts>() select c).ToList();
                if (accounts.Any())
                {
                    foreach (var item in accounts)
                    {
                        Accounts account = new Accounts();
                        account.Full_Name = item.Full_Name;
                        account.gov_Id = item.gov_Id;
                        // The factory builds a fresh MemoryStream over the stored bytes each time
                        // the image is loaded, so the image can be decoded again after an earlier
                        // stream has been consumed. Since C# 5 the foreach variable is new on each
                        // iteration, so each lambda keeps its own row's bytes.
                        account.img_src = ImageSource.FromStream(() => {
                            return new System.IO.MemoryStream(item.DBytes);
                        });
                        dt.Add(account);
                    }

                   

                    // The loading popup is removed and main is shown only after the list is bound.
                    ListView1.ItemsSource = dt;
                    await Navigation.RemovePopupPageAsync(loadingPage);
                    main.IsVisible = true;


                }
                else
                {
                    await Navigation.RemovePopupPageAsync(loadingPage);
                    await DisplayAlert("Notification", "No Accounts To Display", "OK");

                    // With no accounts there is nothing to choose, so the app root is replaced by
                    // Login inside a NavigationPage whose bar is hidden.
                    var page1 = new NavigationPage(new Login());
                    NavigationPage.SetHasNavigationBar(page1.CurrentPage, false);
                    App.Current.MainPage = page1;

                }

                    
            }
            catch (Exception)
            {
                // Any exception while reading or converting rows is handled the same way as an
                // empty table.
                await Navigation.RemovePopupPageAsync(loadingPage);
                await DisplayAlert("Notification", "No Accounts To Display", "OK");

                var page1 = new NavigationPage(new Login());
                NavigationPage.SetHasNavigationBar(page1.CurrentPage, false);
                App.Current.MainPage = page1;
            }
        }

        

        void OnCloseButtonTapped(object sender, EventArgs e)
        {
            // "No" matches neither "yes" nor "force", so the outcome depends on NAV. When NAV is
            // "Main_Login" an alert is shown; otherwise the main page is rebuilt.
            CloseAllPopup("No");
        }


        /// <summary>
        /// Mode "yes" only dismisses popups, and "force" always rebuilds the main page. Any other
        /// mode refuses to close when NAV is "Main_Login" and otherwise acts like "force". Row 1 of
        /// Student_login is read first in every mode, so the login-type choice sees whatever
        /// ListView1_ItemSelected has just written.
        /// </summary>
        async void  CloseAllPopup(string mode)
        {
            Student_login model = _sqLiteConnection.Get<Student_login>(1);
            if(mode== "yes")
            {
              
                Navigation.PopAllPopupAsync(true);
            }
            else if (mode == "force")
            {
         
                // LoginType "1" picks MainPage; every other value, including null, picks
                // Teacher.MainPage_Tech.
                if (model.LoginType =="1") 
                {
                    App.Current.MainPage = new MainPage();
                    Navigation.PopAllPopupAsync(true);
                }
                else
                {
                    App.Current.MainPage = new Teacher.MainPage_Tech();
                    Navigation.PopAllPopupAsync(true);
                }
                
                   
                   
            }
            else if (NAV == "Main_Login")
            {
               
                await DisplayAlert("Notification", "Please Choose  Account Or Log In to New Account", "OK");
            }
            else
            {
                
                if (model.LoginType == "1")
                {
                    App.Current.MainPage = new MainPage();
                    Navigation.PopAllPopupAsync(true);
                }
                else
                {
                    App.Current.MainPage = new Teacher.MainPage_Tech();
                    Navigation.PopAllPopupAsync(true);
                }
                    
            }

        }


        /// <summary>
        /// Returning true marks the hardware back press as handled, so the default back navigation
        /// does not run and the popup stays until a handler closes it.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {

            base.OnBackButtonPressed();

            return true;

        }
      

        async void ListView1_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // ItemSelected also fires with a null item when the selection is cleared, and that
            // case is ignored.
            if (e.SelectedItem == null) return;
            LoadingPopupPage loadingPage = null;
            try
            {
                if (NAV == "set_Main")
                {
                    loadingPage = new LoadingPopupPage();
                    await Navigation.PushPopupAsync(loadingPage, true);

                    var person = (Accounts)e.SelectedItem;
                    Student_login model1 = _sqLiteConnection.Get<Student_login>(1);
                    // Picking the account already stored in row 1 would change nothing, so the
                    // user is asked to choose a different one.
                    if (model1.gov_Id == person.gov_Id)
                    {
                        await DisplayAlert("Notification", "You Have Already logged in With This Account !!! Please Choose Another Account", "OK");
                        Navigation.RemovePopupPageAsync(loadingPage);
                        return;

                    }






                    // Loads all Sql_Accounts rows and filters them in memory by the selected
                    // gov_Id.
                    var result = (from c in _sqLiteConnection.Table<Sql_Accounts>().ToList() where c.gov_Id == person.gov_Id select c);
                    if (result.Any())
                    {
                        foreach (var item in result)
                        {
                            if(model1.LoginType =="1")
                            {
                                // ID = 1 makes this an update of the same row that
                                // Get<Student_login>(1) reads, not a new record. Each field is
                                // copied from the chosen account. If two rows share a gov_Id, the
                                // last one in table order is what remains stored.
                                _sqLiteConnection.Update(new Student_login()
                                {
                                    ID = 1,
                                    gov_Id = item.gov_Id,
                                    LoginType = item.LoginType,
                                    form_id = item.form_id,
                                    form_name = item.form_name,
                                    user_id = item.user_id,
                                    password = item.password,
                                    user_name = item.user_name,
                                    INS_ID = item.INS_ID,
                                    Full_Name = item.Full_Name,
                                    Email = item.Email,
                                    classes = item.classes,
                                    Div = item.Div,
                                    DOB = item.DOB,
                                    Gender = item.Gender,
                                    GR = item.GR,
                                    Roll = item.Roll,
                                    photo_path = item.photo_path,
                                    DBytes = item.DBytes

                                });
                            }
                            else
                            {
                                _sqLiteConnection.Update(new Student_login()
                                {
                                    ID = 1,
                                    gov_Id = item.gov_Id,
                                    LoginType = item.LoginType,
                                    form_id = item.form_id,
                                    form_name = item.form_name,
                                    user_id = item.user_id,
                                    password = item.password,
                                    user_name = item.user_name,
                                    INS_ID = item.INS_ID,
                                    Full_Name = item.Full_Name,
                                    Email = item.Email,
                                    classes = item.classes,
                                    Div = item.Div,
                                    DOB = item.DOB,
                                    Gender = item.Gender,
                                    GR = item.GR,
                                    Roll = item.Roll,
                                    photo_path = item.photo_path,
                                    DBytes = item.DBytes

                                });
                            }
                           

                          
                        }

                    
                        Navigation.RemovePopupPageAsync(loadingPage);
                        // The update has to run before this call, because CloseAllPopup rereads
                        // row 1. An account with LoginType "1" then opens MainPage, and any other
                        // value opens Teacher.MainPage_Tech.
                        CloseAllPopup("force");
                        return;
                    }
           
                }
                else
                {
                    // Used for every NAV other than "set_Main", this branch runs the same
                    // duplicate check, row update and page switch as the branch above.
                    loadingPage = new LoadingPopupPage();
                    await Navigation.PushPopupAsync(loadingPage, true);

                    var person = (Accounts)e.SelectedItem;
                    Student_login model1 = _sqLiteConnection.Get<Student_login>(1);

                    if (model1.gov_Id == person.gov_Id)
                    {
                        await DisplayAlert("Notification", "You Have Already logged in With This Account !!! Please Choose Another Account", "OK");
                        Navigation.RemovePopupPageAsync(loadingPage);
                        return;
                    }

                    var result = (from c in _sqLiteConnection.Table<Sql_Accounts>().ToList() where c.gov_Id == person.gov_Id select c);
                    if (result.Any())
                    {
                        foreach (var item in result)
                        {
                            if (model1.LoginType == "1")
                            {
                                _sqLiteConnection.Update(new Student_login()
                                {
                                    ID = 1,
                                    gov_Id = item.gov_Id,
                                    LoginType = item.LoginType,
                                    form_id = item.form_id,
                                    form_name = item.form_name,
                                    user_id = item.user_id,
                                    password = item.password,
                                    user_name = item.user_name,
                                    INS_ID = item.INS_ID,
                                    Full_Name = item.Full_Name,
                                    Email = item.Email,
                                    classes = item.classes,
                                    Div = item.Div,
                                    DOB = item.DOB,
                                    Gender = item.Gender,
                                    GR = item.GR,
                                    Roll = item.Roll,
                                    photo_path = item.photo_path,
                                    DBytes = item.DBytes

                                });
                            }
                            else
                            {
                                _sqLiteConnection.Update(new Student_login()
                                {
                                    ID = 1,
                                    gov_Id = item.gov_Id,
                                    LoginType = item.LoginType,
                                    form_id = item.form_id,
                                    form_name = item.form_name,
                                    user_id = item.user_id,
                                    password = item.password,
                                    user_name = item.user_name,
                                    INS_ID = item.INS_ID,
                                    Full_Name = item.Full_Name,
                                    Email = item.Email,
                                    classes = item.classes,
                                    Div = item.Div,
                                    DOB = item.DOB,
                                    Gender = item.Gender,
                                    GR = item.GR,
                                    Roll = item.Roll,
                                    photo_path = item.photo_path,
                                    DBytes = item.DBytes

                                });
                            }


                        }


                        Navigation.RemovePopupPageAsync(loadingPage);
                        CloseAllPopup("force");

                    }
                   
                }


            }
            catch
            {
                // Exceptions from the database calls or from the cast to Accounts end here; the
                // user is asked to try again and the list stays open.
                await Navigation.RemovePopupPageAsync(loadingPage);
                await DisplayAlert("Notification", "Please Try Again", "OK");
            }    

        }

        async void Button_Clicked(object sender, EventArgs e)
        {
            // Hides the account list before the popup is closed or replaced.
            main.IsVisible = false;

            if (NAV == "Main_Login")
            {
                // From the login flow, mode "yes" only dismisses the popups, and the root then
                // becomes a Login page without a navigation bar.
                CloseAllPopup("yes");

                var page = new NavigationPage(new Login());
                NavigationPage.SetHasNavigationBar(page.CurrentPage, false);
                App.Current.MainPage = page;
            }
            else
            {

                // NAV is not "Main_Login" here, so mode "No" rebuilds the student or teacher main
                // page and pops all popups. A loginPopupPage is then pushed on top.
                CloseAllPopup("No");

                if (NAV == "Main_Login")
                {
                    await Navigation.PushPopupAsync(new loginPopupPage("Not"), true);

                }
                else
                {
                    await Navigation.PushPopupAsync(new loginPopupPage("Not"), true);
                }
            }
        }
    }
}
