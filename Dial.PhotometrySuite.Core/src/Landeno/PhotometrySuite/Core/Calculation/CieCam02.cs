/*
 * Converts colours between CIE XYZ and the CIECAM02 appearance model with its CAM02-UCS form,
 * using viewing-condition factors copied once at construction. The WhitePoint setter computes and
 * caches the achromatic response of the white. GetXyzFromCam02, and through it GetXyzFromCam02Ucs,
 * reads that cache and the stored white, so a white must be set before any inverse conversion.
 * GetCam02UcsFromXyz takes its white as an argument instead. Both directions share the private
 * steps: CAT02 cone responses, degree-of-adaptation scaling, Hunt-Pointer-Estevez space and the
 * compressive luminance nonlinearity.
 */
using Dial.PhotometrySuite.Core.Public;
using System;

namespace Dial.PhotometrySuite.Core.Calculation
{
    internal class CieCam02
    {
        /// <summary>
        /// Achromatic response of the white, written only by the WhitePoint setter and read by
        /// GetXyzFromCam02; it stays zero until a white is set.
        /// </summary>
        private double _aWhite;
        private CieXYZ _whitePoint;
        private readonly double _d;
        private readonly double _fl;
        private readonly double _n;
        private readonly double _nc;
        private readonly double _nbb; // Ncb = Nbc
        private readonly double _c;
        private readonly double _z;

        /// <summary>
        /// Each matrix is stored row-major as nine values, so entries 0 to 2 form the first row.
        /// These are the CIECAM02 CAT02 and Hunt-Pointer-Estevez matrices and their inverses.
        /// </summary>
        private readonly double[] _mCat02 =
        {
             0.7328, 0.4296, -0.1624,
            -0.7036, 1.6975,  0.0061,
             0.0030, 0.0136,  0.9834
        };

        private readonly double[] _mCat02Inv =
        {
             1.096124, -0.278869,  0.182745,
             0.454369,  0.473533,  0.072098,
            -0.009628, -0.005698,  1.015326
        };

        private readonly double[] _mHpe =
        {
             0.38971, 0.68898, -0.07868,
            -0.22981, 1.18340,  0.04641,
             0.00000, 0.00000,  1.00000
        };

        private readonly double[] _mHpeInv =
        {
             1.910197, -1.112124, 0.201908,
             0.370950,  0.629054, -0.000008,
             0.000000,  0.000000,  1.000000
        };

        /// <summary>
        /// Maps the achromatic term and the opponent values a and b to post-adaptation cone
        /// responses in GetXyzFromCam02; its first column multiplies the achromatic term.
        /// </summary>
        private readonly double[] _aabCat02Lms =
        {
             0.32787,  0.32145,   0.20527,
             0.32787, -0.63507,  -0.18603,
             0.32787, -0.15681, -4.49038
        };

        public CieCam02(ViewingConditions conditions)
        {
            _d = conditions.D;
            _fl = conditions.FL;
            _n = conditions.N;
            _nc = conditions.SNc;
            _nbb = conditions.Nbb;
            _c = conditions.Sc;
            _z = conditions.Z;
        }

        public CieCam02(ViewingConditions conditions, CieXYZ whitePoint) : this(conditions)
        {
            WhitePoint = whitePoint;
        }

        public CieXYZ WhitePoint
        {
            set
            {
                double cr1, cg1, cb1;
                GetRgbValues(value, out cr1, out cg1, out cb1);
                double crc1, cgc1, cbc1;
                // The white is adapted against itself, so with D of 1 each channel scales to the
                // white's Y before the nonlinearity.
                GetCorrespondingRgb(cr1, cg1, cb1, cr1, cg1, cb1, value.Y, out crc1, out cgc1, out cbc1);

                double rw1, gw1, bw1;
                GetAdaptedRgbValues(crc1, cgc1, cbc1, out rw1, out gw1, out bw1);
                _whitePoint = value;
                // Achromatic response A of the white, which GetXyzFromCam02 scales by lightness to
                // recover the test colour's achromatic response.
                _aWhite = (2 * rw1 + gw1 + 0.05 * bw1 - 0.305) * _nbb;
            }
            get { return _whitePoint; }
        }

        public CieXYZ GetXyzFromCam02(CieCam cam)
        {
            var jp = cam.J / 100.0;
            var cp = cam.GetCFromM(_fl);
            // Inverts C = t^0.9 · sqrt(J/100) · (1.64 − 0.29^n)^0.73 to get the intermediate t.
            var c = Math.Pow(cp / (Math.Sqrt(jp) * Math.Pow(1.64 - Math.Pow(0.29, _n), 0.73)), 1 / 0.9);
            var hRadian = cam.H.ToRadian();
            var et = 0.25 * (Math.Cos(hRadian + 2.0) + 3.8);
            // Recovers the test's achromatic response as A = Aw · (J/100)^(1/(c·z)).
            var aw1 = _aWhite * Math.Pow(jp, 1.0 / (_c * _z));
            double ca = 0;
            double cb = 0;
            var p1 = 100000.0 / 26 * _nc * _nbb * et / c;
            var p2 = aw1 / _nbb + 0.305;
            const double p5 = 21.0 / 20.0;
            var sh = Math.Sin(hRadian);
            var ch = Math.Cos(hRadian);
            // With t of zero, a and b stay zero and the colour comes out achromatic.
            if (c != 0) // grey if zero
            {
                var p4 = p2 * (2.0 + p5) * 460.0 / 1403;
                // Solving through whichever of sin h and cos h is larger in magnitude keeps the
                // divisor away from zero. For example, at h = 90° cos is zero and the sine branch
                // is taken.
                if (Math.Abs(sh) >= Math.Abs(ch))
                {
                    GetAandBWhenSinGreaterAsCos(sh, ch, p1, p5, p4, ref ca, ref cb);
                }
                else
                {
                    GetAandBWhenCosGreaterAsSin(sh, ch, p1, p5, p4, ref ca, ref cb);
                }
            }

            // Converting to XYZ
            var ra = _aabCat02Lms[0]*p2 + _aabCat02Lms[1]*ca + _aabCat02Lms[2]*cb;
            var ga = _aabCat02Lms[3]*p2 + _aabCat02Lms[4]*ca + _aabCat02Lms[5]*cb;
            var ba = _aabCat02Lms[6]*p2 + _aabCat02Lms[7]*ca + _aabCat02Lms[8]*cb;

            var raInv = InvertAdaptLuminance(ra);
            var gaInv = InvertAdaptLuminance(ga);
            var baInv = InvertAdaptLuminance(ba);

            // The third row of the inverse Hunt-Pointer-Estevez matrix is (0, 0, 1), so blue
            // passes through unchanged.
            var r1N = _mHpeInv[0]*raInv + _mHpeInv[1]*gaInv + _mHpeInv[2]*baInv;
            var g1N = _mHpeInv[3]*raInv + _mHpeInv[4]*gaInv + _mHpeInv[5]*baInv;
            var b1N = baInv;

            var r1 = _mCat02[0]*r1N + _mCat02[1]*g1N + _mCat02[2]*b1N;
            var g1 = _mCat02[3]*r1N + _mCat02[4]*g1N + _mCat02[5]*b1N;
            var b1 = _mCat02[6]*r1N + _mCat02[7]*g1N + _mCat02[8]*b1N;

            double rw, gw, bw;
            GetRgbValues(_whitePoint, out rw, out gw, out bw);
            // Undoes the degree-of-adaptation scaling of GetCorrespondingRgb using the stored
            // white, which therefore must have been set.
            var r1Inv = r1/(_d*_whitePoint.Y/rw + 1 - _d);
            var g1Inv = g1/(_d*_whitePoint.Y/gw + 1 - _d);
            var b1Inv = b1/(_d*_whitePoint.Y/bw + 1 - _d);

            var x1 = _mCat02Inv[0]*r1Inv + _mCat02Inv[1]*g1Inv + _mCat02Inv[2]*b1Inv;
            var y1 = _mCat02Inv[3]*r1Inv + _mCat02Inv[4]*g1Inv + _mCat02Inv[5]*b1Inv;
            var z1 = _mCat02Inv[6]*r1Inv + _mCat02Inv[7]*g1Inv + _mCat02Inv[8]*b1Inv;

            return new CieXYZ(x1, y1, z1);
        }

        public CieXYZ GetXyzFromCam02Ucs(CieCamUcs camUcs)
        {
            var ucs = new UcsConversion();
            var cam02 = ucs.ToCam(camUcs);
            return GetXyzFromCam02(cam02);
        }

        public CieCamUcs GetCam02UcsFromXyz(CieXYZ white, CieXYZ test)
        {
            // Adaptation
            // sensor to cone response
            double r1, g1, b1;
            GetRgbValues(test, out r1, out g1, out b1);

            double rw1, gw1, bw1;
            GetRgbValues(white, out rw1, out gw1, out bw1);

            // corresponding adaption space
            double rc1, gc1, bc1; //test
            // Test and white both adapt against the same white, so the white's own adapted values
            // give the lightness reference.
            GetCorrespondingRgb(r1, g1, b1, rw1, gw1, bw1, white.Y, out rc1, out gc1, out bc1);
            double rwc1, gwc1, bwc1; //white
            GetCorrespondingRgb(rw1, gw1, bw1, rw1, gw1, bw1, white.Y, out rwc1, out gwc1, out bwc1);

            // Calculate Color Appearance Model 02
            double ra1, ga1, ba1;    //test
            GetAdaptedRgbValues(rc1, gc1, bc1, out ra1, out ga1, out ba1);
            double raw1, gaw1, baw1; //white
            GetAdaptedRgbValues(rwc1, gwc1, bwc1, out raw1, out gaw1, out baw1);

            // t and p are the CIECAM02 opponent coordinates a and b.
            var t = ra1 - 12*ga1/11 + ba1/11;
            var p = (ra1 + ga1 - 2*ba1)/9;
            var hue = GetHueAngle(t, p);

            var hr = hue.ToRadian();
            var et = 0.25*(Math.Cos(hr + 2.0) + 3.8);
            var p1 = 100000.0/26*_nc*_nbb*(et*Math.Sqrt(t*t + p*p))/(ra1 + ga1 + 1.05*ba1);
            var aw = (2*ra1 + ga1 + 0.05*ba1 - 0.305)*_nbb;
            var aw1 = (2*raw1 + gaw1 + 0.05*baw1 - 0.305)*_nbb;

            // J is 100 times the test-to-white ratio of achromatic responses raised to c·z, so the
            // white itself gives J = 100.
            var j = 100*Math.Pow(aw/aw1, _c*_z);
            var c = Math.Pow(p1, 0.9)*Math.Sqrt(j/100)*Math.Pow(1.64 - Math.Pow(0.29, _n), 0.73);
            var m = c*Math.Pow(_fl, 0.25);
            var cCam = new CieCam(j, m, hue);
            var ucsConversion = new UcsConversion();
            var camUcs = ucsConversion.ToUcs(cCam);
            return camUcs;
        }

        public void GetHueComposition(CieCamUcs camUcs, out double r, out double y, out double g, out double b)
        {
            GetHueComposition(camUcs.GetHueInDegree(), out r, out y, out g, out b);
        }

        public void GetHueComposition(double hueInDegree, out double r, out double y, out double g, out double b)
        {
            var h = GetHueComposition(hueInDegree);
            // Splits hue quadrature H (0 to 400) into shares of the two neighbouring unique hues
            // that sum to 100. For example, H = 150 gives y = 50 and g = 50, and H = 385.9 gives r
            // = 85.9 and b = 14.1.
            r = h > 300.0 ? h - 300 : h < 100 ? 100 - h : 0;
            y = h <= 100.0 ? h : h < 200 ? 200 - h : 0;
            g = h > 100.0 && h <= 200 ? h - 100 : h > 200.0 && h < 300.0 ? 300 - h : h <= 100.0 ? 0 : 0;
            b = h > 300.0 ? 400 - h : h > 200 ? h - 200 : 0;
        }

        private double GetHueAngle(double a, double b)
        {
            // Scales atan2 by Std.C360Degree over 2π and adds Std.C360Degree when b is negative,
            // so negative angles wrap to the top of the range.
            var hueAngle = Std.C360Degree/(2*Math.PI)*Math.Atan2(b, a);
            return b >= 0 ? hueAngle : hueAngle + Std.C360Degree;
        }

        private void GetAandBWhenSinGreaterAsCos(double sinHue, double cosHue, double p1, double p3, double n, ref double a, ref double b)
        {
            // Solves for b first by dividing by sin h, then gets a as b·cos h/sin h. Here n is the
            // achromatic term p2 scaled by (2 + 21/20)·460/1403.
            var p4 = p1/sinHue;
            var p5 = p4 + (2 + p3)*(220.0/1403)*(cosHue/sinHue) - (27.0/1403) + p3*(6300.0/1403);
            b = n/p5;
            a = b*cosHue/sinHue;
        }

        private void GetAandBWhenCosGreaterAsSin(double sinHue, double cosHue, double p1, double p3, double n, ref double a, ref double b)
        {
            // Mirror of the sine branch: solves for a by dividing by cos h, then sets b = a·sin
            // h/cos h.
            var p4 = p1/cosHue;
            var p5 = p4 + (2 + p3)*(220.0/1403) - sinHue/cosHue*((27.0/1403) - p3*(6300.0/1403));
            a = n/p5;
            b = a*sinHue/cosHue;
        }

        private void GetRgbValues(CieXYZ cie, out double r, out double g, out double b)
        {
            r = _mCat02[0]*cie.X + _mCat02[1]*cie.Y + _mCat02[2]*cie.Z;
            g = _mCat02[3]*cie.X + _mCat02[4]*cie.Y + _mCat02[5]*cie.Z;
            b = _mCat02[6]*cie.X + _mCat02[7]*cie.Y + _mCat02[8]*cie.Z;
        }

        private void GetCorrespondingRgb(double r, double g, double b, double rw, double gw, double bw, double y,
            out double rp,
            out double gp, out double bp)
        {
            // Scales each cone response by D·Y/white channel + 1 − D. With D = 1 and the white
            // itself as input, every channel becomes Y, so the white maps to equal responses.
            var c1 = (_d*y/rw + 1 - _d)*r;
            var c2 = (_d*y/gw + 1 - _d)*g;
            var c3 = (_d*y/bw + 1 - _d)*b;
            var r1 = _mCat02Inv[0]*c1 + _mCat02Inv[1]*c2 + _mCat02Inv[2]*c3;
            var g1 = _mCat02Inv[3]*c1 + _mCat02Inv[4]*c2 + _mCat02Inv[5]*c3;
            var b1 = _mCat02Inv[6]*c1 + _mCat02Inv[7]*c2 + _mCat02Inv[8]*c3;
            rp = _mHpe[0]*r1 + _mHpe[1]*g1 + _mHpe[2]*b1;
            gp = _mHpe[3]*r1 + _mHpe[4]*g1 + _mHpe[5]*b1;
            bp = b1;
        }

        private void GetAdaptedRgbValues(double r, double g, double b, out double ra, out double ga, out double ba)
        {
            // Negative responses are clamped to zero because Math.Pow with the 0.42 exponent
            // returns NaN for a negative base.
            if (r < 0)
            {
                r = 0;
            }
            if (g < 0)
            {
                g = 0;
            }
            if (b < 0)
            {
                b = 0;
            }
            ra = AdaptLuminance(r);
            ga = AdaptLuminance(g);
            ba = AdaptLuminance(b);
        }

        private double AdaptLuminance(double coneResponse)
        {
            var c = Math.Pow(_fl*coneResponse/100, 0.42);
            var p = 400*c;
            // Compresses a response into the range from 0.1 toward 400.1; zero input gives 0.1.
            return p/(c + 27.13) + 0.1;
        }

        private double InvertAdaptLuminance(double coneResponse)
        {
            double z;
            var c = coneResponse - 0.1;
            // Inverse of AdaptLuminance. The sign of the response minus 0.1 is kept apart and the
            // power is taken of its magnitude, so exactly 0.1 maps back to zero.
            if (c > 0)
            {
                z = 1;
            }
            else if (c < 0)
            {
                z = -1;
            }
            else
            {
                z = 0;
            }
            var c1 = Math.Abs(c);
            // Only magnitudes below 400 give a finite result.
            var c2 = Math.Pow(27.13*c1/(400 - c1), 1/0.42);
            return z*100/_fl*c2;
        }

        private double GetHueComposition(double hueInDegree)
        {
            var h = hueInDegree;
            // Piecewise hue quadrature between the CIECAM02 unique hues at 20.14°, 90°, 164.25°
            // and 237.53°. Angles below 20.14° map into 385.9 up to 400: for example, 0° gives
            // 385.9 and 90° gives 100.
            if (hueInDegree < 20.14)
            {
                var e = h/0.856 + (20.14 - h)/0.8;
                return 385.9 + 14.1*h/0.856/e;
            }
            if (h < 90)
            {
                return 100.0*(h - 20.14)/0.8/((h - 20.14)/0.8 + (90 - h)/0.7);
            }
            if (h < 164.25)
            {
                return 100.0 + 100.0*(h - 90)/0.7/((h - 90)/0.7 + (164.25 - h)/1.0);
            }
            if (h < 237.53)
            {
                return 200.0 + 100.0*(h - 164.25)/1.0/((h - 164.25)/1 + (237.53 - h)/1.2);
            }
            return 300.0 + 85.9*(h - 237.53)/1.2/((h - 237.53)/1.2 + (360 - h)/0.856);
        }
    }
}
