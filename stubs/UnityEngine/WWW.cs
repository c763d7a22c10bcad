// Stand-in for part of Unity: WWW. There is no network or asset-bundle cache here: a request is done at
// once, with an error.
namespace UnityEngine
{
    public class WWW
    {
        public string error { get; private set; }

        private WWW(string url)
        {
            error = "Cannot load " + url + ": no network or cache here";
        }

        public static WWW LoadFromCacheOrDownload(string url, int version)
        {
            return new WWW(url);
        }
    }
}
