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
        /// invariant culture ("1E-8", "0.0001"), that passes CheckTolerance(double).
        /// </summary>
        public static bool CheckTolerance(string text)
        {
            double value;
            return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value) && CheckTolerance(value);
        }

        /// <summary>
        /// A tolerance is a number greater than 0 and less than 1.
        /// </summary>
        public static bool CheckTolerance(double value)
        {
            return value > 0 && value < 1;
        }
    }
}
