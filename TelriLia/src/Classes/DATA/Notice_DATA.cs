/*
 * Holds one notice ready for display. Every field, including the ids and both date fields, is a
 * plain string. The two ImageSource properties are the only members of another type.
 */
using Xamarin.Forms;

namespace TelriLia.Classes.DATA
{
    public class Notice_Data
    {

		public string noticeid { get; set; }

		public string noticetype { get; set; }

		public string noticetitle { get; set; }

		public string noticetext { get; set; }

		public string noticedate { get; set; }

		public string datetime { get; set; }

		public string noticefileurl { get; set; }

		public string noticelink { get; set; }

		public string noticetoid { get; set; }

		public string noticetovalue { get; set; }

		public string noticeby { get; set; }

		public string year { get; set; }

		public string noticeSubtyp { get; set; }

		//Local Variable
		public  ImageSource imgsrcLink  { get; set; }

		public ImageSource imgsrcDownload { get; set; }

	}


}
