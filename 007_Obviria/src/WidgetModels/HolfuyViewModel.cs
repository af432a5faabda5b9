/*
 * Wraps one weather station reading, deserialized into Root, for data-bound display of wind speed,
 * wind direction and the age of the reading. Root's numeric fields start at 6666, which the speed
 * and direction getters treat as missing. The constructor derives Date once from the age found in
 * the updated text. RaiseTimeRelatedPropertyChanged then lets the view refresh the age text as the
 * clock moves.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Obviria.Core;
using ReefExplorer;

namespace Obviria.WidgetModels
{
    [Obviria.Core.Preserve(AllMembers = true)]
    public class HolfuyViewModel: INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Only UpdatedAgoText changes with the clock, since Date is fixed at construction. The
        /// name is passed explicitly because CallerMemberName would otherwise supply this method's
        /// name.
        /// </summary>
        public void RaiseTimeRelatedPropertyChanged()
        {
            string UpdatedAgoText_ = "UpdatedAgoText";
            this.OnPropertyChanged(UpdatedAgoText_);
        }
        /// <summary>
        /// Copies the event to a local so that a handler removed between the null check and the
        /// call cannot cause a null reference.
        /// </summary>
        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// This class represents the json object
        /// </summary>
                public class Root
        {
            public string valid { get; set; }
            public string updated { get; set; }
            public double speed { get; set; }
            public int dir { get; set; }
            public string dir_str { get; set; }
            public double gust { get; set; }
            public double temperature { get; set; }       
            public double wind_chill { get; set; }
            public double avg_speed { get; set; }
            public double max_gust { get; set; }
            public int avg_dir { get; set; }
            public string avg_dir_str { get; set; }
            public int dir_rate { get; set; }
            public string dir_tendency { get; set; }
            public int speed_rate { get; set; }
            public string speed_tendency { get; set; }
            public double daily_avg_speed { get; set; }
            public int daily_max_wind { get; set; }
            public double daily_max_temp { get; set; }
            public double daily_min_temp { get; set; }

            /// <summary>
            /// 6666 is the marker that WindSpeed and WindDirection check before returning an empty
            /// value; the other fields are never tested against it here.
            /// </summary>
            public Root()
            {
                this.speed = 6666;
                this.dir = 6666;
                this.gust = 6666;
                this.temperature = 6666;
                this.wind_chill = 6666;
                this.avg_speed = 6666;
                this.max_gust = 6666;
                this.avg_dir = 6666;
                this.speed_rate = 6666;
                this.daily_avg_speed = 6666;
                this.daily_max_wind = 6666;
                this.daily_max_temp = 6666;
                this.daily_min_temp = 6666;
                
            }
        }

        private Root _Root;
        
        public DateTime Date { get; private set; }
        /// <summary>
        /// The raw speed is read as knots and converted, so WindSpeedText shows km/h with one
        /// decimal. For example, 10 knots gives "18.5".
        /// </summary>
        public Speed WindSpeed {
            get{
                if (_Root == null) return Speed.Empty;
                if (_Root.speed == 6666) return Speed.Empty;
                return Speed.FromKnot(_Root.speed);
            }
        }
        public string WindSpeedUnit{
            get{
                return "km/h";
            }
        }
        public string WindSpeedText{
            get{
                return $"{WindSpeed.SpeedKmH:0.0}";
            }
        }

        public string UpdatedAgoText
        {
            get{
                // Measured against UtcNow at each read, so the text goes stale unless
                // RaiseTimeRelatedPropertyChanged is called. When Date is DateTime.MinValue the
                // span is very large.
                return Obviria.Core.Formatter.IlyaFrench(DateTime.UtcNow - this.Date);
            }
        }
        /// <summary>
        /// Splits updated on the bold tags and takes the first piece that parses as a whole number
        /// as the age in seconds. For example, "&lt;b&gt;42&lt;/b&gt; sec" yields 42 seconds. If no
        /// piece is a number, MaxValue is returned as the "unknown" marker. A null Root or a null
        /// updated string throws inside the try, the exception is swallowed, and MaxValue is
        /// returned too.
        /// </summary>
        public TimeSpan UpdatedAgo{
            get{
                TimeSpan Duration_ = TimeSpan.MaxValue;
                try
                {
                    var parts = _Root.updated.Split(new string[]{"<b>", "</b>"}, StringSplitOptions.RemoveEmptyEntries);                        
                    foreach (var itr in parts)
                    {
                        int itrSeconds = 0;
                        if(int.TryParse(itr, out itrSeconds))
                        {
                            Duration_ = new TimeSpan(0, 0, itrSeconds);
                            break;
                        }
                       
                    }
                    
                    
                }
                catch
                {
                }
                return Duration_;
            }
        }
        public Angle WindDirection
        {
            get{
                if (_Root == null) return Angle.Empty;
                if(_Root.dir == 6666) return Angle.Empty;
                
                return Angle.FromDeg(_Root.dir);
            }
        }
        public String WindDirectionText
        {
            get{
                return WindDirection.ToText(true);
            }
        }
       
        public HolfuyViewModel(Root root)
        {
            _Root = root;
            TimeSpan ago = UpdatedAgo;
            // Subtracting TimeSpan.MaxValue from UtcNow would throw, so an unknown age maps to
            // DateTime.MinValue instead.
            this.Date = ago == TimeSpan.MaxValue ? DateTime.MinValue : DateTime.UtcNow - ago;
        }
    }
}
