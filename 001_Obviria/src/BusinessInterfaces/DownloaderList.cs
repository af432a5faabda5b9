/*
 * Groups downloaders with the production date and data model they belong to. A new instance starts
 * with an empty list, no model and DateTime.MinValue as the date.
 */
using Obviria.Core;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Obviria.BusinessObjects;

namespace Obviria.BusinessInterfaces
{
	[DebuggerDisplay("{Downloaders!=null?Downloaders.Count:0} Downloaders, Model={Product.ModelName}, ProdDate={ProductionDate}")]
	public class DownloaderList
	{
		public List<IDownloader> Downloaders;
		public DateTime          ProductionDate;
		public DataModel         Product;

		public DownloaderList()
		{
			ProductionDate = DateTime.MinValue;
			Product        = null;
			Downloaders    = new List<IDownloader>();
		}
	}
}
