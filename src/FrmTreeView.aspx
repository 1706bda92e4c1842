<%@ Page Language="C#" AutoEventWireup="true" CodeFile="FrmTreeView.aspx.cs" Inherits="FrmTreeView" %>

<!DOCTYPE html>
<html>
<head runat="server">
    <title>Test Categories</title>
</head>
<body style="background-color: #2f4f6f; color: White">
    <form id="form1" runat="server">
        <div id="divtree" runat="server">
        </div>
        <asp:Button ID="btnAdd" runat="server" Text="Add" OnClick="btnAdd_Click" />
    </form>
</body>
</html>
