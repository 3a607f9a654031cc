// Stand-in for Jil, which isn't served here: JSON.Serialize hands on to Newtonsoft.Json.
namespace Jil
{
    public static class JSON
    {
        public static string Serialize<T>(T data)
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(data);
        }
    }
}
