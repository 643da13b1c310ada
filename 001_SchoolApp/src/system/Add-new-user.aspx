<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Add-new-user.aspx.cs" Inherits="SchoolApp.system.Add_new_user" %>
<!DOCTYPE html>
<html>
<head>
    <title>Add a user</title>
    <script>
        function showToast(type, message) {
            var toast = document.createElement('div');
            toast.className = 'toast ' + type;
            toast.textContent = message;
            document.body.appendChild(toast);
        }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <h1>Add a user</h1>
        <p>School: <asp:DropDownList ID="ddlSchool" runat="server" /></p>
        <p>Name: <asp:TextBox ID="txtName" runat="server" /></p>
        <p>Username: <asp:TextBox ID="txtUsername" runat="server" /></p>
        <p>Email: <asp:TextBox ID="txtEmail" runat="server" /></p>
        <p>Phone: <asp:TextBox ID="txtPhone" runat="server" /></p>
        <p>Password: <asp:TextBox ID="txtPassword" runat="server" TextMode="Password" /></p>
        <p>Role:
            <asp:DropDownList ID="ddlRole" runat="server">
                <asp:ListItem>Director</asp:ListItem>
                <asp:ListItem>Headteacher</asp:ListItem>
                <asp:ListItem>Director of Studies</asp:ListItem>
                <asp:ListItem>Class Teacher</asp:ListItem>
                <asp:ListItem>Bursar</asp:ListItem>
                <asp:ListItem>Secretary</asp:ListItem>
                <asp:ListItem>Teacher</asp:ListItem>
            </asp:DropDownList>
        </p>
        <p><asp:Button ID="btnAddUser" runat="server" Text="Add user" OnClick="btnAddUser_Click" /></p>
    </form>
</body>
</html>
