/*
 * Builds the shared web fixture. It copies the test pages from the output's App folder into a
 * fresh folder and the three assemblies into its bin/, then creates the example Host on that
 * folder. Get and Post hand their requests straight to Host.Process, with no socket. They return
 * the body as UTF-8 text and drop the status and content type. WebCollection has xUnit build one
 * WebApp for every test in the "web" collection.
 */
using System;
using System.IO;
using System.Text;
using LeftImage.Example;
using Xunit;

namespace LeftImage.Tests
{
    /// <summary>
    /// The test pages in App/ as an ASP.NET app in a folder of its own, served in-process by the
    /// example's host.
    /// </summary>
    public class WebApp
    {
        /// <summary>
        /// Every Get and Post sends this as the User-Agent header.
        /// </summary>
        public const string Browser = "Mozilla/5.0 (X11; Linux x86_64) Chrome/120.0";

        public readonly string Root = Pictures.NewFolder();
        readonly Host host;

        public WebApp()
        {
            string here = AppDomain.CurrentDomain.BaseDirectory;
            // Creating bin also creates Root itself.
            Directory.CreateDirectory(Path.Combine(Root, "bin"));
            foreach (var file in Directory.GetFiles(Path.Combine(here, "App")))
            {
                File.Copy(file, Path.Combine(Root, Path.GetFileName(file)));
            }
            // Host.Create needs the example's own assembly in bin/, so it is copied along with
            // LeftImage and SharpZipLib.
            foreach (var name in new[] { "LeftImage.dll", "ICSharpCode.SharpZipLib.dll", "LeftImage.Example.exe" })
            {
                File.Copy(Path.Combine(here, name), Path.Combine(Root, "bin", name));
            }
            host = Host.Create(Root);
        }

        public string Get(string page, string query)
        {
            int status;
            string type;
            // A GET carries no body and no content type.
            return Encoding.UTF8.GetString(host.Process("GET", page, query, null, Browser, null, out status, out type));
        }

        /// <summary>
        /// Posts back a file to the page's Upload control, with the fields given as name, value pairs.
        /// </summary>
        public string Post(string page, string query, string fileName, string contentType, byte[] data, params string[] fields)
        {
            const string boundary = "leftimage-boundary";
            var body = new MemoryStream();
            Action<string> write = text => { var bytes = Encoding.UTF8.GetBytes(text); body.Write(bytes, 0, bytes.Length); };

            // The empty __VIEWSTATE field makes ASP.NET treat the post as a postback.
            write("--" + boundary + "\r\nContent-Disposition: form-data; name=\"__VIEWSTATE\"\r\n\r\n\r\n");
            for (int i = 0; i < fields.Length; i += 2)
            {
                write(string.Format("--{0}\r\nContent-Disposition: form-data; name=\"{1}\"\r\n\r\n{2}\r\n", boundary, fields[i], fields[i + 1]));
            }
            // The file part is named Upload, and its raw bytes follow as they are.
            write(string.Format("--{0}\r\nContent-Disposition: form-data; name=\"Upload\"; filename=\"{1}\"\r\nContent-Type: {2}\r\n\r\n",
                boundary, fileName, contentType));
            body.Write(data, 0, data.Length);
            // The closing boundary ends in "--", which ends the multipart body.
            write("\r\n--" + boundary + "--\r\n");

            int status;
            string type;
            return Encoding.UTF8.GetString(host.Process("POST", page, query, "multipart/form-data; boundary=" + boundary,
                Browser, body.ToArray(), out status, out type));
        }
    }

    [CollectionDefinition("web")]
    public class WebCollection : ICollectionFixture<WebApp>
    {
    }
}
