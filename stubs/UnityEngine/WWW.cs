// Stand-in for the engine's downloader (UnityEngine.WWW): fetches an http address or a file path
// on a background task; the player marks it done at the start of a frame, as the engine would.
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using StbImageSharp;

namespace UnityEngine
{
    public class WWW
    {
        static readonly HttpClient client = new HttpClient();

        byte[] bytes = new byte[0];
        internal volatile bool finished;
        internal bool isDone;

        public WWW(string url)
        {
            Player.downloads.Add(this);
            Task.Run(() =>
            {
                try { bytes = url.StartsWith("http") ? client.GetByteArrayAsync(url).Result : File.ReadAllBytes(url); }
                catch { }
                finished = true;
            });
        }

        public float progress { get { return isDone ? 1 : 0; } }

        public string data { get { return Encoding.UTF8.GetString(bytes); } }

        public Texture2D texture
        {
            get
            {
                ImageResult image = ImageResult.FromMemory(bytes, ColorComponents.RedGreenBlueAlpha);
                return new Texture2D(image.Width, image.Height) { pixels = image.Data };
            }
        }
    }
}
