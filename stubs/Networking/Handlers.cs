// Stand-in for UnityEngine.Networking's upload, download and certificate handlers (no Unity here).
using System.Text;

namespace UnityEngine.Networking
{
    public class UploadHandler
    {
        public string contentType;
        internal byte[] data;
    }

    public class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { this.data = data; }
    }

    public class DownloadHandler
    {
        protected byte[] bytes;
        public string text => bytes == null ? "" : Encoding.UTF8.GetString(bytes);
        internal virtual void SetData(byte[] data) { bytes = data; }
    }

    public class DownloadHandlerBuffer : DownloadHandler { }

    public class DownloadHandlerTexture : DownloadHandler
    {
        Texture2D tex;
        /// <summary>A Texture2D of the image's size (PNG or JPEG); a blank texture when the bytes are no image.</summary>
        public Texture2D texture => tex ?? (tex = Load(bytes));
        internal override void SetData(byte[] data) { bytes = data; tex = null; }

        static Texture2D Load(byte[] b)
        {
            var t = new Texture2D(2, 2);
            if (b == null || t.LoadImage(b) || b.Length < 4 || b[0] != 0xFF || b[1] != 0xD8) return t;
            for (int i = 2; i + 9 < b.Length && b[i] == 0xFF;)
            {
                int marker = b[i + 1];
                if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                    return new Texture2D(b[i + 7] << 8 | b[i + 8], b[i + 5] << 8 | b[i + 6]);
                i += 2 + (b[i + 2] << 8 | b[i + 3]);
            }
            return t;
        }
    }

    public class CertificateHandler
    {
        protected virtual bool ValidateCertificate(byte[] certificateData) => false;
        internal bool Validate(byte[] certificateData) => ValidateCertificate(certificateData);
    }
}
