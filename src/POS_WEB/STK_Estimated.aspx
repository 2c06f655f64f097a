<%@ Page Language="C#" Inherits="STK_Estimated" %>
<!DOCTYPE html>
<html>
<head runat="server"><meta charset="utf-8" /><title>目標業績</title></head>
<body>
<form runat="server">
<asp:ScriptManager runat="server" />
<dx:ASPxPageControl ID="ASPxPageControl1" runat="server">
<asp:UpdatePanel ID="UpdatePanel1" runat="server"><ContentTemplate>
    門市 <dx:ASPxComboBox ID="cbSTORE_NO" runat="server" DataSourceID="edsPOS_storedat" DataTextField="NM_STORE" DataValueField="NO_STORE" />
    日期 <dx:ASPxDateEdit ID="deBEGDT" runat="server" /> ~ <dx:ASPxDateEdit ID="deENDDT" runat="server" />
    <dx:ASPxButton ID="btnQUERY" runat="server" Text="查詢" OnClick="btnQUERY_Click" />
    <asp:Panel ID="Panel3" runat="server">
    <dx:ASPxGridView ID="ASPxGridView1" runat="server" DataSourceID="edsPOS_BUDGET" KeyFieldName="MsgId"
        OnInitNewRow="ASPxGridView1_InitNewRow" OnCellEditorInitialize="ASPxGridView1_CellEditorInitialize"
        OnRowValidating="ASPxGridView1_RowValidating" OnRowInserting="ASPxGridView1_RowInserting" OnRowInserted="ASPxGridView1_RowInserted"
        OnRowUpdating="ASPxGridView1_RowUpdating" OnRowUpdated="ASPxGridView1_RowUpdated"
        OnHtmlRowCreated="ASPxGridView1_HtmlRowCreated" OnHtmlDataCellPrepared="ASPxGridView1_HtmlDataCellPrepared">
        <Columns>
            <dx:GridViewDataColumn FieldName="NO_STORE">
                <DataItemTemplate><dx:ASPxLabel ID="labNO_STORE" runat="server" /></DataItemTemplate>
                <EditItemTemplate><dx:ASPxComboBox ID="cbNO_STORE" runat="server" DataSourceID="edsPOS_storedat" DataTextField="NM_STORE" DataValueField="NO_STORE" /></EditItemTemplate>
            </dx:GridViewDataColumn>
            <dx:GridViewDataColumn FieldName="SALE_DATE" />
            <dx:GridViewDataColumn FieldName="SALE_AMT" />
            <dx:GridViewDataColumn FieldName="CREATE_ID" />
            <dx:GridViewDataColumn FieldName="CREATE_DT" />
        </Columns>
    </dx:ASPxGridView>
    </asp:Panel>
</ContentTemplate></asp:UpdatePanel>
</dx:ASPxPageControl>
<dx:ASPxPopupControl ID="ASPxPopupControl1" runat="server" GroupingText="整批帶入">
<asp:UpdatePanel ID="UpdatePanel2" runat="server"><ContentTemplate>
    <dx:ASPxPanel ID="ASPxPanel2" runat="server">
        門市 <dx:ASPxComboBox ID="cbSTORE_NO2" runat="server" DataSourceID="edsPOS_storedat" DataTextField="NM_STORE" DataValueField="NO_STORE" />
        營業日期 <dx:ASPxDateEdit ID="deBEGDT2" runat="server" /> ~ <dx:ASPxDateEdit ID="deENDDT2" runat="server" />
        目標業績 <dx:ASPxTextBox ID="tbSALE_AMT" runat="server" />
        <dx:ASPxButton ID="btnBUDGET" runat="server" Text="整批帶入" OnClick="btnBUDGET_Click" />
    </dx:ASPxPanel>
</ContentTemplate></asp:UpdatePanel>
</dx:ASPxPopupControl>
<asp:EntityDataSource ID="edsPOS_BUDGET" runat="server" ConnectionString="name=POS" EntitySetName="POS_BUDGET" />
<asp:EntityDataSource ID="edsPOS_storedat" runat="server" ConnectionString="name=POS" EntitySetName="POS_storedat" />
<asp:SqlDataSource ID="SqlDataSource1" runat="server" ConnectionString="<%$ ConnectionStrings:POS %>" ProviderName="<%$ ConnectionStrings:POS.ProviderName %>" />
</form>
</body>
</html>
