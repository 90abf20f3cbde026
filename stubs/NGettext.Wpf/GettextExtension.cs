// Stands in here for the NGettext.Wpf library: a small replacement written from this code base's calls.
// It hands on to NGettext (Catalog). This is not the maker's code.

using System;
using System.Windows.Markup;

namespace NGettext.Wpf
{
    /// <summary>XAML markup extension {wpf:Gettext msgid}: the translation of msgid in the current culture.</summary>
    [MarkupExtensionReturnType(typeof(string))]
    public class GettextExtension : MarkupExtension
    {
        public GettextExtension()
        {
        }

        public GettextExtension(string msgId)
        {
            MsgId = msgId;
        }

        [ConstructorArgument("msgId")]
        public string MsgId { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Translation._(MsgId);
        }
    }
}
