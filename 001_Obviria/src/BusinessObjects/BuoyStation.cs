/*
 * Stores a buoy station's name, number, internal identifier and position. They are set once in the
 * constructor and exposed read-only.
 */
using System.Diagnostics;
using Obviria.Core;


namespace Obviria.BusinessObjects
{
	[DebuggerDisplay("{Name}")]
	public class BuoyStation
	{
		private readonly LatLon _Position;
		private readonly string _Name;
		private readonly string _Number;
		private readonly string _InternalIdentifier;

		public BuoyStation(string name, string number, string internalIdentifier, LatLon position)
		{
			_Name               = name;
			_Number             = number;
			_InternalIdentifier = internalIdentifier;
			_Position           = position;
		}

		public LatLon Position           => _Position;
		public string Name               => _Name;
		public string InternalIdentifier => _InternalIdentifier;
		public string Number             => _Number;
	}
}
