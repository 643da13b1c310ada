<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="EditSchool.aspx.cs" Inherits="SchoolApp.system.EditSchool" %>
<!DOCTYPE html>
<html>
<head><title>Edit a school</title></head>
<body>
    <form id="form1" runat="server">
        <h1>Edit a school</h1>
        <asp:Panel ID="SchoolForm" runat="server">
            <p>Name: <asp:TextBox ID="txtSchoolName" runat="server" /></p>
            <p>Email: <asp:TextBox ID="txtEmail" runat="server" /></p>
            <p>District: <asp:DropDownList ID="ddlDistrict" runat="server" /></p>
            <p>Address: <asp:TextBox ID="txtAddress" runat="server" /></p>
            <p>Phone: <asp:TextBox ID="txtPhoneNumber" runat="server" /></p>
            <p>Exam centre number: <asp:TextBox ID="txtExamCenterNumber" runat="server" /></p>
            <p>Level: <asp:DropDownList ID="ddlLevel" runat="server" /></p>
            <p>Theme colour: <asp:TextBox ID="txtThemeColor" runat="server" /></p>
            <p>Website: <asp:TextBox ID="txtWebsite" runat="server" /></p>
            <p>Head teacher: <asp:TextBox ID="txtHeadTeacher" runat="server" /></p>
            <p>Motto: <asp:TextBox ID="txtMotto" runat="server" /></p>
            <p>Logo: <asp:FileUpload ID="fuLogo" runat="server" /></p>
            <p><asp:Button ID="btnSaveSchool" runat="server" Text="Save school" OnClick="btnSaveSchool_Click" /></p>
        </asp:Panel>
    </form>
</body>
</html>
