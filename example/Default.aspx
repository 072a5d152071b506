<%@ Page Language="C#" %>
<script runat="server">
    void Send_Click(object sender, EventArgs e)
    {
        try
        {
            Upload.Go();
            Result.Text = "Saved " + Server.HtmlEncode(Upload.FileName);
        }
        catch (Exception ex)
        {
            Result.Text = Server.HtmlEncode(ex.Message);
        }
    }
</script>
<!DOCTYPE html>
<html>
<head>
    <title>LeftImage</title>
</head>
<body>
    <form id="Form" runat="server">
        <left:ImageFileUpload ID="Upload" runat="server" AllowZip="true"
            ImageWidth="800" ImageHeight="600" SizeRestriction="Max" DoAutoFix="true"
            DoCrop="true" CropWidth="400" CropHeight="300" CropAnchorPosition="Top"
            DoRotate="true" RotateAngle="90" RotateBackgroundColor="White" />
        <asp:Button ID="Send" runat="server" Text="Upload" OnClick="Send_Click" />
        <p><asp:Label ID="Result" runat="server" /></p>
    </form>
</body>
</html>
