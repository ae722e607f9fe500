/*
 * Answers a form post with JSAPI payment parameters. It reads total_fee and productName, sets a
 * fixed openid and a freshly generated out-trade number on a JsApiPay, and places a unified order.
 * On success it writes the parameter string as JSON; on any exception inside the try it writes the
 * text -1 instead, and both paths end the request through AjaxResponse.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace WxPayAPI.WxPayPages
{
    public class ProductPageAjax : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            HttpResponse myResponse = System.Web.HttpContext.Current.Response;

            //是微信浏览器jsapi支付
            JsApiPay jsApiPay = new JsApiPay(this);
            jsApiPay.openid = "YOUR_OPENID";
            // These form reads sit outside the try, so a missing field (ToString on null) or a
            // non-integer total_fee throws here and never produces the -1 reply.
            jsApiPay.total_fee = int.Parse(Request.Form["total_fee"].ToString());
            string outTradeNo = WxPayApi.GenerateOutTradeNo();
            jsApiPay.out_trade_no = outTradeNo;
            jsApiPay.productName = Request.Form["productName"].ToString();
            try
                {
                    //调用统一下单，获得下单结果
                    WxPayData unifiedOrderResult = jsApiPay.GetUnifiedOrderResult();
                    //wxJsApiParam是jsapi调用的数据
                    string wxJsApiParam = jsApiPay.GetJsApiParameters(outTradeNo, Request.Form["total_fee"].ToString());
                    // The unified-order result is not used further; GetJsApiParameters receives
                    // the same outTradeNo and the raw total_fee text from the form.
                    Log.Debug(this.GetType().ToString(), "wxJsApiParam : " + wxJsApiParam);
                    AjaxResponse(myResponse, wxJsApiParam, true);
                }
                catch (Exception ex)
                {
                    Log.Error(this.GetType().ToString(), "JsApiPayPage下单失败：ex.Message=" + ex.Message+ "|ex.Source=" + ex.Source + "|ex.StackTrace=" + ex.StackTrace);
                    // isJson is false here, so the -1 reply goes out without the JSON content-type
                    // header.
                    AjaxResponse(myResponse, "-1", false);
                }
        }

        /// <summary>
        /// Writes result as the whole response body and completes the request; a null result
        /// becomes an empty body, and isJson only controls whether a JSON UTF-8 content type is
        /// added.
        /// </summary>
        private void AjaxResponse(HttpResponse myResponse, string result, bool isJson = false)
        {
            if (result == null)
            {
                result = "";
            }
            if (isJson)
            {
                myResponse.AddHeader("Content-Type", "application/json;charset=UTF-8");
            }
            // Clear discards any content already buffered, so only result reaches the body.
            myResponse.Clear();
            myResponse.Buffer = true;
            myResponse.Write(result);
            // CompleteRequest makes ASP.NET skip the remaining pipeline events and go straight to
            // EndRequest.
            HttpContext.Current.ApplicationInstance.CompleteRequest();
        }
    }
}
