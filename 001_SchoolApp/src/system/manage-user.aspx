<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="manage-user.aspx.cs" Inherits="SchoolApp.system.manage_user" %>
<!DOCTYPE html>
<html>
<head><title>Users</title></head>
<body>
    <form id="form1" runat="server">
        <h1>Users of <asp:Label ID="lblSchoolName" runat="server" /></h1>
        <asp:GridView ID="gvUsers" runat="server" AutoGenerateColumns="false">
            <Columns>
                <asp:BoundField DataField="Id" HeaderText="Id" />
                <asp:BoundField DataField="Name" HeaderText="Name" />
                <asp:BoundField DataField="Username" HeaderText="Username" />
                <asp:BoundField DataField="Email" HeaderText="Email" />
                <asp:BoundField DataField="Phone" HeaderText="Phone" />
                <asp:BoundField DataField="Role" HeaderText="Role" />
                <asp:TemplateField>
                    <ItemTemplate>
                        <asp:Button ID="btnEdit" runat="server" Text="Edit" CommandArgument='<%# Eval("Id") %>' OnCommand="btnEdit_Command" />
                        <asp:Button ID="btnDelete" runat="server" Text="Delete" CommandArgument='<%# Eval("Id") %>' OnCommand="btnDelete_Command" />
                    </ItemTemplate>
                </asp:TemplateField>
            </Columns>
        </asp:GridView>
        <p><asp:Button ID="btnAddUser" runat="server" Text="Add a user" OnClick="btnAddUser_Click" /></p>
    </form>
</body>
</html>
