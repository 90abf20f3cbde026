/*
 * Dialog that reports an exception. It gives the exception to its view model, shows the
 * exception's message, and fills a second text box with a template for the steps to reproduce it.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using DravoLio.ViewModels;
using Microsoft.Win32;
using Newtonsoft.Json;
using Telerik.Windows.Controls;
using Application = System.Windows.Application;

namespace DravoLio.Views
{
    /// <summary>
    /// A custom RadWindow. 
    /// </summary>
    public partial class ErrorReport : RadWindow
    {
        public ErrorReport(Exception exception) : base()
        {
            this.InitializeComponent();

            (this.DataContext as ErrorReportViewModel).DravolioException = exception;
            // A null exception throws here on Message.
            this.exceptionText.Text = exception.Message;

            StringBuilder sb = new StringBuilder();

            // The template is a heading, a blank line and two numbered step entries for the user
            // to replace.
            sb.AppendLine("操作步骤：");
            sb.AppendLine("");
            sb.AppendLine("1. (步骤一)");
            sb.AppendLine("2. (步骤二)");

            this.fixText.Text = sb.ToString();
        }
    }
}
