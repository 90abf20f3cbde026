namespace HTMLConverter
{
    /// <summary>
    /// Lexical states for Html tokenizer.
    /// </summary>
    internal enum HtmlTokenType
    {
        /// <summary>
        /// Token kinds produced by the HTML tokenizer; EOF marks the end of input.
        /// </summary>
        OpeningTagStart,
        ClosingTagStart,
        TagEnd,
        EmptyTagEnd,
        EqualSign,
        Name,
        Atom,
        Text,
        Comment,
        EOF
    }
}
