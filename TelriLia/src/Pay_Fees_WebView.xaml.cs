/*
 * Shows a payment link in a popup web view, reads the result from the redirect URL's query string,
 * and records the outcome on the server. The constructor copies the fee lists and identifiers into
 * fields, which Browser_Navigated later reads to build its payloads. A navigation counts as a
 * response only when its URL holds both "%20" and "?". A "Success" status posts the gateway
 * details to saveOnlinePay and then, if that call did not return an error text, posts a fee
 * transaction to saveFeeTran. Any other status posts only the gateway details. Each handled
 * response ends with an alert, closing all popups and replacing the main page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Services;
using Rg.Plugins.Popup.Extensions;
using System.Net.Http;
using TelriLia.Classes.DATA.Fees;
using Newtonsoft.Json;
using System.Collections.ObjectModel;

namespace TelriLia
{
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class Pay_Fees_WebView : Rg.Plugins.Popup.Pages.PopupPage
    {
		/// <summary>
		/// Identifiers from the caller, stored as given and read only when the response payloads
		/// are built.
		/// </summary>
		string TRANSAC_DATE, TID, STUD_ID, AYID, CLASS_ID, YEAR;

        /// <summary>
        /// Used only on the success path, to read the Student_login row with key 1.
        /// </summary>
        private readonly SQLite.SQLiteConnection _sqLiteConnection;
        public string LINK;

        /// <summary>
        /// Copies of the caller's fee lists, walked by index on the success path to build one child
        /// transaction per fee and the total amount.
        /// </summary>
        public ObservableCollection<FeeMasterComp> feeMasterComp1 { get; set; }
        public ObservableCollection<FeeMasterNonComp> feeMasterNonComp1 { get; set; }
        /// <summary>
        /// The fields are assigned before Browser.Source is set, so they are already filled when
        /// the navigation handler runs.
        /// </summary>
        public Pay_Fees_WebView (string link, Collection<FeeMasterComp> feeMasterComp, Collection<FeeMasterNonComp> feeMasterNonComp, string trans_date, string tid, string stud_id, string ayid, string class_id, string year)
        {
			InitializeComponent ();

            _sqLiteConnection = Xamarin.Forms.DependencyService.Get<XamarinForms.SQLite.SQLite.ISQLite>().GetConnection();

			TRANSAC_DATE = trans_date;
			TID = tid;
			STUD_ID = stud_id;
			AYID = ayid;
			CLASS_ID = class_id;
			YEAR = year;

			LINK = link;

            feeMasterComp1 = new ObservableCollection<FeeMasterComp>();
            feeMasterNonComp1 = new ObservableCollection<FeeMasterNonComp>();

            foreach (FeeMasterComp c in feeMasterComp)
            {
                feeMasterComp1.Add(c);
            } 
            
            foreach (FeeMasterNonComp nonC in feeMasterNonComp)
            {
                feeMasterNonComp1.Add(nonC);
            }




            // new Uri throws UriFormatException if link is not an absolute URI, so the page cannot
            // be built with such a link.
            Browser.Source = new Uri(link);


		}

		// Close Popup
		private void OnCloseButtonTapped(object sender, EventArgs e)
		{
            CloseAllPopup();
        }

		/// <summary>
		/// Declared async void, so callers continue before the popups finish closing. The argument
		/// true animates the close.
		/// </summary>
		private async void CloseAllPopup()
		{
			await Navigation.PopAllPopupAsync(true);
		}

        /// <summary>
        /// Reformats YEAR from "dd/MM/yyyy-dd/MM/yyyy" into short months and years, for example
        /// "01/04/2023-31/03/2024" becomes "04-23 to 03-24". Any input without a '-', with too few
        /// '/' parts or with a year shorter than four characters throws, and null is returned.
        /// </summary>
        public string get_acc_yr()
        {
            try
            {
                string[] GetAccYr = YEAR.Split('-');
                string[] str_str1 = GetAccYr[0].Split('/');
                string[] str_end1 = GetAccYr[1].Split('/');
                string str_strMonth = str_str1[1];
                string str_strYear = str_str1[2].Substring(2, 2);
                string str_endMonth = str_end1[1];
                string str_endYear = str_end1[2].Substring(2, 2);
                return str_strMonth + "-" + str_strYear + " to " + str_endMonth + "-" + str_endYear + "";
            }
            catch (Exception ex)
            { ex.Message.ToString(); return null; }
        }

        /// <summary>
        /// Returning true marks the hardware back button as handled, so the popup stays open. Only
        /// the close, back and forward buttons leave or move it.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }

        /// <summary>
        /// Runs after each navigation of the web view. URLs that are not gateway responses leave
        /// success false and return without doing anything.
        /// </summary>
        private async void Browser_Navigated(object sender, WebNavigatedEventArgs e)
		{
			string res_date = null, res_order_status = null, res_TrackId = null, res_OrderID = null, res_Failure = null, res_StatusMsg = null, res_BankRefNo = null, res_Paymode = null, res_CardName = null, res_Email = null;
            try
            {
				int Total_Amt = 0;
                var uriReq = e.Url;

				string[] uriArrays = null;
                bool success = false;
                // Removing "%20" deletes encoded spaces from every value, not only from the date.
                // For example, "Transaction%20Successful" becomes "TransactionSuccessful". No
                // other URL decoding is done.
                if (uriReq.Contains("%20") && uriReq.Contains("?"))
				{
					uriReq = uriReq.Replace("%20", "").Trim();
					// Only the text between the first and second '?' is split into key=value pairs
					// on '&'.
					uriArrays = uriReq.Split('?')[1].Split('&');
                    success = true;
                }

				if (success)
				{
						string[] uriSucessArrays = null;
						for (int i = 0; i < uriArrays.Length; i++)
						{
							// Keys are compared exactly and case-sensitively. A value that
							// contains '=' keeps only the part before it, and unknown keys are
							// ignored.
							uriSucessArrays = uriArrays[i].Split('=');
							if (uriSucessArrays[0] == "order_id")
							{
								res_OrderID = uriSucessArrays[1];
							}
							else if (uriSucessArrays[0] == "order_status")
							{
								res_order_status = uriSucessArrays[1];
							}
							else if (uriSucessArrays[0] == "trans_date")
							{
								// Because "%20" was removed, the year and time run together. For
								// example, "05/03/202414:22:10" gives year "2024" and time
								// "14:22:10", so the result is "05-Mar-2024 14:22:10".
								string[] arr = uriSucessArrays[1].Split('/');
								string monthName = getMonthName(arr[1]);

                                string year = arr[2].Substring(0, 4);
                                string time = arr[2].Substring(4);
                                res_date = arr[0] + "-" + monthName + "-" + year + " " + time;
							}
							else if (uriSucessArrays[0] == "tracking_id")
							{
								res_TrackId = uriSucessArrays[1];
							}
							else if (uriSucessArrays[0] == "failure_message")
							{
								res_Failure = uriSucessArrays[1];
							}
							else if (uriSucessArrays[0] == "status_message")
							{
								res_StatusMsg = uriSucessArrays[1];
							}
							else if (uriSucessArrays[0] == "bank_ref_no")
							{
								res_BankRefNo = uriSucessArrays[1];
							}
							else if (uriSucessArrays[0] == "payment_mode")
							{
								res_Paymode = uriSucessArrays[1];
							}
							else if (uriSucessArrays[0] == "card_name")
							{
								res_CardName = uriSucessArrays[1];
							}
							else if (uriSucessArrays[0] == "billing_email")
							{
								res_Email = uriSucessArrays[1];
							}
						}
					// Success Response
					if (uriArrays.Contains("order_status=Success"))
					{

						web_view.IsVisible = false;

						// SQLite-net Get throws when no row with key 1 exists, which sends control
						// to the catch block before anything is posted.
						var ud0 = _sqLiteConnection.Get<XamarinForms.SQLite.Student_login>(1);

						// amount, merchant_id and req_date are sent blank. tran_id and tracking_id
						// both receive the gateway tracking id. A null failure or status message
						// becomes empty in the joined res_msg.
						var upClass = new studOnlinePayDetailClass();
                        upClass.amount = "";
						upClass.bank_ref_no = res_BankRefNo;
						upClass.billing_email = res_Email;
						upClass.card_name = res_CardName;
						upClass.currency = "INR";
						upClass.merchant_id = "";
						upClass.order_id = res_OrderID;
						upClass.payment_mode = res_Paymode;
						upClass.req_date = "";
						upClass.res_date = res_date;
						upClass.res_msg = res_Failure+" "+ res_StatusMsg;
						upClass.status = res_order_status;
						upClass.studid = STUD_ID;
						upClass.tracking_id = res_TrackId;

						DateTime currentTime = DateTime.Now;
						Int64 res_pay = currentTime.Ticks;

						upClass.tran_id = res_TrackId;
						upClass.type = "update";

                            string result = null;
                            dynamic json = new System.Dynamic.ExpandoObject();

                            // App.Server supplies the base address, and the same endpoint logs
                            // both success and failure responses.
                            var url = new Uri(App.Server + "/Quasarex_API/api/onlinepay/saveOnlinePay/");

                            var json2 = JsonConvert.SerializeObject(upClass);

                            using (var client2 = new HttpClient())
                            {
                                // The body is JSON sent with media type "text/json", and the reply
                                // is read as a plain string whatever its HTTP status.
                                var response = client2.PostAsync(url, new StringContent(json2, Encoding.UTF8, "text/json"));
                                result = await (await response).Content.ReadAsStringAsync();
                            }


                        // An error is detected only when the whole body equals one of these two
                        // JSON-quoted strings. Any other body counts as logged and lets the fee
                        // transaction go ahead.
                        if (result == "\"error\"" || result == "\"An error has occurred\"")
                        {
                            await DisplayAlert("Notification", "Error While Maintaining Log !!! Please Try Again", "OK");

                            CloseAllPopup();
                            // Go To Main Page 
                            Application.Current.MainPage = new MainPage();
                        }
                        else
                        {
		 
							#region SAVE_FEE

							int feeMasterCompCount = feeMasterComp1.Count;
							int feeMasterNonCompCount = feeMasterNonComp1.Count;
							List<TelriLia.Classes.DATA.Fees.childTranTypeClass> childTransaction = new List<TelriLia.Classes.DATA.Fees.childTranTypeClass>();
							for (int i = 0; i < feeMasterCompCount; i++)
							{
                                if (feeMasterComp1.Count != 0)
                                {
                                    var feeMaCoObject = feeMasterComp1.ElementAt(i);

                                    TelriLia.Classes.DATA.Fees.childTranTypeClass originalChildArray = new TelriLia.Classes.DATA.Fees.childTranTypeClass();
                                    originalChildArray.amount_paid = feeMaCoObject.amount;

                                    // If an amount cannot be converted to an int, this throws and
                                    // the catch block shows the generic error, after the gateway
                                    // log has already been posted.
                                    int amt = Convert.ToInt32(feeMaCoObject.amount);

                                    // Compulsory and non-compulsory amounts add into one total,
                                    // for example 1000 + 500 gives "1500" in feeSmCo.amount.
                                    Total_Amt = Total_Amt + amt;

                                    originalChildArray.extra1 = "";
                                    originalChildArray.extra2 = "";
                                    originalChildArray.extra3 = "";
                                    originalChildArray.extra4 = "";
                                    originalChildArray.extra5 = "";
                                    originalChildArray.feeid = feeMaCoObject.feeid;
                                    originalChildArray.pay_remark = "";
                                    originalChildArray.pay_type = "Y";
                                    childTransaction.Add(originalChildArray);
                                }
							}

							// Non-compulsory fees are mapped exactly like compulsory ones,
							// including pay_type "Y".
							for (int i = 0; i < feeMasterNonCompCount; i++)
							{

                                if (feeMasterNonComp1.Count != 0)
                                {
                                    var feeMaCoObject = feeMasterNonComp1.ElementAt(i);

                                    TelriLia.Classes.DATA.Fees.childTranTypeClass originalChildArray = new TelriLia.Classes.DATA.Fees.childTranTypeClass();
                                    originalChildArray.amount_paid = feeMaCoObject.amount;

                                    int amt = Convert.ToInt32(feeMaCoObject.amount);

                                    Total_Amt = Total_Amt + amt;

                                    originalChildArray.extra1 = "";
                                    originalChildArray.extra2 = "";
                                    originalChildArray.extra3 = "";
                                    originalChildArray.extra4 = "";
                                    originalChildArray.extra5 = "";
                                    originalChildArray.feeid = feeMaCoObject.feeid;
                                    originalChildArray.pay_remark = "";
                                    originalChildArray.pay_type = "Y";
                                    childTransaction.Add(originalChildArray);
                                }
							}




							// tran_date comes from the constructor, not from the gateway response.
							// extra8 carries TID, and staffid and studid are both set to the
							// student id.
							var feeSmCo = new TelriLia.Classes.DATA.Fees.Update_Success();
                            feeSmCo.amount = Total_Amt.ToString();
							feeSmCo.authorized_by = "";
							feeSmCo.ayid = AYID;
							feeSmCo.bank = "";
							feeSmCo.bank_branch = "";
							feeSmCo.cheque_dt = "";
							feeSmCo.cheque_no = "";
							feeSmCo.childTran = childTransaction.ToArray();
							feeSmCo.classid = CLASS_ID;
							feeSmCo.extra1 = "";
							feeSmCo.extra2 = "";
							feeSmCo.extra3 = "";
							feeSmCo.extra4 = "";
							feeSmCo.extra5 = "";
							feeSmCo.extra6 = "";
							feeSmCo.extra7 = "Mobile";
							feeSmCo.extra8 = TID;
							feeSmCo.pay_mode = "Online";
							feeSmCo.pay_remark = "Online";
							feeSmCo.pay_status = "Paid";
							feeSmCo.receipt = "";
							feeSmCo.staffid = STUD_ID;
							feeSmCo.studid = STUD_ID;
							feeSmCo.tran_date = TRANSAC_DATE;

							
							string result1 = null;
							dynamic jsonR = new System.Dynamic.ExpandoObject();

							// This second post is reached only after the payment log returned a
							// non-error reply.
							var url1 = new Uri(App.Server + "/Quasarex_API/api/onlinepay/saveFeeTran/");

							var jsonC = JsonConvert.SerializeObject(feeSmCo);

							using (var client2 = new HttpClient())
							{
								var response = client2.PostAsync(url1, new StringContent(jsonC, Encoding.UTF8, "text/json"));
								result1 = await (await response).Content.ReadAsStringAsync();
							}

							#endregion

							// The same two error texts decide the outcome here. On success the web
							// view is hidden and a confirmation is shown before returning home.
							if (result1 == "\"error\"" || result1 == "\"An error has occurred\"")
							{
								await DisplayAlert("Notification", "Error while Maintaining Log Please Try Again", "OK");

								CloseAllPopup();
                                // Go To Main Page 
                                Application.Current.MainPage = new MainPage();
                            }
							else
							{
								web_view.IsVisible = false;
								await DisplayAlert("Notification", "Transaction Done Successfully", "OK");

								CloseAllPopup();
                                // Go To Main Page 
                                Application.Current.MainPage = new MainPage();
                            }
						}
					}
					else
					{
						// Failure Response
						// Update Payment Table
						var upClass = new studOnlinePayDetailClass();
						// On the failure path the same log payload as above is posted. The status
						// can be anything other than an exact "order_status=Success" pair,
						// including a missing status.
						upClass.amount = "";
						upClass.bank_ref_no = res_BankRefNo;
						upClass.billing_email = res_Email;
						upClass.card_name = res_CardName;
						upClass.currency = "INR";
						upClass.merchant_id = "";
						upClass.order_id = res_OrderID;
						upClass.payment_mode = res_Paymode;
						upClass.req_date = "";
						upClass.res_date = res_date;
						upClass.res_msg = res_Failure + " " + res_StatusMsg;
						upClass.status = res_order_status;
						upClass.studid = STUD_ID;
						upClass.tracking_id = res_TrackId;

						DateTime currentTime = DateTime.Now;
						Int64 res_pay = currentTime.Ticks;

						upClass.tran_id = res_TrackId;
						upClass.type = "update";

						string result = null;
						dynamic json = new System.Dynamic.ExpandoObject();

						var url = new Uri(App.Server + "/Quasarex_API/api/onlinepay/saveOnlinePay/");

						var json2 = JsonConvert.SerializeObject(upClass);

						using (var client2 = new HttpClient())
						{
							var response = client2.PostAsync(url, new StringContent(json2, Encoding.UTF8, "text/json"));
							result = await (await response).Content.ReadAsStringAsync();
						}

						// Both branches show the same failure message and return home, so the save
						// result changes nothing the user sees.
						if (result == "\"error\"" || result == "\"An error has occurred\"")
						{
							await DisplayAlert("Notification", "Transaction Failed Please Try Again", "OK");
							CloseAllPopup();
                            // Go To Main Page 
                            Application.Current.MainPage = new MainPage();
                        }
						else
						{
							await DisplayAlert("Notification", "Transaction Failed Please Try Again", "OK");
							
							CloseAllPopup();
                            // Go To Main Page 
                            Application.Current.MainPage = new MainPage();
                        }
					}
				}
			}
            catch (Exception ex)
            {
				// Catches failures from parsing, the database read, both HTTP calls and the amount
				// conversion. The user sees one generic message and is sent to a new main page.
				ex.Message.ToString();
				await DisplayAlert("Notification", "Error while Processing Please Try Again", "OK");
				CloseAllPopup();
                // Go To Main Page 
                Application.Current.MainPage = new MainPage();
            }

			
		}

		/// <summary>
		/// Expects a two-digit, zero-padded month. Input such as "3" or "13" returns an empty
		/// string, which leaves an empty month in res_date.
		/// </summary>
		private string getMonthName (string mntID)
		{
			string monthR = "";
			if (mntID == "01")
			{
				monthR = "Jan";
			}
			else if (mntID == "02")
			{
				monthR = "Feb";
			}
			else if (mntID == "03")
			{
				monthR = "Mar";
			}
			else if (mntID == "04")
			{
				monthR = "Apr";
			}
			else if (mntID == "05")
			{
				monthR = "May";
			}
			else if (mntID == "06")
			{
				monthR = "Jun";
			}
			else if (mntID == "07")
			{
				monthR = "Jul";
			}
			else if (mntID == "08")
			{
				monthR = "Aug";
			}
			else if (mntID == "09")
			{
				monthR = "Sep";
			}
			else if (mntID == "10")
			{
				monthR = "Oct";
			}
			else if (mntID == "11")
			{
				monthR = "Nov";
			}
			else if (mntID == "12")
			{
				monthR = "Dec";
			}

			return monthR;
		}

		/// <summary>
		/// Goes back in the web view's history while it can. Otherwise it closes only the top
		/// popup, and that call is not awaited.
		/// </summary>
		private void backClicked(object sender, EventArgs e)
		{
			if (Browser.CanGoBack)
			{
				Browser.GoBack();
			}
			else
			{
				Navigation.PopPopupAsync();
			}
		}

		/// <summary>
		/// Does nothing when there is no forward history.
		/// </summary>
		private void forwardClicked(object sender, EventArgs e)
		{
			if (Browser.CanGoForward)
			{
				Browser.GoForward();
			}
		}
	}
}
