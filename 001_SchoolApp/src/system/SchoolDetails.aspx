<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="SchoolDetails.aspx.cs" Inherits="SchoolApp.system.SchoolDetails" %>
<!DOCTYPE html>
<html>
<head><title>School</title></head>
<body>
    <form id="form1" runat="server">
        <h1>School</h1>
        <p>Name: <asp:Label ID="lblSchoolName" runat="server" /></p>
        <p>School code: <asp:Label ID="lblSchoolCode" runat="server" /></p>
        <p>Email: <asp:Label ID="lblEmail" runat="server" /></p>
        <p>District: <asp:Label ID="lblDistrict" runat="server" /></p>
        <p>Address: <asp:Label ID="lblAddress" runat="server" /></p>
        <p>Phone: <asp:Label ID="lblPhoneNumber" runat="server" /></p>
        <p>Exam centre number: <asp:Label ID="lblExamCenterNumber" runat="server" /></p>
        <p>Level: <asp:Label ID="lblLevel" runat="server" /></p>
        <p>Theme colour: <asp:Label ID="lblThemeColor" runat="server" /></p>
        <p>Website: <asp:Label ID="lblWebsite" runat="server" /></p>
        <p>Head teacher: <asp:Label ID="lblHeadTeacher" runat="server" /></p>
        <p>Motto: <asp:Label ID="lblMotto" runat="server" /></p>
        <p>Status: <asp:Label ID="lblStatus" runat="server" /></p>
        <p>Logo: <asp:Image ID="imgLogo" runat="server" /></p>
        <p><asp:HyperLink ID="lnkBack" runat="server" Text="Back" /></p>
    </form>
</body>
</html>
