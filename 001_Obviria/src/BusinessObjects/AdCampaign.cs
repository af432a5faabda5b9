/*
 * Describes an advertising campaign with its dates, link, weight and two images. It also counts
 * campaign prints per day and campaign name in a dictionary keyed by the (date, name) pair.
 * AdCampaignPrints writes through Set or Increase. It reads back through single-pair lookups or
 * through listings that copy each entry into a new AdPrint.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obviria.Core;

namespace Obviria.BusinessObjects
{
	public class AdCampaign
	{
		public int      FID           { get; set; }
		public bool     Temporary     { get; set; }
		public bool     Enabled       { get; set; }
		public string   CampaignName  { get; set; }
		public DateTime StartDate     { get; set; }
		public DateTime EndDate       { get; set; }
		public string   LinkUrl       { get; set; }
		public float    Weight        { get; set; }
		public byte[]   Image1        { get; set; }
		public Size2D   Image1Size    { get; set; }
		public byte[]   Image2        { get; set; }
		public Size2D   Image2Size    { get; set; }
		public bool     ImagesLoaded  { get; set; }
	}

	public class AdPrint
	{
		public DateTime Date;
		public string   Name;
		public double   Count;
	}

	public class AdCampaignPrints
	{
		/// <summary>
		/// Keyed by the exact DateTime and the name, so two dates that differ only in time of day
		/// are separate entries.
		/// </summary>
		private Dictionary<(DateTime, string), double> _AdCampaignDayPrints;

		public AdCampaignPrints()
		{
			_AdCampaignDayPrints = new Dictionary<(DateTime, string), double>();
		}

		public AdPrint GetAdPrint(DateTime date, string campaignName)
		{
			// Returns null rather than a zero count when the pair was never set or increased.
			if (!_AdCampaignDayPrints.TryGetValue((date, campaignName), out double i)) return null;
	
			return new AdPrint {Date = date, Count = i, Name = campaignName};
		}

		public List<AdPrint> GetAllPrints()
		{
			var target = new List<AdPrint>();
			foreach (var k in _AdCampaignDayPrints.Keys)
			{
				var         v       = _AdCampaignDayPrints[k];
				AdPrint item = new ()
				{
					Count = v,
					Date = k.Item1,
					Name = k.Item2
				};

				target.Add(item);
			}

			return target;
		}

		public void Clear()
		{
			_AdCampaignDayPrints.Clear();
		}

		public List<string> GetAllCampaigns()
		{
			// Yields one name per key, so a campaign counted on three dates appears three times.
			return _AdCampaignDayPrints.Keys.Select(x => x.Item2).ToList();
		}

		public void Set(DateTime date, string campaignName, double counter)
		{
			_AdCampaignDayPrints[(date, campaignName)] = counter;
		}

		public void Increase(DateTime date, string campaignName, double value)
		{
			// A missing pair starts from 0; e.g. calling Increase(d, "A", 2) twice leaves 4.
			if (!_AdCampaignDayPrints.TryGetValue((date, campaignName), out double i))
				i = 0;
			i += value;
			_AdCampaignDayPrints[(date, campaignName)] = i;
		}
	}
}
