/*
 * Builds, signs and sends payment-gateway order requests, and turns their XML replies into
 * key-sorted dictionaries. Each request and reply passes through WxPayData. Fields are set by key,
 * MakeSign hashes them with the merchant key from the shared static config, ToXml serializes them
 * for posting, and FromXml loads a reply and checks its signature. JsApiPay must call
 * GetUnifiedOrderResult before GetJsApiParameters, because the latter reads the stored reply.
 * NativeNotify answers a posted callback by placing an order and writing the gateway reply back as
 * XML.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using System.Web.Script.Serialization;
using System.Web.UI;
using System.Xml;
using WxPayAPI.lib;

namespace WxPayAPI
{
    public class WxPayApi
    {
        /// <summary>
        /// Every call here shares this instance, and MakeSign also reads its key, so replacing it
        /// changes all signatures.
        /// </summary>
        public static IConfig config = new LANNETRAConfig();

        public static WxPayData UnifiedOrder(string tradeType, string body, string outTradeNo, int totalFee, string openid, string productId)
        {
            WxPayData data = new WxPayData();
            data["appid"] = config.GetAppID();
            data["mch_id"] = config.GetMchID();
            // Produces 32 hex characters with no dashes.
            data["nonce_str"] = Guid.NewGuid().ToString("N");
            data["body"] = body;
            data["out_trade_no"] = outTradeNo;
            data["total_fee"] = totalFee;
            data["spbill_create_ip"] = config.GetIp();
            data["notify_url"] = config.GetNotifyUrl();
            data["trade_type"] = tradeType;
            data["openid"] = openid;
            data["product_id"] = productId;
            // Signed only after every other field is set, since MakeSign covers all present
            // non-empty values.
            data["sign"] = data.MakeSign();
            // When the WXPAY_API environment variable is set, it replaces the default gateway base
            // address.
            string url = Environment.GetEnvironmentVariable("WXPAY_API") ?? "https://api.mch.weixin.qq.com";
            // FromXml verifies the reply's signature and throws if it does not match.
            return new WxPayData().FromXml(new WebClient { Encoding = Encoding.UTF8 }.UploadString(url + "/pay/unifiedorder", data.ToXml()));
        }

        public static string GenerateOutTradeNo()
        {
            // Yields 17 digits of local time, down to milliseconds.
            return DateTime.Now.ToString("yyyyMMddHHmmssfff");
        }
    }

    public class Log
    {
        public static void Info(string className, string content)
        {
            Write("INFO " + className + ": " + content);
        }

        public static void Debug(string className, string content)
        {
            Write("DEBUG " + className + ": " + content);
        }

        public static void Error(string className, string content)
        {
            Write("ERROR " + className + ": " + content);
        }

        private static void Write(string line)
        {
            // Appends each line to log.txt in the application root, prefixed with the local
            // timestamp.
            File.AppendAllText(HttpRuntime.AppDomainAppPath + "log.txt", DateTime.Now + " " + line + "\n");
        }
    }

    /// <summary>
    /// Keeps fields sorted by key, which fixes the order that both ToXml and MakeSign use.
    /// </summary>
    public class WxPayData : SortedDictionary<string, object>
    {
        public string ToXml()
        {
            string xml = "<xml>";
            foreach (KeyValuePair<string, object> pair in this)
            {
                // Wraps each value in CDATA and writes it in its default string form.
                xml += "<" + pair.Key + "><![CDATA[" + pair.Value + "]]></" + pair.Key + ">";
            }
            return xml + "</xml>";
        }

        public WxPayData FromXml(string xml)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            foreach (XmlNode node in doc.DocumentElement.ChildNodes)
            {
                this[node.Name] = node.InnerText;
            }
            // A reply with no sign element throws KeyNotFoundException here.
            if ((string)this["sign"] != MakeSign())
            {
                throw new Exception("WxPayData sign error");
            }
            return this;
        }

        public string MakeSign()
        {
            string text = "";
            foreach (KeyValuePair<string, object> pair in this)
            {
                if (pair.Key != "sign" && "" + pair.Value != "")
                {
                    text += pair.Key + "=" + pair.Value + "&";
                }
            }
            // For appid=a, body=b and key K, the hashed text is "appid=a&body=b&key=K", and the
            // MD5 digest becomes 32 uppercase hex characters once the dashes are removed.
            return BitConverter.ToString(MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(text + "key=" + WxPayApi.config.GetKey()))).Replace("-", "");
        }
    }

    public class JsApiPay
    {
        public string openid;
        public int total_fee;
        public string out_trade_no;
        public string productName;
        private WxPayData unifiedOrderResult;

        public JsApiPay(Page page)
        {
        }

        public WxPayData GetUnifiedOrderResult()
        {
            // Stores the reply so GetJsApiParameters can read its appid and prepay_id; the product
            // id is sent empty, which MakeSign skips.
            return unifiedOrderResult = WxPayApi.UnifiedOrder("JSAPI", productName, out_trade_no, total_fee, openid, "");
        }

        public string GetJsApiParameters(string outTradeNo, string totalFee)
        {
            WxPayData data = new WxPayData();
            data["appId"] = unifiedOrderResult["appid"];
            data["timeStamp"] = "" + DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            data["nonceStr"] = Guid.NewGuid().ToString("N");
            data["package"] = "prepay_id=" + unifiedOrderResult["prepay_id"];
            data["signType"] = "MD5";
            // Signed before out_trade_no and total_fee are added, so the signature covers only the
            // five browser payment fields.
            data["paySign"] = data.MakeSign();
            data["out_trade_no"] = outTradeNo;
            data["total_fee"] = totalFee;
            return new JavaScriptSerializer().Serialize(data);
        }
    }

    public class NativeNotify
    {
        private Page page;

        public NativeNotify(Page page)
        {
            this.page = page;
        }

        public void ProcessNotify()
        {
            WxPayData answer = new WxPayData();
            try
            {
                WxPayData notify = new WxPayData().FromXml(new StreamReader(page.Request.InputStream).ReadToEnd());
                // Uses the notify's product_id as both the description and the product id, with a
                // new trade number and a total fee of 1.
                answer = WxPayApi.UnifiedOrder("NATIVE", (string)notify["product_id"], WxPayApi.GenerateOutTradeNo(), 1, (string)notify["openid"], (string)notify["product_id"]);
            }
            catch (Exception ex)
            {
                // Any failure, including a bad signature, yields a FAIL answer that carries the
                // exception message.
                answer["return_code"] = "FAIL";
                answer["return_msg"] = ex.Message;
            }
            page.Response.Write(answer.ToXml());
        }
    }
}
