using System.Windows;

namespace HTMLConverter
{
    /// <summary>
    /// Represents the type of HTML token that we found while scanning the input.
    /// These values have been taken from the HTMLScanner.cs class
    /// </summary>
    internal enum HtmlTokenType
    {
        /// <summary>
        /// Members take implicit values from zero in declaration order, so inserting one shifts
        /// every later value.
        /// </summary>
        OpeningTagStart,    // '<' when not followed by '/'              
        ClosingTagStart,    // '<' when followed by '/'
        TagEnd,             // '>'
        EmptyTagEnd,        // '/>'
        EqualSign,          // '='
        Name,               // consequent sequence of letters, hyphens or semicolons
        Atom,               // either attribute value or unquoted text + consecutive spaces and dashes
        Text,               // Combination of Atom and Name tokens. Not produced explicitly by scanner.
        Comment,            // &lt;!-- xxx -->
        EOF                 // the end of the input                

    }
}
