/*
 * Supplies every IConfig setting as a literal return value: app and merchant IDs, API key, app
 * secret, certificate path and password, notify URL, server IP, proxy, and report and log levels.
 * The constructor does nothing and no state is held, so changing any setting means editing the
 * matching getter here.
 */
using System.Web;

namespace WxPayAPI.lib
{
    public class LANNETRAConfig : IConfig
    {
        public LANNETRAConfig()
        {
        }

        public string GetAppID()
        {
            return "YOUR_APP_ID";
        }

        public string GetMchID()
        {
            return "YOUR_MCH_ID";
        }

        public string GetKey()
        {
            return "YOUR_API_KEY";
        }

        public string GetAppSecret()
        {
            return "YOUR_APP_SECRET";
        }

        public string GetSSlCertPath()
        {
            return "";
        }

        public string GetSSlCertPassword()
        {
            return "";
        }

        public string GetNotifyUrl()
        {
            return "https://pay.example/WxPayPages/ResultNotifyPage.aspx";
        }

        public string GetIp()
        {
            return "203.0.113.10";
        }

        public string GetProxyUrl()
        {
            return "";
        }

        public int GetReportLevel()
        {
            return 0;
        }

        public int GetLogLevel()
        {
            return 3;
        }

    }
}
