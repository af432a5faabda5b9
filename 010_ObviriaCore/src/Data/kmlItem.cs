/*
 * Collects points with a name, description, position and optional colour, and writes them as a KML
 * document with one Placemark per point. kmlItem shifts a longitude above 180 or below -180 once
 * by 360 degrees in its setter. kmlBuilder.WriteToFile creates or overwrites the file, escapes the
 * text fields for XML and writes coordinates as longitude, latitude and a zero altitude using the
 * invariant culture.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Globalization;
using System.Security;

namespace Obviria.Core.Data
{
    public class kmlItem
    {
        #region Instance Fields

        private Double _Longitude;
#endregion Instance Fields

        #region Instance Properties

        public string Name { get; set; }

        public string Description { get; set; }

        public Double Latitude { get; set; }

        public Color Color { get; set; }

        public Double Longitude
        {
            get
            {
                return _Longitude;
            }
            set
            {
                // Only one shift is applied: 190 becomes -170 and -200 becomes 160.
                _Longitude = value;

                if (_Longitude > 180)
                    _Longitude -= 360;
                if (_Longitude < -180)
                    _Longitude += 360;
            }
        }
#endregion Instance Properties
    }


    public class kmlBuilder
    {
        #region Instance Properties

        public List<kmlItem> Items { get; set; }
#endregion Instance Properties

        #region Instance Constructors

        public kmlBuilder()
        {
            Items = new List<kmlItem>();
        }
#endregion Instance Constructors

        #region Instance Methods

        public void Add(kmlItem item)
        {
            Items.Add(item);
        }

        public void WriteToFile(string fileName)
        {
            // FileMode.Create truncates an existing file of the same name.
            FileStream s = File.Open(fileName, FileMode.Create, FileAccess.Write);
            StreamWriter sw = new StreamWriter(s);

            sw.WriteLine("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
            sw.WriteLine("<kml xmlns=\"http://www.opengis.net/kml/2.2\">");
            sw.WriteLine("<Document>");

            foreach (var item in Items)
            {
                sw.WriteLine("<Placemark>");
                // SecurityElement.Escape replaces the XML special characters, so names and
                // descriptions cannot break the markup.
                sw.WriteLine("<name>" + SecurityElement.Escape(item.Name) + "</name>");
                sw.WriteLine("<description>" + SecurityElement.Escape(item.Description) + "</description>");
                sw.WriteLine("<Point>");
                // KML expects longitude before latitude. InvariantCulture keeps '.' as the decimal
                // separator, so the commas between the values stay unambiguous.
                sw.WriteLine("<coordinates>" + item.Longitude.ToString(CultureInfo.InvariantCulture) + "," + item.Latitude.ToString(CultureInfo.InvariantCulture) + ",0</coordinates>");
                sw.WriteLine("</Point>");
                // A default Color is empty, so items without a colour get no Style element.
                if (!item.Color.IsEmpty)
                {
                    // KML colours are aabbggrr.
                    string strColor = item.Color.A.ToString("X2") + item.Color.B.ToString("X2") + item.Color.G.ToString("X2") + item.Color.R.ToString("X2");
                    sw.WriteLine("<Style id=\"WhateverYouWantHere\"> <IconStyle><color>" + strColor + "</color><scale>1.1</scale><Icon><href>http://maps.google.com/mapfiles/kml/paddle/wht-blank.png</href></Icon></IconStyle></Style>");
                }
                sw.WriteLine("</Placemark>");
            }

            sw.WriteLine("</Document>");
            sw.WriteLine("</kml>");

            sw.Close();
            s.Close();

            sw.Dispose();
            s.Dispose();
        }
#endregion Instance Methods
    }
}
