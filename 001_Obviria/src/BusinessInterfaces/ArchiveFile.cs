/*
 * Holds one archived file's full name together with an integer model id and a date.
 */
using System;
using System.Diagnostics;

namespace Obviria.BusinessInterfaces
{
	[DebuggerDisplay("{FullFileName}")]
	public class ArchiveFile
	{
		public string FullFileName { get; set; }
		public int ModelFID { get; set; }
		public DateTime Date { get; set; }
	}
}
