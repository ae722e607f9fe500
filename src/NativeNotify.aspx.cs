/*
 * Hands every load of this page to a NativeNotify built around it, and ProcessNotify on that
 * object does the request's work.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using WxPayAPI.lib;

namespace WxPayAPI
{
    public partial class NativeNotifyPage : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            NativeNotify nativeNotify = new NativeNotify(this);
            nativeNotify.ProcessNotify();
        }
    }
}
