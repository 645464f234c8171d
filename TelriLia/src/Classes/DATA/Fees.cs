/*
 * Data shapes for fees and payments. RootObject gathers compulsory and non-compulsory fee
 * definitions, master and child transaction records, and the student, year and class ids they
 * belong to. Update_Success carries one payment with an array of childTranTypeClass lines.
 * Online_pay_Get and studOnlinePayDetailClass hold billing details and an online payment result.
 * Every amount, date and id is a string, so any arithmetic or ordering needs parsing first.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace TelriLia.Classes.DATA
{
    namespace Fees
    {
        /// <summary>
        /// One transaction header; after the transaction fields come isvis, isvis2 and bckClr,
        /// which are display state, the last typed as a Xamarin.Forms Color.
        /// </summary>
        public class StudTransMaster
        {
            public string trans_id { get; set; }
            public string tran_date { get; set; }
            public string amount { get; set; }
            public string pay_mode { get; set; }
            public string cheque_no { get; set; }
            public string cheque_date { get; set; }
            public string bank { get; set; }
            public string bank_branch { get; set; }
            public string receipt { get; set; }
            public string pay_status { get; set; }
            public string pay_remark { get; set; }
            public string authorized_by { get; set; }
            public bool isvis { get; set; }
            public bool isvis2 { get; set; }
            public Color bckClr { get; set; }
            /// <summary>
            /// Unlike the other extra fields, extra1 is typed object, so it holds whatever value is
            /// assigned and not only text.
            /// </summary>
            public object extra1 { get; set; }
            public string extra2 { get; set; }
            public string extra3 { get; set; }
            public string extra4 { get; set; }
            public string extra5 { get; set; }
        }

        /// <summary>
        /// One line of a transaction; trans_id and feeid carry the same names as fields in
        /// StudTransMaster and the fee classes.
        /// </summary>
        public class StudTransChild
        {
            public string trans_id { get; set; }
            public string feeid { get; set; }
            public string particular { get; set; }
            public string amount { get; set; }
            public string amount_paid { get; set; }
            public string master_pay_type { get; set; }
            public string pay_type { get; set; }
            public string pay_remark { get; set; }
            public string duration { get; set; }
        }

        /// <summary>
        /// A fee definition together with layout values (grid_row, row_Spacing) and visibility
        /// flags; the amounts stay as strings.
        /// </summary>
        public class FeeMasterComp
        {
            public string feeid { get; set; }
            public string particular { get; set; }
            public string amount { get; set; }
            public string amt_yr { get; set; }
            public string stud_type { get; set; }
            public string pay_type { get; set; }
            public string h1 { get; set; }
            public string h2 { get; set; }
            public string h3 { get; set; }
            public string h4 { get; set; }
            public bool is_main { get; set; }
            public bool isvis { get; set; }
            public string grid_row { get; set; }
            public string row_Spacing { get; set; }
            public bool IS_TO_SEND { get; set; }
            public bool is_img_isvisi { get; set; }
            public bool is_lbl_isvisi { get; set; }
        }

        /// <summary>
        /// Has the same fields as FeeMasterComp in a different order, plus isvis_img; the two share
        /// no base type, so code handling both must copy values field by field.
        /// </summary>
        public class FeeMasterNonComp
        {
            public string feeid { get; set; }
            public string particular { get; set; }
            public string amount { get; set; }
            public string pay_type { get; set; }
            public string stud_type { get; set; }
            public bool is_main { get; set; }
            public string amt_yr { get; set; }
            public string h1 { get; set; }
            public string h2 { get; set; }
            public string h3 { get; set; }
            public string h4 { get; set; }
            public string grid_row { get; set; }
            public bool isvis { get; set; }
            public bool isvis_img { get; set; }
            public string row_Spacing { get; set; }
            public bool IS_TO_SEND { get; set; }
            public bool is_img_isvisi { get; set; }
            public bool is_lbl_isvisi { get; set; }
        }

        /// <summary>
        /// Top-level container for a fee response: four typed lists plus identifying strings.
        /// </summary>
        public class RootObject
        {
            public List<Fees.FeeMasterComp> feeMasterComp { get; set; }
            public List<Fees.FeeMasterNonComp> feeMasterNonComp { get; set; }
            public List<Fees.StudTransMaster> studTransMaster { get; set; }
            public List<Fees.StudTransChild> studTransChild { get; set; }
            /// <summary>
            /// studTransSum is typed object, so any value fits, but callers must cast or inspect it
            /// before use.
            /// </summary>
            public object studTransSum { get; set; }
            public string stud_id { get; set; }
            public string ayid { get; set; }
            public string class_id { get; set; }
            public string year { get; set; }
            public string is_new { get; set; }
        }

        /// <summary>
        /// Billing contact details for an online payment, together with merchant_id.
        /// </summary>
        public class Online_pay_Get
        {
           public string studid { get; set; }
            public string name { get; set; }
            public string address { get; set; }
            public string city { get; set; }
            public string state { get; set; }
            public string pincode { get; set; }
            public string parent_email { get; set; }
            public string parent_mob { get; set; }
            public string merchant_id { get; set; }


        }

         /// <summary>
         /// Result of one online payment: request and response dates, status, order and tracking
         /// ids, amount and currency, all as strings.
         /// </summary>
         public class studOnlinePayDetailClass
        {
            public string studid { get; set; }
            public string req_date { get; set; }
            public string res_date { get; set; }
            public string status { get; set; }
            public string tran_id { get; set; }
            public string order_id { get; set; }
            public string merchant_id { get; set; }
            public string amount { get; set; }
            public string currency { get; set; }
            public string res_msg { get; set; }
            public string type { get; set; }
            public string bank_ref_no { get; set; }
            public string tracking_id { get; set; }
            public string payment_mode { get; set; }
            public string card_name { get; set; }
            public string billing_email { get; set; }
        }

        /// <summary>
        /// One paid fee line inside Update_Success.childTran, keyed by feeid, with five spare extra
        /// fields.
        /// </summary>
        public class childTranTypeClass
        {
            public string feeid { get; set; }
            public string pay_type { get; set; }
            public string amount_paid { get; set; }
            public string pay_remark { get; set; }
            public string extra1 { get; set; }
            public string extra2 { get; set; }
            public string extra3 { get; set; }
            public string extra4 { get; set; }
            public string extra5 { get; set; }

        }

        /// <summary>
        /// A full payment record made of header values plus a childTran array; its names differ
        /// from StudTransMaster (cheque_dt against cheque_date, studid against stud_id), so values
        /// moved between the two must be mapped explicitly.
        /// </summary>
        public class Update_Success
        {
            /// <summary>
            /// childTran is an array, not a List, so its length is fixed once it is assigned.
            /// </summary>
            public childTranTypeClass[] childTran { get; set; }
            public string studid { get; set; }
            public string staffid { get; set; }
            public string ayid { get; set; }
            public string classid { get; set; }
            public string amount { get; set; }
            public string pay_mode { get; set; }
            public string cheque_no { get; set; }
            public string cheque_dt { get; set; }
            public string bank { get; set; }
            public string bank_branch { get; set; }
            public string receipt { get; set; }
            public string pay_status { get; set; }
            public string pay_remark { get; set; }
            public string authorized_by { get; set; }
            public string tran_date { get; set; }
            public string extra1 { get; set; }
            public string extra2 { get; set; }
            public string extra3 { get; set; }
            public string extra4 { get; set; }
            public string extra5 { get; set; }
            public string extra6 { get; set; }
            public string extra7 { get; set; }
            public string extra8 { get; set; }
        }
    }
}
