<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="schoolsList.aspx.cs" Inherits="SchoolApp.system.SchoolsList" %>
<!DOCTYPE html>
<html>
<head><title>Schools</title></head>
<body>
    <form id="form1" runat="server">
        <h1>Schools</h1>
        <asp:GridView ID="gvSchools" runat="server" AutoGenerateColumns="false">
            <Columns>
                <asp:BoundField DataField="Id" HeaderText="Id" />
                <asp:BoundField DataField="Name" HeaderText="Name" />
                <asp:BoundField DataField="EmailAddress" HeaderText="Email" />
                <asp:BoundField DataField="PhoneNumber" HeaderText="Phone" />
                <asp:BoundField DataField="LocalAddress" HeaderText="Address" />
                <asp:BoundField DataField="Status" HeaderText="Status" />
                <asp:TemplateField>
                    <ItemTemplate>
                        <asp:Button ID="btnEdit" runat="server" Text="Edit" CommandArgument='<%# Eval("Id") %>' OnCommand="btnEdit_Command" />
                        <asp:Button ID="btnViewDetails" runat="server" Text="Details" CommandArgument='<%# Eval("Id") %>' OnCommand="btnViewDetails_Command" />
                    </ItemTemplate>
                </asp:TemplateField>
            </Columns>
        </asp:GridView>
        <p><asp:Button ID="btnAddSchool" runat="server" Text="Add a school" OnClick="btnAddSchool_Click" /></p>
    </form>
</body>
</html>
