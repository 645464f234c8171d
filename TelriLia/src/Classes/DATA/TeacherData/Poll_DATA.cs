/*
 * Defines the teacher poll shapes: one for creating or changing a poll, a short status listing,
 * and a per-answer response summary.
 */
namespace TelriLia.Classes.DATA.TeacherData
{
    public class Poll_Tech_Post
    {
		public string poll_id { get; set; }

		public string poll_question { get; set; }

		public string poll_options { get; set; }

		public string poll_answer { get; set; }

		public string poll_type { get; set; }

		public string user_id { get; set; }

		/// <summary>
		/// Only Poll_Tech_Post has dmlType; the student Poll_Stud has neither user_id nor dmlType.
		/// </summary>
		public string dmlType { get; set; }

		public string poll_access { get; set; }

		public string other_id { get; set; }
	}

	public class Poll_Tech_Status
	{
		public string poll_id { get; set; }

		public string poll_question { get; set; }

		public string curr_date { get; set; }
	}

	public class Poll_Tech_Status_View
	{
		public string poll_id { get; set; }

		public int total_in_Poll { get; set; }

		public string poll_answer { get; set; }

		public int total_responded { get; set; }

		/// <summary>
		/// The counts are int and the percentage is double, and these are the only numeric members
		/// in the poll types.
		/// </summary>
		public double percent_responded { get; set; }

	}
}
