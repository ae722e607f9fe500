/*
 * Declares the app ID, merchant ID, key, notify URL and IP settings.
 */
namespace WxPayAPI.lib
{
    public interface IConfig
    {
        string GetAppID();
        string GetMchID();
        string GetKey();
        string GetNotifyUrl();
        string GetIp();
    }
}
