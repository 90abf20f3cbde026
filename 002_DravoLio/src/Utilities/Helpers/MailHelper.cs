using System;
using System.Net;
using System.Net.Mail;
using System.Text;
using DravoLio.Utilities.Commons;
using static NGettext.Wpf.Translation;

namespace DravoLio.Utilities.Helpers
{
    /// <summary>
    /// Error reports: as an HTML page, and sent by mail to customer service.
    /// </summary>
    public class MailHelper
    {
        private static NLog.Logger _logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Customer service address, the one the studio names in its failure messages.
        /// </summary>
        private const string SupportAddress = "support@vendor.example";

        /// <summary>
        /// Mails the HTML report from the user's address to customer service. The SMTP server
        /// (host, port, credentials) is the one set in the system.net/mailSettings section of the
        /// program's configuration file; a send failure reaches the caller.
        /// </summary>
        public static void Send(string from, string message, Exception exception)
        {
            using (MailMessage mail = new MailMessage(from, SupportAddress))
            using (SmtpClient client = new SmtpClient())
            {
                mail.Subject = GetReportTitle();
                mail.SubjectEncoding = Encoding.UTF8;
                mail.Body = CreateHtmlReport(message, exception);
                mail.BodyEncoding = Encoding.UTF8;
                mail.IsBodyHtml = true;
                client.Send(mail);
            }
            _logger.Info("错误报告已发送: " + from);
        }

        /// <summary>
        /// HTML page with the version, the time, the user's description and the exception (type,
        /// message, stack trace and inner exceptions), all HTML-encoded.
        /// </summary>
        public static string CreateHtmlReport(string message, Exception exception)
        {
            string title = WebUtility.HtmlEncode(GetReportTitle());
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<!DOCTYPE html>");
            sb.AppendLine("<html>");
            sb.AppendLine("<head><meta charset=\"utf-8\"><title>" + title + "</title></head>");
            sb.AppendLine("<body>");
            sb.AppendLine("<h1>" + title + "</h1>");
            sb.AppendLine("<p>" + WebUtility.HtmlEncode(_("时间")) + ": " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "</p>");
            sb.AppendLine("<h2>" + WebUtility.HtmlEncode(_("问题描述")) + "</h2>");
            sb.AppendLine("<pre>" + WebUtility.HtmlEncode(message) + "</pre>");
            sb.AppendLine("<h2>" + WebUtility.HtmlEncode(_("异常信息")) + "</h2>");
            sb.AppendLine("<pre>" + WebUtility.HtmlEncode(exception?.ToString()) + "</pre>");
            sb.AppendLine("</body>");
            sb.AppendLine("</html>");
            return sb.ToString();
        }

        private static string GetReportTitle()
        {
            return string.Format(_("{0} {1} 错误报告"), "DravoLio Studio", Common.DravolioVersion);
        }
    }
}
