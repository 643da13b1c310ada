<%@ Application Language="C#" CodeBehind="Global.asax.cs" Inherits="SchoolApp.Global" %>
