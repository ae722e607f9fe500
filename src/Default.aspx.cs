/*
 * Defines a result shape with an integer code and a text message, and a page whose load handler
 * only writes an info log entry.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace WxPayAPI
{
    public class ResultModel
    {
        public int code { get; set; }
        public string message { get; set; }
    }

    public class _Default : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            Log.Info(this.GetType().ToString(), "page load");

        }

    }
}
