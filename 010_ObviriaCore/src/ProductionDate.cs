using System;
using System.Collections.Generic;

namespace Obviria.Core
{
    /// <summary>
    /// Holds a calendar day at midnight UTC, or nothing when built with the parameterless
    /// constructor.
    /// </summary>
    public class DatePile
    {
        private DateTime? _Date = null;

        public override string ToString()
        {
            if (!_Date.HasValue)
                return "DatePile.Empty";

            // The nullable's ToString gives the wrapped date's text, so an empty pile never
            // reaches this line.
            return _Date.ToString();
        }

        public override int GetHashCode()
        {
            // Every empty pile hashes to -1, yet Equals never matches an empty pile, so empties
            // collide in hash sets without being merged.
            if (!_Date.HasValue)
                return -1;

            return _Date.GetHashCode();
        }

        public bool IsEmpty { get { return !_Date.HasValue; } }
       
        public DatePile(DateTime date)
        {
            // Keeps only year, month and day and stamps the result as UTC without converting, so
            // 23:30 local on the 10th stays the 10th.
            _Date = new DateTime(date.Year, date.Month, date.Day, 0, 0, 0, DateTimeKind.Utc);
        }

        public DatePile()
        {
            _Date = null;
        }

        public DateTime Date
        {
            get
            {
                // An empty pile reads as DateTime's default value, the first of January of year 1.
                if (!_Date.HasValue)
                    return new DateTime();

                return _Date.GetValueOrDefault();
            }
        }


        /// <summary>
        /// Has no effect on an empty pile; negative counts move the date backwards.
        /// </summary>
        public void AddDays(int nbDays)
        {
            if (_Date.HasValue)
            {
                _Date = _Date + new TimeSpan(nbDays, 0, 0, 0);
            }
        }

        public override bool Equals(object obj)
        {
            if (!(obj is DatePile))
                return false;

            // An empty pile is unequal to everything, itself included.
            if (!_Date.HasValue)
                return false;

            var d = (obj as DatePile).Date;

            return this.Date.Equals(d);
        }
    }

    /// <summary>
    /// Une date de production sur un fichier DWD GFS
    /// <p>
    ///    peuvent avoir comme valeurs:
    ///    <ul>
    ///    <li>00h00 UTC</li> 
    ///    <li>06h00 UTC</li> 
    ///    <li>12h00 UTC</li> 
    ///    <li>18h00 UTC</li> 
    ///    </ul>   
    /// </p>
    /// </summary>
    /// <remarks>Les fichiers DWD GFS existent par 6h de production</remarks>
    public class ProductionDate
    {
        private readonly DateTime _Date;

        /// <summary>
        /// Création à partir d'une date locale 
        /// </summary>
        public static ProductionDate CreateFromLocalDate(DateTime localDate)
        {
            DateTime d = localDate.ToUniversalTime();
            // Integer division floors the UTC hour to its 6-hour slot, e.g. 17h gives 2, so the
            // cycle hour is 12.
            var slotIndex = d.Hour / 6;

            // Minutes and seconds are dropped, so the result is always 00, 06, 12 or 18 h UTC on
            // the same UTC day.
            d = new DateTime(d.Year, d.Month, d.Day, (slotIndex) * 6, 0, 0, DateTimeKind.Utc);

            return new ProductionDate(d);
        }

        /// <summary>
        /// Création à partir d'une date de production exacte (UTC obligatoire)
        /// </summary>
        public static ProductionDate CreateFromProductionDate(DateTime date)
        {
            // The date is kept unchanged, so the caller must pass a UTC value already on a 6-hour
            // boundary.
            return new ProductionDate(date);
        }

        /// <summary>
        /// Retourne la date de production GFS -6 heures, en UTC
        /// </summary>
        public ProductionDate Previous
        {
            // Stepping 6 hours from an aligned date keeps the alignment and crosses midnight on
            // its own, e.g. 00h on the 10th gives 18h on the 9th.
            get { return new ProductionDate(_Date - new TimeSpan(6, 0, 0)); }
        }

        /// <summary>
        /// Retourne la date de production GFS -24 heures  , en UTC
        /// </summary>
        public ProductionDate PreviousDay
        {
            get { return new ProductionDate(_Date - new TimeSpan(24, 0, 0)); }
        }

        /// <summary>
        /// Cosntructeur  UTC
        /// </summary>
        private ProductionDate(DateTime date)
        {
            _Date = date;
        }

        /// <summary>
        /// Retourne une chaine au format AAAAMMJJ[Hour]
        /// où :<br/>
        /// AAAAMMJJ = Année-mois-jour <br/>
        /// [Hour] = heure de génération sur 2 digits, en UTC<br/>
        /// exemple: 2015051018 = forecast de production en date de 10 mai 2015 à 18h00 UTC
        /// </summary>
        public string GfsDateString
        {
            get
            {
                return CreateGfsDateString(_Date);
            }
        }

        public static string CreateGfsDateString(DateTime date)
        {
            // Zero-padded fields, e.g. 10 May 2015 at 06h gives "2015051006".
            return date.Year.ToString("0000") + date.Month.ToString("00") + date.Day.ToString("00") + date.Hour.ToString("00");
        }

        /// <summary>
        /// Cette date est au format AAAAMMJJ
        /// </summary>
        public string GfsDateStringWithoutHour
        {
            get
            {
                return _Date.Year.ToString("0000") + _Date.Month.ToString("00") + _Date.Day.ToString("00");
            }
        }
        /// <summary>
        /// Retourne une chaine au format GSF (AAAAMMJJ.t[Hour]z) 
        /// où :<br/>
        /// AAAAMMJJ = Année-mois-jour <br/>
        /// .t = toujour présent<br/>
        /// [Hour] = heure de génération sur 2 digits, en UTC<br/>
        /// z = toujour présent<br/>
        /// exemple: 20150510.t18z = forecast de production en date de 10 mai 2015 à 18h00 UTC
        /// </summary>
        public string GribDateString
        {
            get
            {
                return _Date.Year.ToString("0000") + _Date.Month.ToString("00") + _Date.Day.ToString("00") + ".t" + _Date.Hour.ToString("00") + "z";
            }
        }
        /// <summary>
        /// Retourne l'heure, en UTC, de cette prévision ( = 00, 06, 12 ou 18 )
        /// </summary>
        public int Hour
        {
            get { return _Date.Hour; }
        }

        /// <summary>
        /// La date/heure en UTC, celle de l'horloge GFS
        /// </summary>
        public DateTime Date { get { return _Date; } }
    }
}
