using System;
using System.Web;
using System.Web.UI;

namespace NameSpaceX
{
    public static class MessageControl
    {
        public static void ErrMsgX(Exception ex, string Message, bool ShowUser)
        {
            // An empty message stands for the exception's own message.
            string f_message = (Message == "") ? ex.Message : Message;
            Page f_page = (HttpContext.Current == null) ? null : HttpContext.Current.Handler as Page;
            if (ShowUser == true && f_page != null)
            {
                // The Page overload of RegisterStartupScript sends the alert in full and in
                // partial (async) postbacks alike.
                ScriptManager.RegisterStartupScript(f_page, typeof(MessageControl), f_message, "alert(" + HttpUtility.JavaScriptStringEncode(f_message, true) + ");", true);
            }
            else
            {
                // No page is handling a request, e.g. on the control's timer thread.
                Console.Error.WriteLine(f_message);
            }
        }
    }
}
