<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="my-profile.aspx.cs" Inherits="SchoolApp.Dashboard.user.my_profile" %>
<!DOCTYPE html>
<html>
<head><title>My profile</title></head>
<body>
    <form id="form1" runat="server">
        <h1>My profile</h1>
        <p>Name: <asp:Label ID="lblName" runat="server" /></p>
        <p>Username: <asp:Label ID="lblUsername" runat="server" /></p>
        <p>Email: <asp:Label ID="lblEmail" runat="server" /></p>
        <p>Phone: <asp:Label ID="lblPhone" runat="server" /></p>
        <p>Role: <asp:Label ID="lblRole" runat="server" /></p>
        <p>Created: <asp:Label ID="lblCreated" runat="server" /></p>
        <p>Updated: <asp:Label ID="lblUpdated" runat="server" /></p>
        <p>
            <asp:Button ID="btnEdit" runat="server" Text="Edit" OnClick="btnEdit_Click" />
            <asp:Button ID="btnBack" runat="server" Text="Back" OnClick="btnBack_Click" />
        </p>
    </form>
</body>
</html>
