/*
 * Holds one poll entry, and every field is kept as a string, including the options and the created
 * date.
 */
using System.Collections.Generic;

namespace TelriLia.Classes.DATA
{
    public  class Poll_Stud
    {
		public string other_id { get; set; }

		public string poll_id { get; set; }

		public string poll_question { get; set; }

		public string poll_answer { get; set; }

		public string poll_type { get; set; }

		public string poll_access { get; set; }

		/// <summary>
		/// The options come as one string, and nothing in this class fills ItemsA from them.
		/// </summary>
		public string poll_options { get; set; }

		public string created_date { get; set; }

		public string name { get; set; }

		//Local Var
		public List<string> ItemsA { get; set; }

	}
}
