/*
 * Popup that shows one notice's image, using bytes passed in when they are already cached.
 * Otherwise it looks up the cached notice row by ID, downloads the file from its stored URL and
 * writes the bytes back into that row. The next time the image is opened from the notice list, it
 * shows without a network request.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Plugin.Connectivity;
using Rg.Plugins.Popup.Extensions;
using SQLite;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XamarinForms.SQLite;
using Button = Xamarin.Forms.Button;
using Image = Xamarin.Forms.Image;
using Device = Xamarin.Forms.Device;
using Font = Xamarin.Forms.Font;
using Size = Xamarin.Forms.Size;

namespace TelriLia
{
    public partial class Notice_ImgShow
    {
        /// <summary>
        /// Compared case-insensitively against cached noticeid values when the image has to be
        /// downloaded.
        /// </summary>
        public string NOTICE_ID;
        /// <summary>
        /// Null means the image has not been cached yet. Non-null bytes are displayed directly,
        /// with no database or network access.
        /// </summary>
        public byte[] IMGBYTE;
        readonly SQLiteConnection _sqLiteConnection;

        public Notice_ImgShow(string notice_id, byte[] imgByte)
        {
            InitializeComponent();
            _sqLiteConnection = DependencyService.Get<XamarinForms.SQLite.SQLite.ISQLite>().GetConnection();
            NOTICE_ID = notice_id;
            IMGBYTE = imgByte;
            // Loading is deferred to each appearance of the popup rather than done in the
            // constructor.
            Appearing += Notice_ImgShow_Appearing;
        }
        private async void Notice_ImgShow_Appearing(object sender, EventArgs e)
        {
            ActMain.IsVisible = true;
            try
            {
                if (IMGBYTE == null)
                {
                    string net = CrossConnectivity.Current.IsConnected ? "Connected" : "No Connection";
                    if (net == "Connected")
                    {
                        // Loads the whole table and filters in memory. If nothing matches,
                        // ElementAt(0) throws and the outer catch hides the indicators.
                        var dt = _sqLiteConnection.Table<Student_Notice>().ToList().Where(x => x.noticeid.ToLower().Equals(NOTICE_ID.ToLower())).ToList();
                        Student_Notice dt1 = dt.ElementAt(0);
                        string Path1 = dt1.noticefileurl.Substring(2);
                        string ImgName1 = Path1.Substring(Path1.LastIndexOf('/') + 1);
                        using (var client = new HttpClient())
                        {
                            var byt = await client.GetByteArrayAsync(dt1.noticefileurl);
                            // The factory creates a new MemoryStream over the same bytes each time
                            // it is called, so the image can be read more than once.
                            var retSource = ImageSource.FromStream(() => new MemoryStream(byt));

                            await Task.Delay(100);
                            ActMain.IsVisible = false;
                            Act.IsVisible = false;
                            ActLbl.IsVisible = false;
                            ImgStack.IsVisible = true;
                            img.IsVisible = true;

                            img.Source = retSource;
                            // Rewrites the row with the same ID and every field copied from dt1,
                            // adding imgbyte and IsRead, so later taps in the notice list receive
                            // these bytes.
                            _sqLiteConnection.Update(new Student_Notice
                            {
                                ID = dt1.ID,
                                IsRead = true,
                                datetime = dt1.datetime,
                                noticeby = dt1.noticeby,
                                noticedate = dt1.noticedate,
                                noticefileurl = dt1.noticefileurl,
                                noticeid = dt1.noticeid,
                                noticelink = dt1.noticelink,
                                noticetext = dt1.noticetext,
                                noticetitle = dt1.noticetitle,
                                noticetoid = dt1.noticetoid,
                                noticetovalue = dt1.noticetovalue,
                                noticetype = dt1.noticetype,
                                year = dt1.year,
                                noticeSubtyp = dt1.noticeSubtyp,
                                user_id = dt1.user_id,
                                imgbyte = byt
                            });
                        }
                    }
                    else
                    {

                        // Without a connection and without cached bytes nothing can be shown, so
                        // the popup closes itself after the alert.
                        await DisplayAlert("Notification", "No Internet", "OK");
                        ActMain.IsVisible = false;
                        Act.IsVisible = false;
                        ActLbl.IsVisible = false;
                        await Navigation.RemovePopupPageAsync(this);
                    }
                }
                else
                {
                    try
                    {
                        var retSource = ImageSource.FromStream(() => new MemoryStream(IMGBYTE));

                        await Task.Delay(100);
                        ActMain.IsVisible = false;
                        Act.IsVisible = false;
                        ActLbl.IsVisible = false;
                        ImgStack.IsVisible = true;
                        img.IsVisible = true;

                        img.Source = retSource;
                    }
                    catch (Exception)
                    {

                    }

                }

            }

            catch (Exception)
            {
                // Any failure in the download or lookup leaves the image hidden and only turns off
                // the loading indicators, and the popup stays open.
                ActMain.IsVisible = false;
                Act.IsVisible = false;
                ActLbl.IsVisible = false;
            }

        }
    }
}
