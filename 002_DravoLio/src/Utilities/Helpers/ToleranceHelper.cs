using System.Globalization;

namespace DravoLio.Utilities.Helpers
{
    /// <summary>
    /// Checks the tolerance options of the analysis modules, such as the singularity and the
    /// convergence tolerance of BE ("1E-10", "1E-8").
    /// </summary>
    public class ToleranceHelper
    {
        /// <summary>
        /// Text is a valid tolerance when it is a number in plain or exponent form, read with the
        /// invariant culture ("1E-8", "0.0001"), that passes CheckTolerance(double). Empty text
        /// is not valid.
        /// </summary>
        public static bool CheckTolerance(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return false;
            }

            double value;
            if (!double.TryParse(text.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
            {
                return false;
            }
            return CheckTolerance(value);
        }

        /// <summary>
        /// A tolerance is a finite number greater than 0 and less than 1.
        /// </summary>
        public static bool CheckTolerance(double value)
        {
            if (double.IsNaN(value) || double.IsInfinity(value))
            {
                return false;
            }
            return value > 0 && value < 1;
        }
    }
}
