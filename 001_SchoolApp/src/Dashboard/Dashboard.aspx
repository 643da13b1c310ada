<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Dashboard.aspx.cs" Inherits="SchoolApp.Dashboard.Dashboard" %>
<!DOCTYPE html>
<html>
<head><title>Dashboard</title></head>
<body>
    <form id="form1" runat="server">
        <div id="sidebar">
            <p><asp:Label ID="lblUsernameSidebar" runat="server" /></p>
            <ul>
                <li><a href="user/my-profile.aspx?id=<%= Session["UserId"] %>">My profile</a></li>
                <li><a href="../system/DistrictsList.aspx">Districts</a></li>
                <li><a href="../system/LevelList.aspx">Levels</a></li>
                <li><a href="../school/settings/Profile.aspx">Add a school</a></li>
                <li><a href="../system/Add-new-user.aspx">Add a user</a></li>
                <li><a href="../system/manage-user.aspx?schoolId=<%= Session["UserSchoolId"] %>">Users of my school</a></li>
                <li><a href="../school/academics/new_class.aspx">Add a class</a></li>
                <li><a href="../student/create.aspx">New student</a></li>
                <li><a href="logout.aspx">Log out</a></li>
            </ul>
        </div>
        <h1>Dashboard</h1>
        <p>School: <asp:Label ID="lblSchoolName" runat="server" /></p>
        <p>User: <asp:Label ID="lblUsername" runat="server" /> (<asp:Label ID="lblRole" runat="server" />)</p>
        <p><asp:Button ID="btnLogout" runat="server" Text="Log out" OnClick="btnLogout_Click" /></p>

        <h2>Figures</h2>
        <table id="figures"></table>

        <h2>Classes</h2>
        <table>
            <thead><tr><th>Class</th><th>Short name</th><th></th></tr></thead>
            <tbody id="classRows"></tbody>
        </table>
        <p>
            Class: <input type="text" id="className" />
            Short name: <input type="text" id="classShortName" />
            <button type="button" onclick="addClass()">Add class</button>
            <span id="classMessage"></span>
        </p>
    </form>
    <script>
        function loadFigures() {
            fetch('indexValues.aspx').then(function (r) { return r.json(); }).then(function (d) {
                var rows = '';
                for (var k in d) rows += '<tr><td>' + k + '</td><td>' + d[k] + '</td></tr>';
                document.getElementById('figures').innerHTML = rows;
            });
        }
        function loadClasses() {
            fetch('../school/academics/classes.aspx').then(function (r) { return r.text(); }).then(function (t) {
                document.getElementById('classRows').innerHTML = t.substring(t.indexOf('<table>') + 7, t.indexOf('</table>'));
            });
        }
        function addClass() {
            var body = new URLSearchParams();
            body.append('className', document.getElementById('className').value);
            body.append('classShortName', document.getElementById('classShortName').value);
            fetch('../school/academics/addClass.aspx', { method: 'POST', body: body }).then(function (r) { return r.text(); }).then(function (t) {
                document.getElementById('classMessage').textContent = t;
                loadClasses();
            });
        }
        function deleteClass(id) {
            var body = new URLSearchParams();
            body.append('deleteClassId', id);
            fetch('../school/academics/addClass.aspx', { method: 'POST', body: body }).then(function (r) { return r.text(); }).then(function (t) {
                document.getElementById('classMessage').textContent = t;
                loadClasses();
            });
        }
        loadFigures();
        loadClasses();
    </script>
</body>
</html>
