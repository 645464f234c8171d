/*
 * Shapes a student's fee data. GetFees lists year details under a full name.
 * GetTransaction_History gathers two fee-master lists, the transaction headers, their line items
 * and per-fee totals. Every amount and date is a string, so any sum needs parsing first.
 */
using System.Collections.Generic;

namespace TelriLia.Classes.DATA.TeacherData
{
	namespace fees
	{

		public class GetFees
		{

			public List<YearDetail1> yearDetail { get; set; }

			public string studfullname { get; set; }
		}

		public class YearDetail1
		{

			public string ayid { get; set; }

			public string duration { get; set; }

			public string subjectid { get; set; }

			public string classid { get; set; }

			public string classname { get; set; }

		}

		public class FeeMasterComp
		{

			public string feeid { get; set; }

			public string particular { get; set; }

			public string amount { get; set; }

			public string pay_type { get; set; }

			public bool is_main { get; set; }
		}
		
		/// <summary>
		/// Has members identical to FeeMasterComp but is a separate type, so a list of one cannot
		/// hold the other.
		/// </summary>
		public class FeeMasterNonComp
		{
			public string feeid { get; set; }

			public string particular { get; set; }

			public string amount { get; set; }

			public string pay_type { get; set; }

			public bool is_main { get; set; }
		}

		public class StudTransMaster
		{
			public string trans_id { get; set; }

			public string tran_date { get; set; }

			/// <summary>
			/// A string amount, like amount_paid on StudTransChild. Summing either needs parsing,
			/// and a non-numeric value makes that parsing fail.
			/// </summary>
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

		}
		
		public class StudTransChild
		{
			private StudTransChild[] childItems;

			/// <summary>
			/// This is the only constructor and it takes an array, so a StudTransChild cannot be
			/// created without one.
			/// </summary>
			public StudTransChild(StudTransChild[] childItems)
			{
				this.childItems = childItems;
			}

			public string trans_id { get; set; }

			public string feeid { get; set; }

			public string particular { get; set; }

			public string amount { get; set; }

			public string amount_paid { get; set; }

			public string master_pay_type { get; set; }

			public string pay_type { get; set; }

			public string pay_remark { get; set; }
		}

		public class StudTransSum
		{
			public string feeid { get; set; }

			public string particular { get; set; }

			public string total_amount { get; set; }

			public string total_paid { get; set; }

		}

		public class GetTransaction_History
		{
			public List<FeeMasterComp> feeMasterComp { get; set; }

			public List<FeeMasterNonComp> feeMasterNonComp { get; set; }

			public List<StudTransMaster> studTransMaster { get; set; }

			public List<StudTransChild> studTransChild { get; set; }

			/// <summary>
			/// Declared as IList while the other four collections are List, so code that needs List
			/// methods on it must convert it first.
			/// </summary>
			public IList<StudTransSum> studTransSum { get; set; }
		}

	}
}
