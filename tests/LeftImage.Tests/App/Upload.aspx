<%@ Page Language="C#" %>
<%@ Import Namespace="LeftImage" %>
<%@ Import Namespace="LeftImage.Extensions" %>
<script runat="server">
    // Runs the FileUpload extension that the field "job" names and writes what came back.
    void Page_Load(object sender, EventArgs e)
    {
        IImageBase image = null;
        try
        {
            switch (Request.Form["job"])
            {
                case "ProcessAndSave": Upload.ProcessAndSave(new ImageInfo { Path = "saved", FileName = "a.png" }.SetScale(50)); break;
                case "Crop": image = Upload.Crop(30, 20, null); break;
                case "Rotate": image = Upload.Rotate(90, null); break;
                case "Scale": image = Upload.Scale(10); break;
                case "Resize": image = Upload.Resize(100, 100); break;
                case "Zip": Response.Write(Upload.IsZipFile() + " " + Upload.LoadZipFile().SaveAll(new ImageInfo { Path = "zip" }).SavedImages.Count); break;
                case "Delete": ImageBase.Delete("saved", "old.png"); break;
            }
            if (image != null) { Response.Write(image.OptimizedBitmap.Width + "x" + image.OptimizedBitmap.Height); }
        }
        catch (Exception ex)
        {
            Response.Write(ex.GetType().Name);
        }
        Response.End();
    }
</script>
<form runat="server"><asp:FileUpload ID="Upload" runat="server" /></form>
