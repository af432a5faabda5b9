/*
 * Serves doubles from one shared 1000-entry table, filled once from a Random seeded with 0, so
 * instances given the same seed return the same sequence.
 */
using System;

namespace Obviria.WidgetImageFactory
{
    public class FastRandom
    {
        private static double[] _Rans = new double[1000];
        private int _Index;
        static FastRandom()
        {
            Random r = new Random(0);
            for (int i = 0; i < 1000; i++)
            {
                _Rans[i] = r.NextDouble();
            }

        }
        public FastRandom(int seed=0)
        {
            // The seed only picks the start offset: seed 1234 starts at index 234, and the first
            // NextDouble returns entry 235.
            this._Index = Math.Abs(seed) % 1000;
        }



        public double NextDouble()
        {
            // After index 999 the index wraps back to 0.
            _Index= (_Index+1) % 1000;
            return _Rans[_Index];
            
        }
    }
}
