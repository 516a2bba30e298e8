/*
 * Precomputes easing curves as lookup tables of progress values that run from 0 to 1. Each public
 * property builds its table on first read through GetAnimationArray and caches it in the matching
 * private field. Later reads return the same array instance, so every caller shares one table per
 * curve. Linear is the exception: it is a hand-written two-entry array, while each generated table
 * has 21 entries.
 */
namespace UI.BusinessLogic.Managers
{
    public static class AnimationFunction
    {
        /// <summary>
        /// Only two points, 0 and 1, unlike the 21-sample tables, so any consumer must interpolate
        /// between however many entries it gets.
        /// </summary>
        public static double[] Linear
        {
            get
            {
                if (linear == null)
                {
                    linear = new double[] { 0, 1 };
                }
                return linear;
            }
        }

        /// <summary>
        /// Same lazy pattern as the other curves, with only f squared: the middle sample, at f of
        /// about 0.5, is 0.25.
        /// </summary>
        public static double[] EaseOutQuadratic
        {
            get
            {
                if (easeOutQuadratic == null)
                {
                    easeOutQuadratic = GetAnimationArray(0, 0, 0, 1, 0);
                }
                return easeOutQuadratic;
            }
        }

        public static double[] EaseOutCubic
        {
            get
            {
                if (easeOutCubic == null)
                {
                    easeOutCubic = GetAnimationArray(0, 0, 1, 0, 0);
                }
                return easeOutCubic;
            }
        }

        public static double[] EaseOutQuartic
        {
            get
            {
                if (easeOutQuartic == null)
                {
                    easeOutQuartic = GetAnimationArray(0, 1, 0, 0, 0);
                }
                return easeOutQuartic;
            }
        }

        public static double[] EaseOutQuintic
        {
            get
            {
                if (easeOutQuintic == null)
                {
                    easeOutQuintic = GetAnimationArray(1, 0, 0, 0, 0);
                }
                return easeOutQuintic;
            }
        }

        public static double[] EaseInOutCubic
        {
            get
            {
                if (easeInOutCubic == null)
                {
                    // The curve is -2f³ + 3f², so f = 0.5 gives -0.25 + 0.75 = 0.5, the midpoint
                    // of the S-shaped curve.
                    easeInOutCubic = GetAnimationArray(0, 0, -2, 3, 0);
                }
                return easeInOutCubic;
            }
        }

        public static double[] EaseInOutQuintic
        {
            get
            {
                if (easeInOutQuintic == null)
                {
                    easeInOutQuintic = GetAnimationArray(6, -15, 10, 0, 0);
                }
                return easeInOutQuintic;
            }
        }

        public static double[] EaseInCubic
        {
            get
            {
                if (easeInCubic == null)
                {
                    // The curve is f³ - 3f² + 3f, which equals 1 - (1 - f)³; at f = 0.5 this gives
                    // 0.125 - 0.75 + 1.5 = 0.875.
                    easeInCubic = GetAnimationArray(0, 0, 1, -3, 3);
                }
                return easeInCubic;
            }
        }

        public static double[] EaseInQuartic
        {
            get
            {
                if (easeInQuartic == null)
                {
                    easeInQuartic = GetAnimationArray(0, -1, 4, -6, 4);
                }
                return easeInQuartic;
            }
        }

        public static double[] EaseInQuintic
        {
            get
            {
                if (easeInQuintic == null)
                {
                    easeInQuintic = GetAnimationArray(1, -5, 10, -10, 5);
                }
                return easeInQuintic;
            }
        }

        public static double[] OutInQuartic
        {
            get
            {
                if (outInQuartic == null)
                {
                    outInQuartic = GetAnimationArray(0, 0, 6, -9, 4);
                }
                return outInQuartic;
            }
        }

        public static double[] BackInCubic
        {
            get
            {
                if (backInCubic == null)
                {
                    // The curve is 4f³ - 3f², which dips below zero at first: at f = 0.5 it gives
                    // 0.5 - 0.75 = -0.25 before rising to 1.
                    backInCubic = GetAnimationArray(0, 0, 4, -3, 0);
                }
                return backInCubic;
            }
        }

        public static double[] BackInQuartic
        {
            get
            {
                if (backInQuartic == null)
                {
                    backInQuartic = GetAnimationArray(0, 2, 2, -3, 0);
                }
                return backInQuartic;
            }
        }

        public static double[] OvershootCubic
        {
            get
            {
                if (overshootCubic == null)
                {
                    // The curve is 4f³ - 9f² + 6f, which passes above 1 before settling: at f =
                    // 0.75 it gives 1.6875 - 5.0625 + 4.5 = 1.125.
                    overshootCubic = GetAnimationArray(0, 0, 4, -9, 6);
                }
                return overshootCubic;
            }
        }

        public static double[] OvershootQuartic
        {
            get
            {
                if (overshootQuartic == null)
                {
                    overshootQuartic = GetAnimationArray(0, -2, 10, -15, 8);
                }
                return overshootQuartic;
            }
        }

        public static double[] OutElasticSmall
        {
            get
            {
                if (outElasticSmall == null)
                {
                    // As with every generated curve here, the coefficients sum to 1 (33 - 106 +
                    // 126 - 67 + 15), so the polynomial itself reaches 1 at f = 1 and meets the
                    // forced final entry.
                    outElasticSmall = GetAnimationArray(33, -106, 126, -67, 15);
                }
                return outElasticSmall;
            }
        }

        public static double[] OutElasticBig
        {
            get
            {
                if (outElasticBig == null)
                {
                    outElasticBig = GetAnimationArray(56, -175, 200, -100, 20);
                }
                return outElasticBig;
            }
        }

        /// <summary>
        /// Samples c5·f⁵ + c4·f⁴ + c3·f³ + c2·f² + c1·f at 21 evenly spaced points. There is no
        /// constant term, so the polynomial is 0 at f = 0. The end entries are written directly as
        /// 0 and 1 rather than computed.
        /// </summary>
        private static double[] GetAnimationArray(double c5, double c4, double c3, double c2, double c1)
        {
            // Number of intervals; the table holds one more entry than this, so indexes run from 0
            // to 20.
            var FOps = 20;
            var opF = 1 / (double)FOps;
            var result = new double[FOps + 1];
            result[0] = 0;
            result[FOps] = 1;
            // Starts at the first interior sample, equal to opF; the loop adds opF each step, so f
            // at index x is about x/20, apart from accumulated floating-point rounding.
            double f = 0.05;

            for (int x = 1; x < FOps; x++)
            {
                // a1 through a4 hold f², f³, f⁴ and f⁵ in that order, so c5 multiplies a4, the
                // fifth power, not a1.
                var a1 = f * f;
                var a2 = a1 * f;
                var a3 = a2 * f;
                var a4 = a3 * f;
                result[x] = c5 * a4 + c4 * a3 + c3 * a2 + c2 * a1 + c1 * f;
                f += opF;
            }

            return result;
        }
        /// <summary>
        /// Caches for the lazily built tables; each stays null until its property is first read.
        /// </summary>
        private static double[] linear;
        private static double[] easeOutQuadratic;
        private static double[] easeOutCubic;
        private static double[] easeOutQuartic;
        private static double[] easeOutQuintic;
        private static double[] easeInOutCubic;
        private static double[] easeInOutQuintic;
        private static double[] easeInCubic;
        private static double[] easeInQuartic;
        private static double[] easeInQuintic;
        private static double[] outInQuartic;
        private static double[] backInCubic;
        private static double[] backInQuartic;
        private static double[] overshootCubic;
        private static double[] overshootQuartic;
        private static double[] outElasticSmall;
        private static double[] outElasticBig;
    }
}
