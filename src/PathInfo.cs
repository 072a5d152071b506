/*
 * Builds the paths for one save by joining path and name, then resolving them through FileInfo for
 * local files or through the current request's Server.MapPath otherwise.
 */
using System.Web;
using System.IO;

namespace LeftImage
{
	/// <summary>
	/// Lightweight class containing basic path information.
	/// </summary>
	public class PathInfo
	{
		public string OriginalPath { get; set; }
		public string AbsolutePath { get; set; }
		public string Path { get; set; }
		public string FileName { get; set; }

		public PathInfo(string path, string filename)
			:this(path, filename, false)
		{ }

		public PathInfo(string path, string filename, bool isLocalFile)
		{
			// A null path gives just the file name; ("img", "a.jpg") gives "img/a.jpg".
			string slash = path != null ? string.Format("{0}/", path) : "";

			OriginalPath = string.Format("{0}{1}", slash, filename);
			Path = path;
			FileName = filename;

			if (isLocalFile)
			{
				AbsolutePath = new FileInfo(OriginalPath).ToString();
				return;
			}
			AbsolutePath = HttpContext.Current.Server.MapPath(OriginalPath);
		}
	}
}
