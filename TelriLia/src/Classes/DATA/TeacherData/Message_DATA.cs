/*
 * Defines chat message records for teacher messaging. getContact_List_ChatHistory holds a history
 * entry with the sender's fname and photo_path, plus layout, color and image members and a Boolean
 * flag. SendChat carries the same string fields without those extras. Every server field,
 * including count, del_flag and the dates, is a string.
 */
using System;
using Xamarin.Forms;

namespace TelriLia.Classes.DATA.TeacherData
{
    namespace Message
    {
        
        public class getContact_List_ChatHistory
        {

            public string count { get; set; }

            public string user_id { get; set; }

            public string stud_id { get; set; }

            public string chat_id { get; set; }

            public string from_id { get; set; }

            public string to_id { get; set; }
            public string group_id { get; set; }
            public string text { get; set; }
            public string file_path { get; set; }
            public string link { get; set; }
            public string send_date { get; set; }
            public string seen_by { get; set; }
            public string del_flag { get; set; }
            public string del_by { get; set; }
            public string del_date { get; set; }
            public string fname { get; set; }
            public string photo_path { get; set; }

            //Local Var
            public LayoutOptions Horiz_Opt { get; set; }
            public Color FrameBackClr { get; set; }

            public ImageSource Imgsrc { get; set; }
            public Color TextColor { get; set; }
            /// <summary>
            /// Declared as System.Boolean, which is the same type as bool.
            /// </summary>
            public Boolean IS_ON_Server { get; set; }

        }

        public class SendChat
        {
            /// <summary>
            /// Named Count and Fname here but count and fname in getContact_List_ChatHistory. The
            /// names differ only in case, so any case-sensitive name matching between the two types
            /// skips them.
            /// </summary>
            public string Count { get; set; }

            public string user_id { get; set; }

            public string stud_id { get; set; }

            public string chat_id { get; set; }

            public string from_id { get; set; }

            public string to_id { get; set; }
            public string group_id { get; set; }
            public string text { get; set; }
            public string file_path { get; set; }
            public string link { get; set; }
            public string send_date { get; set; }
            public string seen_by { get; set; }
            public string del_flag { get; set; }
            public string del_by { get; set; }
            public string del_date { get; set; }
            public string Fname { get; set; }
            public string photo_path { get; set; }

        }


    }
}
