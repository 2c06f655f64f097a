<%@ Page Language="C#" %>
<%-- Stand-in for the program's sign-in and menu: pick a user to sign in as, then open the page. --%>
<script runat="server">
    protected void btnLOGIN_Click(object sender, EventArgs e)
    {
        Session["LoginUserId"] = ddlUSER.SelectedValue;
        Session["LoginUserName"] = ddlUSER.SelectedItem.Text;
    }
</script>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /></head>
<body>
<form runat="server">
    <asp:DropDownList ID="ddlUSER" runat="server" DataSourceID="sdsPOS_USER" DataTextField="USER_NAME" DataValueField="USER_ID" />
    <asp:Button ID="btnLOGIN" runat="server" Text="登入" OnClick="btnLOGIN_Click" />
    <a href="STK_Estimated.aspx?Sel=STK_Estimated">目標業績</a>
    <asp:SqlDataSource ID="sdsPOS_USER" runat="server" ConnectionString="<%$ ConnectionStrings:POS %>" ProviderName="<%$ ConnectionStrings:POS.ProviderName %>" SelectCommand="select USER_ID, USER_NAME from dbo.POS_USER" />
</form>
</body>
</html>
