<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="DistrictsList.aspx.cs" Inherits="SchoolApp.system.DistrictsList" %>
<!DOCTYPE html>
<html>
<head><title>Districts</title></head>
<body>
    <form id="form1" runat="server">
        <h1>Districts</h1>
        <asp:GridView ID="gvDistricts" runat="server" AutoGenerateColumns="false">
            <Columns>
                <asp:BoundField DataField="Id" HeaderText="Id" />
                <asp:BoundField DataField="Name" HeaderText="Name" />
                <asp:TemplateField>
                    <ItemTemplate>
                        <asp:Button ID="btnViewSchools" runat="server" Text="Schools" CommandArgument='<%# Eval("Id") %>' OnCommand="btnViewSchools_Command" />
                    </ItemTemplate>
                </asp:TemplateField>
            </Columns>
        </asp:GridView>
        <p><asp:Button ID="btnAddDistrict" runat="server" Text="Add a district" OnClick="btnAddDistrict_Click" /></p>
    </form>
</body>
</html>
