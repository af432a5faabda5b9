using System.Collections.Generic;
using System.Diagnostics;

namespace Obviria.Core.Data
{
    /// <summary>
    /// Starts timing on construction; Stop logs the elapsed time but does not halt the stopwatch,
    /// so it can be called repeatedly.
    /// </summary>
    public class SW
    {
        #region Instance Fields

        private readonly Stopwatch _Sw;
#endregion Instance Fields

        #region Instance Constructors

        public SW()
        {
            _Sw = Stopwatch.StartNew();
        }
#endregion Instance Constructors

        #region Instance Properties

        public long ElapsedMilliseconds => _Sw.ElapsedMilliseconds;
#endregion Instance Properties

        #region Instance Methods

        public void Stop(string name)
        {
            var newElapsedMilliseconds = _Sw.ElapsedMilliseconds;
            Logger.LogMeasurement(name, newElapsedMilliseconds);
        }
#endregion Instance Methods
    }

    /// <summary>
    /// Measures the total elapsed time and the time between checkpoints.
    /// At every bookmark location call <see cref="CheckPoint(string)"/>,
    /// then call <see cref="StopAndGetText"/> or <see cref="StopAndLog"/>.
    /// </summary>
    public class TimeCounter
    {
        #region Instance Fields

        private string _Name;

        // Total time
        private Stopwatch _Total = new Stopwatch();

        // Local time
        private Stopwatch _Local = new Stopwatch();

        private List<string> _Textes = new List<string>();
#endregion Instance Fields

        #region Instance Constructors

        public TimeCounter(string name)
        {
            _Total.Start();
            _Local.Start();
            _Name = name;
        }
#endregion Instance Constructors

        #region Instance Methods

        ///<summary>
        ///Records the time elapsed since the previous checkpoint under the given name.</summary>
        public void CheckPoint(string name)
        {
            long time = _Local.ElapsedMilliseconds;
            // Restarts the local stopwatch so each checkpoint measures only the span since the
            // previous one.
            _Local.Reset();
            _Local.Start();
            _Textes.Add(this._Name + " - " + name + " : " + time.ToString() + "ms");
        }

        ///<summary>
        ///Returns the total time followed by the recorded checkpoints.</summary>
        ///<see cref="StopAndLog"/>
        public string StopAndGetText()
        {
            long time = _Total.ElapsedMilliseconds;
            string text = "[Total " + this._Name + ": " + time.ToString() + "ms]";
            foreach (string textstring in _Textes)
            {
                text = text + " [" + textstring + "]";
            }
            return text;
        }

        ///<summary>Logs the text of <see cref="StopAndGetText()"/> as debug.</summary>
        public void StopAndLog(bool toDB)
        {
            string text = StopAndGetText();
            Logger.Debug(text);
        }
#endregion Instance Methods
    }
}
