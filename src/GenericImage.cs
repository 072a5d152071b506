/*
 * Wraps an image for local disk; the base constructor checks and copies it, and the path and name
 * are kept for later saves.
 */
using System.Drawing;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace LeftImage
{
    public class GenericImage : ImageBase
    {
        public GenericImage(Image image)
            : this(image, null, null)
        { }
        
        public GenericImage(Image image, string path, string filename)
            : base(image)
        {
            Path = path;
            FileName = filename;
        }

        public override PathInfo Save(string path, string filename)
        {
            // True makes PathInfo resolve the path through FileInfo, not Server.MapPath.
            return base.Save(path, filename, true);
        }
    }
}
