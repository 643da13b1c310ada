<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="LevelList.aspx.cs" Inherits="SchoolApp.system.LevelList" %>
<!DOCTYPE html>
<html>
<head><title>Levels</title></head>
<body>
    <form id="form1" runat="server">
        <h1>Levels</h1>
        <asp:GridView ID="gvLevels" runat="server" AutoGenerateColumns="false" OnRowCommand="gvLevels_RowCommand">
            <Columns>
                <asp:BoundField DataField="Id" HeaderText="Id" />
                <asp:BoundField DataField="LevelName" HeaderText="Level" />
                <asp:BoundField DataField="ShortName" HeaderText="Short name" />
                <asp:TemplateField>
                    <ItemTemplate>
                        <asp:Button ID="btnEdit" runat="server" Text="Edit" CommandName="Edit" CommandArgument='<%# Eval("Id") %>' />
                        <asp:Button ID="btnDelete" runat="server" Text="Delete" CommandName="Delete" CommandArgument='<%# Eval("Id") %>' />
                    </ItemTemplate>
                </asp:TemplateField>
            </Columns>
        </asp:GridView>
        <p><asp:Button ID="btnAddLevel" runat="server" Text="Add a level" OnClick="btnAddLevel_Click" /></p>
    </form>
</body>
</html>
