/*
 * Answers whether a form is allowed. The constructor resolves an SQLite connection through
 * DependencyService. GetAccess then reads the Student_login row with ID 1 and returns "Grant" when
 * that row's form_name contains the given name, otherwise "Deny".
 */
using SQLite;
using System;
using Xamarin.Forms;
using XamarinForms.SQLite.SQLite;
using XamarinForms.SQLite;

namespace TelriLia.Classes.DATA.TeacherData
{
    public class FormMaster
    {
        private readonly SQLiteConnection _sqLiteConnection;
        private string s;

        public FormMaster()
        {
            _sqLiteConnection = DependencyService.Get<ISQLite>().GetConnection();
        } 

        public string GetAccess(string FormName)
        {
            // Contains is an ordinal, case-sensitive substring test, so "Notice" also matches a
            // stored value holding "NoticeBoard". A null form_name throws here.
            if(_sqLiteConnection.Get<Student_login>(1).form_name.Contains(FormName))
            {
                s = "Grant";
            }
            else
            {
                s = "Deny";
            }
           

            return s;
        }

    }
}
