/*
 * Holds one employee record: the element type of Result.employees. It carries identity numbers,
 * names, gender, employment details, a fingerprint kept as a string, and two pairs of created and
 * updated timestamps with the prefixes cd_ and p_.
 */
using System;
using System.Windows.Controls;
using System.Timers;
using System.Windows.Threading;
using System.Windows;
using DPUruNet;
using Newtonsoft.Json;
using System.Data.SQLite;

namespace SharkClock32
{
	public class Employee
	{
		public int id { get; set; }

		public int reference { get; set; }

		public string idno { get; set; }

		public int leaveprivilege { get; set; }

		public DateTime cd_created_at { get; set; }

		public DateTime cd_updated_at { get; set; }

		public string firstname { get; set; }

		public string middlename { get; set; }

		public string lastname { get; set; }

		public string gender { get; set; }

		public string fingerprint { get; set; }

		public string employmentstatus { get; set; }

		public string employmenttype { get; set; }

		public DateTime p_created_at { get; set; }

		public DateTime p_updated_at { get; set; }
	}
}
