<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="edit-profile.aspx.cs" Inherits="SchoolApp.Dashboard.user.edit_profile" %>
<!DOCTYPE html>
<html>
<head><title>Edit my profile</title></head>
<body>
    <form id="form1" runat="server">
        <h1>Edit my profile</h1>
        <p>Name: <asp:TextBox ID="txtName" runat="server" /></p>
        <p>Username: <asp:TextBox ID="txtUsername" runat="server" /></p>
        <p>Email: <asp:TextBox ID="txtEmail" runat="server" /></p>
        <p>Phone: <asp:TextBox ID="txtPhone" runat="server" /></p>
        <p>
            <asp:Button ID="btnSave" runat="server" Text="Save" OnClick="btnSave_Click" />
            <asp:Button ID="btnBack" runat="server" Text="Back" OnClick="btnBack_Click" />
        </p>
    </form>
</body>
</html>
