using System;
using System.Windows.Data;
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

        /// <summary>
        /// Binds the target to the command of that name on its DataContext.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return new Binding(CommandName).ProvideValue(serviceProvider);
        }
    }
}
