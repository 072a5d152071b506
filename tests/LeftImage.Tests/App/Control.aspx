<%@ Page Language="C#" %>
<script runat="server">
    // Sets the control's properties from the query string; a postback then runs Go() and writes
    // the events that arrived, or the exception.
    void Page_Load(object sender, EventArgs e)
    {
        foreach (string key in Request.QueryString)
        {
            var property = Upload.GetType().GetProperty(key);
            property.SetValue(Upload, System.ComponentModel.TypeDescriptor.GetConverter(property.PropertyType).ConvertFromInvariantString(Request.QueryString[key]), null);
        }
        if (!IsPostBack) { return; }

        Upload.BeforeSave += (s, a) => Response.Write("BeforeSave ");
        Upload.ItemSave += (s, a) => Response.Write("ItemSave ");
        Upload.AfterSave += (s, a) => Response.Write("AfterSave");
        try
        {
            Upload.Go();
        }
        catch (Exception ex)
        {
            Response.Write(ex.GetType().Name + ": " + ex.Message);
        }
        Response.End();
    }
</script>
<form runat="server"><left:ImageFileUpload ID="Upload" runat="server" /></form>
