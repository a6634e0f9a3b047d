// Stand-in for OneSignal's bundled MiniJSON: Serialize handed on to Newtonsoft.Json.
namespace OneSignalPush.MiniJSON
{
    public static class Json
    {
        public static string Serialize(object obj)
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(obj);
        }
    }
}
