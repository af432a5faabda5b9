/*
 * Carries the outcome of a model health check: a one-line summary, a full text report, the ids of
 * models with problems and an issue flag.
 */
using Obviria.BusinessObjects;
using System.Collections.Generic;

namespace Obviria.BusinessInterfaces
{
	public class ModelHealthReport
	{
		public string       OneLineRecap     { get; set; }

		public string       FullReport       { get; set; }

		public List<int>    ModelsWithProblem { get; set; }

		public bool         HasIssue         { get; set; }
		
	}
}
