// Stand-in for Unity's web requests (UnityEngine.Networking): a texture request reads a local file (a path or a file:// URI).
using BigGustave;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public enum Result
        {
            InProgress,
            Success,
            ConnectionError,
            ProtocolError
        }

        private readonly string _url;
        internal byte[] data;

        internal UnityWebRequest(string url) => _url = url;

        public Result result { get; private set; }
        public string error { get; private set; }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            try
            {
                // The file is read at once from local disk; Unity sends the request over the
                // network. Any failure here becomes ConnectionError.
                data = File.ReadAllBytes(_url.StartsWith("file://") ? new Uri(_url).LocalPath : _url);
                result = Result.Success;
            }
            catch (Exception ex)
            {
                (result, error) = (Result.ConnectionError, ex.Message);
            }

            return new UnityWebRequestAsyncOperation();
        }

        public void Dispose() => data = null;
    }

    public class UnityWebRequestAsyncOperation
    {
        /// <summary>
        /// This is always true because the work already finished; in Unity it turns true only when
        /// the request completes.
        /// </summary>
        public bool isDone => true;
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => new(uri);
    }

    public static class DownloadHandlerTexture
    {
        public static Texture2D GetContent(UnityWebRequest www)
        {
            var png = Png.Open(www.data);
            var texture = new Texture2D(png.Width, png.Height, TextureFormat.ARGB32, false);

            for (int i = 0; i < png.Width * png.Height; i++)
            {
                var pixel = png.GetPixel(i % png.Width, i / png.Width);
                (texture.pixels[i * 4], texture.pixels[i * 4 + 1], texture.pixels[i * 4 + 2], texture.pixels[i * 4 + 3]) =
                    (pixel.B, pixel.G, pixel.R, pixel.A);
            }

            return texture;
        }
    }
}
