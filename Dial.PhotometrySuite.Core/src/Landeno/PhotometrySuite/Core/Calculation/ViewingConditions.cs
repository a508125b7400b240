/*
 * Holds fixed CIECAM02 viewing conditions and derives the model factors from them. Every input is
 * set in the constructor and none has a setter.
 */
using System;

namespace Dial.PhotometrySuite.Core.Calculation
{
    internal class ViewingConditions
    {
        public ViewingConditions()
        {
            Yb = 20;
            Sf = 1.0;
            Sc = 0.69;
            SNc = 1.0;
            D = 1.0;
            La = 100;
        }

        public double Yb { get; } // 20% -background luminance

        public double Sf { get; } // 1.0 default surround factor

        public double Sc { get; } // 0.69 default surround factor

        public double SNc { get; } // 1.0 default surround factor

        public double D { get; } // 1.0 day viewing D65

        public double La { get; } // 100 day viewing

        public double N => Yb / 100.0;

        public double Z => 1.48 + Math.Sqrt(N);

        public double K => 1.0 / (5.0 * La + 1);

        public double Ncc => Nbb;

        /// <summary>
        /// With Yb = 20 the ratio N is 0.2, giving Nbb of about 1.0003 and Z of about 1.927; FL
        /// with La = 100 comes to about 0.794.
        /// </summary>
        public double Nbb => 0.725 * Math.Pow(N, -0.2);

        public double FL => 0.2 * Math.Pow(K, 4) * 5 * La + 0.1 * Math.Pow(1 - Math.Pow(K, 4), 2) * Math.Pow(5 * La, 1 / 3.0);
    }
}
