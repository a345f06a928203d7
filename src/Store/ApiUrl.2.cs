/*
 * Request settings. ServerType numbers six server targets from 0 to 5, Method holds HTTP verb
 * strings equal to their names, and ParameterType numbers six parameter placements from 0 to 5.
 */
namespace QUARENEX.Mobiles.Store
{
    public enum ServerType
    {
        Prod = 0,
        DEV = 1,
        QA = 2,
        PostRelease = 3,
        PostRelease2 = 4,
        Custom = 5
    };

    public static class Method
    {
        public const string GET = "GET";
        public const string POST = "POST";
        public const string DELETE = "DELETE";
        public const string PUT = "PUT";
    }

    public enum ParameterType
    {
        Cookie = 0,
        GetOrPost = 1,
        UrlSegment = 2,
        HttpHeader = 3,
        RequestBody = 4,
        QueryString = 5
    };
}
