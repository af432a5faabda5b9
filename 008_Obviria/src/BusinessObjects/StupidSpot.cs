/*
 * Holds a spot's name, longitude and provider behind getters over private fields, while Lat is a
 * plain auto-property that any caller can set.
 */
using ReefExplorer;
using System.Collections.Concurrent;

namespace Obviria.BusinessObjects
{
    public class StupidSpot
    {
        string _Name;
        double _Lon;
        string _Provider;



        public string Name
        {
            get
            {
                return _Name;
            }
        }
        public double Lat
        {
            get;
            set;
        }
        public double Lon
        {
            get
            {
                return _Lon;
            }
        }

        public string Provider
        {
            get
            {
                return _Provider;
            }
        }
    }
}
