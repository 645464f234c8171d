/*
 * Loads the signed-in student's profile into this page. It first reads the stored login row with
 * key 1 from the local SQLite database and shows its picture. When the device is online it fetches
 * the profile from the server, fills the labels and mirrors the data into the local profile and
 * academic tables. When offline it fills the same labels from those tables. Each route that finds
 * data hides the loading indicator and then runs the scale animations one after another. An
 * exception from the main block, or finding no stored profile while offline, ends in a "No Data"
 * alert and the page's removal from the navigation stack.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using TelriLia.Classes.DATA;
using Newtonsoft.Json;
using Plugin.Connectivity;
using SQLite;
using Xamarin.Forms;
using XamarinForms.SQLite.SQLite;
using XamarinForms.SQLite;

// ReSharper disable once CheckNamespace
namespace TelriLia
{
    public partial class Profile
    {
        /// <summary>
        /// Obtained once in the constructor from the platform's ISQLite service; every local read,
        /// update, insert and delete in the appearing handler goes through this one connection.
        /// </summary>
        private readonly SQLiteConnection _sqLiteConnection;

        public Profile()
        {
            InitializeComponent();
            _sqLiteConnection = DependencyService.Get<ISQLite>().GetConnection();
            dt = new ObservableCollection<ProfileData>();
            dt1 = new ObservableCollection<StudentAcademicDetail>();
        }



        public ObservableCollection<ProfileData> dt { get; set; }
        /// <summary>
        /// Holds the academic records from the latest server response. It is both the list view's
        /// item source and the input that is copied into the local academic table.
        /// </summary>
        public ObservableCollection<StudentAcademicDetail> dt1 { get; set; }

        /// <summary>
        /// Because this handler is async void, nothing awaits it. The outer try/catch turns a
        /// failure in the main block into the alert at the end instead of letting it escape.
        /// </summary>
        public async void Profile_OnAppearing(object sender, EventArgs e)
        {
            // Set to 1 only by the outer catch. The alert and page removal then run after the
            // try/catch, based on this flag.
            var i = 0;
            try
            {
                // sqlite-net's Get throws when no row has primary key 1, so a missing login goes
                // to the outer catch and the No Data alert.
                var data = _sqLiteConnection.Get<Student_login>(1);
                try
                {
                    // ImageSource.FromStream takes a factory, so a fresh MemoryStream over the
                    // stored bytes is created whenever the image loads. Anything thrown inside
                    // this inner try is swallowed by the empty catch, so a bad picture does not
                    // stop the profile from loading.
                    var retSource = ImageSource.FromStream(() => new MemoryStream(data.DBytes));
                    await Task.Delay(100);
                    UserPic.Source = retSource;
                }
                catch (Exception)
                {
                }
                // ReSharper disable once InvertIf
                if ((CrossConnectivity.Current.IsConnected ? "Connected" : "No Connection") == "Connected")
                {
                    // Online route. It is taken only when the connectivity plugin reports a
                    // connection, and it ends with a return, so the offline block below runs only
                    // without a connection. Example URL: for user_id 42 it is App.Server +
                    // "/Sample_API/api/student?studid=42".
                    var url = new Uri(App.Server + "/Sample_API/api/student?studid=" +
                                      data.user_id);
                    // GetStringAsync throws on a network failure or a non-success status. That
                    // goes straight to the outer catch and the No Data alert; it does not fall
                    // back to the locally stored profile.
                    using (var client = new HttpClient())
                    {
                        var content = await client.GetStringAsync(url);
                        // A JSON null here gives a null array, and the foreach below then throws
                        // into the outer catch. An empty array skips the loop but still reaches
                        // the header fields and the animations.
                        var posts = JsonConvert.DeserializeObject<ProfileData[]>(content);
                        foreach (var x in posts)
                        {
                            // Every element writes the same labels, so when the server returns
                            // several profiles the last one is what stays on screen.
                            UserName.Text = x.fname + " " + x.mname + " " + x.lname;
                            // Online, the ID label comes from the login row's gov_Id. The offline
                            // route shows the stored studid instead, so this label can differ
                            // between the two routes.
                            Std_Id.Text = data.gov_Id;
                            AYID.Text = x.currentAcademic;
                            Fname.Text = x.fname;
                            Mname.Text = x.mname;
                            Lname.Text = x.lname;
                            DOB.Text = x.dob;
                            Gender.Text = x.gender;
                            // Any value other than exactly "Male", including null or a different
                            // case, switches the image to girl.png. Nothing in this handler sets
                            // it back.
                            if (Gender.Text != "Male")
                                Gen_IMG.Source = "girl.png";
                            FatherName.Text = x.fatherfname;
                            MotherName.Text = x.motherfname;
                            Parent_Email.Text = x.parentemail;
                            Parent_No.Text = x.parentmob;
                            Mob.Text = x.studmob;
                            email.Text = x.studemail;
                            // The country is a fixed string. It is not part of the stored profile,
                            // and the offline route sets it the same way.
                            country.Text = "India";
                            state.Text = x.state;
                            city.Text = x.city;
                            pin.Text = x.pincode;
                            address.Text = x.address1;
                            caste.Text =
                                x.caste;
                            category.Text = x.category;
                            blood.Text = x.studbloodgrp;

                            // Cleared for each profile so that dt1, and the academic table written
                            // from it, hold only this profile's records. A null studAcademicArray
                            // throws into the outer catch.
                            dt1.Clear();
                            foreach (var c in x.studAcademicArray)
                            {
                                dt1.Add(c);
                            }

                            // Loads the whole local profile table and filters it in memory below.
                            // The three branches reduce to one rule: update the rows that match
                            // this user_id, otherwise insert a new row.
                            var xx = _sqLiteConnection.Table<Student_Profile>().ToList();

                            if (xx.Any())
                            {
                                // This is a deferred query over the in-memory list, so Any and the
                                // foreach each re-run the filter. The list does not change in
                                // between, so both see the same IDs.
                                var q =
                                    xx.Where(c => c.user_id == data.user_id)
                                        .Select(c => c.ID);
                                if (q.Any())
                                {
                                    foreach (var q1 in q)
                                    {
                                        // Update writes every column of the row whose ID is q1. If
                                        // several stored rows share this user_id, each one
                                        // receives the same server values.
                                        _sqLiteConnection.Update(
                                            new Student_Profile
                                            {
                                                ID = q1,
                                                fname = x.fname,
                                                lname = x.lname,
                                                mname = x.mname,
                                                studid = x.studid,
                                                currentAcademic = x.currentAcademic,
                                                dob = x.dob,
                                                gender = x.gender,
                                                fatherfname = x.fatherfname,
                                                motherfname = x.motherfname,
                                                parentemail = x.parentemail,
                                                parentmob = x.parentmob,
                                                studmob = x.studmob,
                                                studemail = x.studemail,
                                                state = x.state,
                                                city = x.city,
                                                pincode = x.pincode,
                                                address1 = x.address1,
                                                caste = x.caste,
                                                category = x.category,
                                                studbloodgrp = x.studbloodgrp,
                                                user_id = data.user_id
                                            });
                                    }
                                }
                                else
                                {
                                    // There is no stored row for this user yet. The new row
                                    // carries the login's user_id so the offline route can find it
                                    // later.
                                    _sqLiteConnection.Insert(new Student_Profile
                                    {
                                        fname = x.fname,
                                        lname = x.lname,
                                        mname = x.mname,
                                        studid = x.studid,
                                        currentAcademic = x.currentAcademic,
                                        dob = x.dob,
                                        gender = x.gender,
                                        fatherfname = x.fatherfname,
                                        motherfname = x.motherfname,
                                        parentemail = x.parentemail,
                                        parentmob = x.parentmob,
                                        studmob = x.studmob,
                                        studemail = x.studemail,
                                        state = x.state,
                                        city = x.city,
                                        pincode = x.pincode,
                                        address1 = x.address1,
                                        caste = x.caste,
                                        category = x.category,
                                        studbloodgrp = x.studbloodgrp,
                                        user_id = data.user_id
                                    });
                                }
                            }
                            else
                            {
                                // The table is empty, so the first profile row is inserted, keyed
                                // to the login's user_id like the branch above.
                                _sqLiteConnection.Insert(new Student_Profile
                                {
                                    fname = x.fname,
                                    lname = x.lname,
                                    mname = x.mname,
                                    studid = x.studid,
                                    currentAcademic = x.currentAcademic,
                                    dob = x.dob,
                                    gender = x.gender,
                                    fatherfname = x.fatherfname,
                                    motherfname = x.motherfname,
                                    parentemail = x.parentemail,
                                    parentmob = x.parentmob,
                                    studmob = x.studmob,
                                    studemail = x.studemail,
                                    state = x.state,
                                    city = x.city,
                                    pincode = x.pincode,
                                    address1 = x.address1,
                                    caste = x.caste,
                                    category = x.category,
                                    studbloodgrp = x.studbloodgrp,
                                    user_id = data.user_id
                                });
                            }


                            // The academic rows are replaced rather than merged. All stored rows
                            // for this user are deleted and dt1 is inserted again, so the table
                            // ends up mirroring the server. Example: with 3 stored rows and 2
                            // returned, there are 3 deletes and then 2 inserts.
                            var pq = _sqLiteConnection.Table<StudentAcademicDetailsql>().ToList();
                            if (pq.Any())
                            {
                                var r =
                                    pq.Where(c => c.user_id == data.user_id)
                                        .Select(c => c.ID);
                                if (r.Any())
                                {
                                    foreach (var x1 in r)
                                    {
                                        // Deletes by primary key. The IDs were collected from the
                                        // in-memory list, so deleting does not disturb the
                                        // enumeration.
                                        _sqLiteConnection.Delete<StudentAcademicDetailsql>(x1);
                                    }

                                    // The count is taken once. ElementAt on the
                                    // ObservableCollection reads by index, and dt1 is not changed
                                    // inside the loop.
                                    var count =
                                        dt1.Count;
                                    for (int j = 0; j < count; j++)
                                    {
                                        var d = dt1.ElementAt(j);
                                        // The server model's faceID and tagNo map onto FaceID and
                                        // TagNo in the local model. Every other field keeps its
                                        // name, and user_id ties the row to the login.
                                        _sqLiteConnection.Insert(new StudentAcademicDetailsql
                                        {
                                            academic = d.academic,
                                            class_name = d.class_name,
                                            grno = d.grno,
                                            div_name = d.div_name,
                                            FaceID = d.faceID,
                                            medium_name = d.medium_name,
                                            remark = d.remark,
                                            roll_no = d.roll_no,
                                            subject_name = d.subject_name,
                                            TagNo = d.tagNo,
                                            user_id = data.user_id
                                        });
                                    }
                                }
                                else
                                {
                                    // No stored rows match this user, so there is nothing to
                                    // delete. Only the inserts run, with the same mapping as
                                    // above.
                                    var count =
                                        dt1.Count;
                                    for (int j = 0; j < count; j++)
                                    {
                                        var d = dt1.ElementAt(j);
                                        _sqLiteConnection.Insert(new StudentAcademicDetailsql
                                        {
                                            academic = d.academic,
                                            class_name = d.class_name,
                                            grno = d.grno,
                                            div_name = d.div_name,
                                            FaceID = d.faceID,
                                            medium_name = d.medium_name,
                                            remark = d.remark,
                                            roll_no = d.roll_no,
                                            subject_name = d.subject_name,
                                            TagNo = d.tagNo,
                                            user_id = data.user_id
                                        });
                                    }
                                }
                            }
                            else
                            {
                                // The academic table is empty, so the server records are inserted
                                // directly.
                                var count =
                                    dt1.Count;
                                for (int j = 0; j < count; j++)
                                {
                                    var d = dt1.ElementAt(j);
                                    _sqLiteConnection.Insert(new StudentAcademicDetailsql
                                    {
                                        academic = d.academic,
                                        class_name = d.class_name,
                                        grno = d.grno,
                                        div_name = d.div_name,
                                        FaceID = d.faceID,
                                        medium_name = d.medium_name,
                                        remark = d.remark,
                                        roll_no = d.roll_no,
                                        subject_name = d.subject_name,
                                        TagNo = d.tagNo,
                                        user_id = data.user_id
                                    });
                                }
                            }
                            // The same collection is assigned on every pass of the outer loop.
                            // Later changes to dt1 reach the list through its collection
                            // notifications.
                            ListView1.ItemsSource = dt1;
                        }
                        // ReSharper disable once UnusedVariable
                        var r4 = dt1.LastOrDefault();

                        // The header fields show the first academic record. With none, a blank
                        // default object is used, so the labels get nulls and the roll label reads
                        // just "Roll No : ".
                        var r3 = dt1.FirstOrDefault() ?? new StudentAcademicDetail();

                        RollNo.Text = "Roll No : " + r3.roll_no;
                        Last_Ay.Text = r3.academic;
                        medium.Text = r3.medium_name;
                        class_Name.Text = r3.class_name;
                        div.Text = r3.div_name;
                        roll.Text = r3.roll_no;
                        sub.Text = r3.subject_name;
                        Gr_No.Text = r3.grno;
                    }
                        


                    // The indicator is hidden before the animations start. Each ScaleTo is awaited
                    // in turn, so the ten elements animate one after another, taking about ten
                    // times App.AnimationSpeed in total.
                    Act.IsRunning = false;
                    Act.IsVisible = false;
                    ActLbl.IsVisible = false;
                    await
                        Main.ScaleTo(1, App.AnimationSpeed, Easing.BounceOut);
                    await
                        Gen_IMG.ScaleTo(1, App.AnimationSpeed, Easing.BounceOut);
                    await
                        Main1.ScaleTo(1, App.AnimationSpeed, Easing.SinIn);
                    await
                        Main2.ScaleTo(1, App.AnimationSpeed, Easing.SinIn);
                    await
                        Main3.ScaleTo(1, App.AnimationSpeed, Easing.SinIn);
                    await
                        Main4.ScaleTo(1, App.AnimationSpeed, Easing.SinIn);
                    await
                        AcademicDetail.ScaleTo(1, App.AnimationSpeed, Easing.BounceOut);
                    await
                        BasicDetails.ScaleTo(1, App.AnimationSpeed, Easing.SpringIn);
                    await
                        OtherDetail.ScaleTo(1, App.AnimationSpeed, Easing.BounceOut);
                    await
                        UserPic.ScaleTo(1, App.AnimationSpeed, Easing.BounceIn);
                    // Ends the online route here, so the offline block below never runs after a
                    // successful fetch.
                    return;

                }
                {
                    // Offline route. It reads only what an earlier online visit stored, filtered
                    // by the login's user_id.
                    var xx = _sqLiteConnection.Table<Student_Profile>().ToList();

                    if (xx.Any())
                    {
                        var q =
                            xx.Where(c => c.user_id == data.user_id)
                                .Select(c => c.ID);
                        if (q.Any())
                        {
                            // Normally there is one matching row. With several, the labels are
                            // rewritten and the whole animation sequence runs again for each row,
                            // and the last row stays visible.
                            foreach (var q1 in q)
                            {
                                var de = _sqLiteConnection.Get<Student_Profile>(q1);
                                UserName.Text = de.fname + " " + de.mname + " " + de.lname;
                                // Offline, the ID label shows the stored studid rather than the
                                // login's gov_Id.
                                Std_Id.Text = de.studid;
                                AYID.Text = de.currentAcademic;
                                Fname.Text = de.fname;
                                Mname.Text = de.mname;
                                Lname.Text = de.lname;
                                DOB.Text = de.dob;
                                Gender.Text = de.gender;
                                if (Gender.Text != "Male")
                                    Gen_IMG.Source = "girl.png";
                                FatherName.Text = de.fatherfname;
                                MotherName.Text = de.motherfname;
                                Parent_Email.Text = de.parentemail;
                                Parent_No.Text = de.parentmob;
                                Mob.Text = de.studmob;
                                email.Text = de.studemail;
                                country.Text = "India";
                                state.Text = de.state;
                                city.Text = de.city;
                                pin.Text = de.pincode;
                                address.Text = de.address1;
                                caste.Text = de.caste;
                                category.Text = de.category;
                                blood.Text = de.studbloodgrp;

                                // Loads only this user's academic rows, which the online route
                                // last wrote, and uses the list directly as the item source.
                                var l = _sqLiteConnection.Table<StudentAcademicDetailsql>().Where(c => c.user_id == data.user_id).ToList();
                                ListView1.ItemsSource = l;
                                // Same fallback as the online route: with no academic rows, a
                                // blank object fills the header labels.
                                var r3 = l.FirstOrDefault() ?? new StudentAcademicDetailsql();
                                RollNo.Text = "Roll No : " + r3.roll_no;
                                Last_Ay.Text = r3.academic;
                                medium.Text = r3.medium_name;
                                class_Name.Text = r3.class_name;
                                div.Text = r3.div_name;
                                roll.Text = r3.roll_no;
                                sub.Text = r3.subject_name;
                                Gr_No.Text = r3.grno;



                                Act.IsRunning = false;
                                Act.IsVisible = false;
                                ActLbl.IsVisible = false;
                                await
                                    Main.ScaleTo(1, App.AnimationSpeed, Easing.BounceOut);
                                await
                                    Gen_IMG.ScaleTo(1, App.AnimationSpeed, Easing.BounceOut);
                                await
                                    Main1.ScaleTo(1, App.AnimationSpeed, Easing.SinIn);
                                await
                                    Main2.ScaleTo(1, App.AnimationSpeed, Easing.SinIn);
                                await
                                    Main3.ScaleTo(1, App.AnimationSpeed, Easing.SinIn);
                                await
                                    Main4.ScaleTo(1, App.AnimationSpeed, Easing.SinIn);
                                await
                                    AcademicDetail.ScaleTo(1, App.AnimationSpeed, Easing.BounceOut);
                                await
                                    BasicDetails.ScaleTo(1, App.AnimationSpeed, Easing.SpringIn);
                                await
                                    OtherDetail.ScaleTo(1, App.AnimationSpeed, Easing.BounceOut);
                                await
                                    UserPic.ScaleTo(1, App.AnimationSpeed, Easing.BounceIn);

                            }
                        }
                        else
                        {
                            // The profile table has rows but none belong to this user. The
                            // indicator is stopped, the alert is awaited, and then the page is
                            // removed.
                            Act.IsRunning = false;
                            Act.IsVisible = false;
                            ActLbl.IsVisible = false;
                            await
                                DisplayAlert("Notification", "No Data !!!", "OK");
                            Navigation.RemovePage(this);
                        }
                    }
                    else
                    {
                        // Nothing has ever been stored offline, so this ends the same way as a
                        // missing user row.
                        Act.IsRunning = false;
                        Act.IsVisible = false;
                        ActLbl.IsVisible = false;
                        await
                            DisplayAlert("Notification", "No Data !!!", "OK");
                        Navigation.RemovePage(this);
                    }

                }
            }
            catch (Exception)
            {
                // Every exception from the main block lands here, including a missing login row, a
                // network or JSON failure and database errors. Only the flag is set; the user is
                // told below.
                i = 1;
            }
            // The alert is awaited before RemovePage, so the page stays until the user taps OK.
            if (i == 1)
            {
                Act.IsRunning = false;
                Act.IsVisible = false;
                ActLbl.IsVisible = false;
                await
                    DisplayAlert("Notification", "No Data !!!", "OK");
                Navigation.RemovePage(this);
            }
        }

        private void item(object sender, SelectedItemChangedEventArgs e)
        {
        }
    }
}
