using System.Windows;
using System.Windows.Input;
using System.Windows.Markup;

namespace DravoLio.Behaviors
{
    /// <summary>
    /// 通过xaml绑定路由事件中的command
    /// </summary>
    [MarkupExtensionReturnType(typeof(ICommand))]
    public partial class CommandBingExtension : MarkupExtension
    {
        public CommandBingExtension()
        {
        }

        /// <summary>
        /// Lets XAML pass the command name as a positional argument.
        /// </summary>
        public CommandBingExtension(string commandName)
        {
            this.CommandName = commandName;
        }

        public string CommandName { set; get; }
    }
}
