<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="create.aspx.cs" Inherits="SchoolApp.student.create" %>
<!DOCTYPE html>
<html>
<head><title>New student</title></head>
<body>
    <form id="form" runat="server">
        <h1>New student</h1>
        <asp:Panel ID="studentFormPanel" runat="server">
            <p><asp:Label ID="lblSurname" runat="server" AssociatedControlID="txtSurname" Text="Surname" /> <asp:TextBox ID="txtSurname" runat="server" /></p>
            <p><asp:Label ID="lblFirstName" runat="server" AssociatedControlID="txtFirstName" Text="First name" /> <asp:TextBox ID="txtFirstName" runat="server" /></p>
            <p><asp:Label ID="lblGender" runat="server" AssociatedControlID="ddlGender" Text="Gender" />
                <asp:DropDownList ID="ddlGender" runat="server">
                    <asp:ListItem>Male</asp:ListItem>
                    <asp:ListItem>Female</asp:ListItem>
                </asp:DropDownList></p>
            <p><asp:Label ID="lblDOB" runat="server" AssociatedControlID="txtDOB" Text="Date of birth" /> <asp:TextBox ID="txtDOB" runat="server" TextMode="Date" /></p>
            <p><asp:Label ID="lblEnrollDate" runat="server" AssociatedControlID="txtEnrollDate" Text="Enrolment date" /> <asp:TextBox ID="txtEnrollDate" runat="server" TextMode="Date" /></p>
            <p><asp:Label ID="lblSection" runat="server" AssociatedControlID="ddlSection" Text="Section" /> <asp:DropDownList ID="ddlSection" runat="server" /></p>
            <p><asp:Label ID="lblAddress" runat="server" AssociatedControlID="txtAddress" Text="Address" /> <asp:TextBox ID="txtAddress" runat="server" /></p>
            <p><asp:Label ID="lblFormerSchool" runat="server" AssociatedControlID="txtFormerSchool" Text="Former school" /> <asp:TextBox ID="txtFormerSchool" runat="server" /></p>
            <p><asp:Label ID="lblGradeJoining" runat="server" AssociatedControlID="txtGradeJoining" Text="Grade joining" /> <asp:TextBox ID="txtGradeJoining" runat="server" /></p>
            <p><asp:Label ID="lblClass" runat="server" AssociatedControlID="ddlClass" Text="Class" /> <asp:DropDownList ID="ddlClass" runat="server" /></p>
            <p><asp:Label ID="lblStream" runat="server" AssociatedControlID="ddlStream" Text="Stream" /> <asp:DropDownList ID="ddlStream" runat="server" /></p>
            <p><asp:Label ID="lblPicture" runat="server" AssociatedControlID="fuPicture" Text="Picture" /> <asp:FileUpload ID="fuPicture" runat="server" /></p>
            <p><asp:Label ID="lblParentName" runat="server" AssociatedControlID="txtParentName" Text="Parent's name" /> <asp:TextBox ID="txtParentName" runat="server" /></p>
            <p><asp:Label ID="lblParentPhone" runat="server" AssociatedControlID="txtParentPhone" Text="Parent's phone" /> <asp:TextBox ID="txtParentPhone" runat="server" /></p>
            <p><asp:Label ID="lblNIN" runat="server" AssociatedControlID="txtNIN" Text="NIN" /> <asp:TextBox ID="txtNIN" runat="server" /></p>
            <p><asp:Button ID="btnSave" runat="server" Text="Save" OnClick="SaveStudent_Click" /></p>
            <p><asp:Label ID="lblMessage" runat="server" /></p>
        </asp:Panel>
    </form>
</body>
</html>
