namespace WxPayAPI
{
    public partial class NativeNotifyPage
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
