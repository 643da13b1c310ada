<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="add-district.aspx.cs" Inherits="SchoolApp.system.add_district" %>
<!DOCTYPE html>
<html>
<head><title>Add a district</title></head>
<body>
    <form id="form1" runat="server">
        <h1>Add a district</h1>
        <p>Name: <asp:TextBox ID="txtDistrictName" runat="server" /></p>
        <p><asp:Button ID="btnAddDistrict" runat="server" Text="Add district" OnClick="btnAddDistrict_Click" /></p>
    </form>
</body>
</html>
