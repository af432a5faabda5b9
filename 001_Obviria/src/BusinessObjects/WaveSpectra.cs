/*
 * Holds directional wave spectra and a forecast record built around them. SpectraMatrix stores
 * energy values in one flat array, row by row per frequency, so direction index d and frequency
 * index f sit at d + f * MatrixWidth. The public constructor reorders raw directions into
 * ascending order, while FromRaw keeps the arrays exactly as given. FindLocalMaximas and Get both
 * read that layout. WaveSpectra.Interpolate blends two matrices cell by cell into a new one built
 * with FromRaw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ReefExplorer;
using Obviria.Core;

namespace Obviria.BusinessObjects;

public class SpectraMatrix {

    public double[] Frequencies { get; private set; }

    public double[] DirectionsDegree { get; private set; }

    public double[] Spectra { get; private set; }

    public double DirectionStep { get; private set; }
    public int MatrixWidth { get; private set; }

    /// <summary>
    /// Stores the given arrays themselves, with no reordering or copying. The directions must
    /// therefore already ascend evenly and hold at least two entries, because DirectionStep reads
    /// the first two.
    /// </summary>
    public static SpectraMatrix FromRaw(double[] frequency, double[] directions, double[] efth) {
        return new SpectraMatrix() {
            Frequencies = frequency,
            DirectionsDegree = directions,
            Spectra = efth,
            MatrixWidth = directions.Length,
            DirectionStep = directions[1] - directions[0]
        };
    }

    private SpectraMatrix() {

    }

    /// <summary>
    /// Copies columns so that DirectionsDegree ascends. For each sorted direction, FindIndex finds
    /// its original column, and that column is copied for every frequency. Example: directions {90,
    /// 0, 180} sort to {0, 90, 180}, so original column 1 becomes column 0.
    /// </summary>
    public SpectraMatrix(double[] frequency, double[] directions, double[] efth) {
        this.Frequencies = frequency;
        this.DirectionsDegree = directions;
        this.MatrixWidth = directions.Length;


        // On s'assure que les directions sont dans l'ordre d'arrivée
        List<double> currentDirections = new List<double>(directions);
        List<double> orderedDirections = new List<double>(directions);
        orderedDirections = orderedDirections.OrderBy(x => x).ToList();

        this.Spectra = new double[this.MatrixWidth * frequency.Length];

        double max = 0;
        for (int dir = 0; dir < orderedDirections.Count; dir++) {
            int idx = currentDirections.FindIndex(x => x == orderedDirections[dir]);

            for (int freqidx = 0; freqidx < frequency.Length; freqidx++) {
                // The source is read with the original column order but the same row width.
                double val = efth[idx + (freqidx * directions.Length)];
                if (val > max) {
                    max = val;
                }
                this.Spectra[dir + (freqidx * directions.Length)] = val;
            }
        }

        this.DirectionsDegree = orderedDirections.ToArray();

        // Get divides a heading by this step to find its column, so the directions must be evenly
        // spaced.
        this.DirectionStep = this.DirectionsDegree[1] - this.DirectionsDegree[0];
    }

    /// <summary>
    /// Scans every cell except the two lowest and two highest frequency rows. A cell is kept when
    /// no neighbour in the window from two steps below to one step above, in both direction and
    /// frequency, holds a larger value. Ties still count as maxima, and values at or below 0.05 are
    /// dropped. Each result is (direction in degrees, frequency, value).
    /// </summary>
    public List<(double directionDegre, double frequence, double value)> FindLocalMaximas() {

        List<(double directionDegre, double frequence, double value)> r = new List<(double directionDegre, double frequence, double value)>();

        int nbDir = this.DirectionsDegree.Length;
        int nbFreq = this.Frequencies.Length;

        int haf = 2;

        for (int di = 0; di < nbDir; di++) {
            for (int fq = haf; fq < nbFreq - haf; fq++) {

                double val = this.Spectra[di + (fq * nbDir)];

                bool isLocalMax = true;
                for (int ndi = (di - haf); ndi < (di + haf); ndi++) {
                    for (int nfq = (fq - haf); nfq < (fq + + haf); nfq++) {
                        
                        // C# % keeps the sign of the left operand, so -1 % nbDir is -1, and adding
                        // nbDir lifts it to the last column; direction therefore wraps around.
                        int ndiUsed = ndi % nbDir;
                        if (ndiUsed < 0) {
                            ndiUsed += nbDir;
                        }

                        if (ndi == di && nfq == fq) {
                            continue;
                        }

                        if (this.Spectra[ndiUsed + (nfq * nbDir)] > val) {
                            isLocalMax = false;
                        }
                    }
                }


                if (isLocalMax) {
                    if (val <= 0.05) {
                        continue;
                    }
                    (double, double, double) vt = (this.DirectionsDegree[di], 
                                                   this.Frequencies[fq],
                                                   val);

                    r.Add(vt);
                }
            }
        }

        return r;

    }

    /// <summary>
    /// This is a bilinear lookup. The first frequency greater than the request picks the upper row,
    /// and pente is the fraction between the two rows. Example: frequencies {0.05, 0.1, 0.15} and
    /// request 0.12 give low 1 and pente 0.4. A request below the first row clamps to row 0, and
    /// one at or past the last row uses the top row with pente 1.
    /// </summary>
    public double Get(double dirDeg, double frequency) {

        try {
            bool found = false;
            int fidx = 0;
            foreach (double d in this.Frequencies) {
                if (d > frequency) {
                    found = true;
                    break;
                }
                fidx++;
            }

            int low;
            float pente;

            if (fidx == 0) {
                low = 0;
                pente = 0;
            } else if (!found) {
                low = this.Frequencies.Length - 2;
                pente = 1;
            } else {
                low = fidx - 1;
                pente = (float)((frequency - this.Frequencies[low]) / (this.Frequencies[low + 1] - this.Frequencies[low]));
            }

            // The column is dirDeg / DirectionStep, which treats column 0 as 0 degrees. Example:
            // step 10 and heading 25 give column 2 with dirPente 0.5, which averages columns 2 and
            // 3.
            int dirLowIdx = (int)(dirDeg / this.DirectionStep);
            double dirPente = ((dirDeg / this.DirectionStep) - dirLowIdx);

            double val = this.Spectra[dirLowIdx + (low * this.MatrixWidth)] * (1 - pente) + this.Spectra[dirLowIdx + ((low + 1) * this.MatrixWidth)] * (pente);

            // The upper column wraps from the last direction back to the first.
            int dirHighIdx = (dirLowIdx + 1) % this.DirectionsDegree.Length;
            double valHigh = this.Spectra[dirHighIdx + (low * this.MatrixWidth)] * (1 - pente) + this.Spectra[dirHighIdx + ((low + 1) * this.MatrixWidth)] * (pente);

            return val * (1.0 - dirPente) + valHigh * dirPente;
        } catch{
            return 0;
        }
    }

}

public class WaveSpectra {

    public Obviria.Core.LatLon Position { get; set; }
    public string StationId { get; set; }
    public string StationName { get; set; }

    public DateTime Date { get; set; }

    public Angle WindDirection { get; set; }

    public Speed WindSpeed  { get; set; }

    public Angle CurrentDirection { get; set; }

    public Speed CurrentSpeed { get; set; }

    public SpectraMatrix SpectraMatrix { get; set; }

    /// <summary>
    /// Each period is 1 / frequency, rebuilt on every read, so 0.1 gives 10.
    /// </summary>
    public double[] Periods {
        get {

            double[] p = new double[this.SpectraMatrix.Frequencies.Length];
            for(int i = 0; i < this.SpectraMatrix.Frequencies.Length; i++) {
                p[i] = 1.0 / this.SpectraMatrix.Frequencies[i];
            }
            return p;
        }

    }

    public double MaxValue { get; set; }

    /// <summary>
    /// A coef of 0 reproduces a and a coef of 1 reproduces b. Scalars and every spectra cell blend
    /// linearly, and angles go through Angle.Interpolate. Position, station and the grid come from
    /// a alone, so b must share a's grid and array length. Example: coef 0.25 gives 0.75 * a + 0.25
    /// * b and a date a quarter of the way from a.Date to b.Date.
    /// </summary>
    public static WaveSpectra Interpolate(WaveSpectra a, WaveSpectra b, double coef) {
        double c1 = 1.0 - coef;

        WaveSpectra ws = new WaveSpectra() {
            CurrentDirection = Angle.Interpolate(a.CurrentDirection, b.CurrentDirection, coef),
            CurrentSpeed = Speed.FromKilometerHour(a.CurrentSpeed.SpeedKmH * c1 + b.CurrentSpeed.SpeedKmH * coef),
            Date = a.Date.AddSeconds((b.Date - a.Date).TotalSeconds * coef),
            MaxValue = a.MaxValue * c1 + b.MaxValue * coef,
            Position = a.Position,
            StationId = a.StationId,
            StationName = a.StationName,
            WindDirection = Angle.Interpolate(a.WindDirection, b.WindDirection, coef),
            WindSpeed = Speed.FromKilometerHour(a.WindSpeed.SpeedKmH * c1 + b.WindSpeed.SpeedKmH * coef)
        };

        var nbSpectra = a.SpectraMatrix.Spectra.Length;
        double[] spectra = new double[nbSpectra];
        for(int i = 0; i < nbSpectra; i++) {
            spectra[i] = a.SpectraMatrix.Spectra[i] * c1 + b.SpectraMatrix.Spectra[i] * coef;
        }

        SpectraMatrix matrix = SpectraMatrix.FromRaw(a.SpectraMatrix.Frequencies, a.SpectraMatrix.DirectionsDegree, spectra);
        ws.SpectraMatrix = matrix;

        return ws;
    }
}
