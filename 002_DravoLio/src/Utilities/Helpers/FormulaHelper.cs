using System;
using System.Collections.Generic;
using System.Linq;

namespace DravoLio.Utilities.Helpers
{
    /// <summary>
    /// Checks the effect formulas of the BE module against the columns of the data set. The
    /// syntax is the one the module writes itself:
    /// a term is one column, or columns joined by "*" (interaction), optionally followed by a
    /// nesting in angle brackets, e.g. "period&lt;cluster&gt;" or "subject&lt;cluster*sequence&gt;";
    /// a "formula" is terms joined by "+", where the term "1" is the intercept ("time + 1");
    /// a "subject" is a single term;
    /// a "group" is a single term without nesting.
    /// Any other input type is checked as a "formula".
    /// </summary>
    public class FormulaHelper
    {
        private const string INPUT_TYPE_SUBJECT = "subject";
        private const string INPUT_TYPE_GROUP = "group";
        private const string INTERCEPT = "1";

        /// <summary>
        /// Returns true when the input is a valid formula of the given type. On false, variablesN
        /// lists the unknown column names and the malformed terms, joined by ", ", or stays empty
        /// when the input is empty. Column names are compared with case.
        /// </summary>
        /// <param name="input">Formula text.</param>
        /// <param name="inputType">"formula", "subject" or "group".</param>
        /// <param name="columnNames">Columns of the data set.</param>
        /// <param name="variablesN">Unknown names and malformed terms found.</param>
        public static bool CheckInput(string input, string inputType, string[] columnNames, ref string variablesN)
        {
            variablesN = string.Empty;
            if (string.IsNullOrWhiteSpace(input))
            {
                return false;
            }

            HashSet<string> columns = new HashSet<string>(columnNames ?? new string[0], StringComparer.Ordinal);
            List<string> invalidParts = new List<string>();
            string[] terms = input.Split('+');
            bool isFormula = inputType != INPUT_TYPE_SUBJECT && inputType != INPUT_TYPE_GROUP;

            // Only a formula may add terms; for the other types the whole input is the offender.
            if (!isFormula && terms.Length > 1)
            {
                variablesN = input.Trim();
                return false;
            }

            foreach (string rawTerm in terms)
            {
                string term = rawTerm.Trim();
                if (term.Length == 0)
                {
                    // "a + + b", "+ a" or "a +".
                    AddDistinct(invalidParts, "+");
                    continue;
                }
                // A column whose name holds an operator character is still accepted as a whole.
                if (columns.Contains(term) || (isFormula && term == INTERCEPT))
                {
                    continue;
                }
                CheckTerm(term, inputType != INPUT_TYPE_GROUP, columns, invalidParts);
            }

            variablesN = string.Join(", ", invalidParts);
            return invalidParts.Count == 0;
        }

        /// <summary>
        /// Checks "a*b" or "a*b&lt;c*d&gt;". A malformed term is added whole; otherwise each unknown
        /// column is added.
        /// </summary>
        private static void CheckTerm(string term, bool allowNesting, HashSet<string> columns, List<string> invalidParts)
        {
            string effect = term;
            string nesting = null;
            int open = term.IndexOf('<');
            if (open >= 0)
            {
                int close = term.IndexOf('>');
                // One pair only, closed at the very end of the term.
                if (!allowNesting || close != term.Length - 1
                    || term.IndexOf('<', open + 1) >= 0 || term.IndexOf('>', close + 1) >= 0)
                {
                    AddDistinct(invalidParts, term);
                    return;
                }
                effect = term.Substring(0, open);
                nesting = term.Substring(open + 1, close - open - 1);
            }
            else if (term.IndexOf('>') >= 0)
            {
                AddDistinct(invalidParts, term);
                return;
            }

            List<string> factors = SplitFactors(effect);
            if (nesting != null)
            {
                List<string> nestingFactors = SplitFactors(nesting);
                if (nestingFactors == null)
                {
                    factors = null;
                }
                else if (factors != null)
                {
                    factors.AddRange(nestingFactors);
                }
            }
            if (factors == null)
            {
                AddDistinct(invalidParts, term);
                return;
            }

            foreach (string factor in factors)
            {
                if (!columns.Contains(factor))
                {
                    AddDistinct(invalidParts, factor);
                }
            }
        }

        /// <summary>
        /// Splits "a * b" into its trimmed columns, or returns null when a part is empty.
        /// </summary>
        private static List<string> SplitFactors(string text)
        {
            List<string> factors = text.Split('*').Select(factor => factor.Trim()).ToList();
            if (factors.Any(factor => factor.Length == 0))
            {
                return null;
            }
            return factors;
        }

        private static void AddDistinct(List<string> parts, string part)
        {
            if (!parts.Contains(part))
            {
                parts.Add(part);
            }
        }
    }
}
