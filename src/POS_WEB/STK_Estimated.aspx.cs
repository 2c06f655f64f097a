/*
 * Lets a user view and edit per-store, per-date SALE_AMT records in ASPxGridView1, and write one
 * amount across a whole date range. ASPxGridView1 reads from edsPOS_BUDGET. Page_Load checks menu
 * rights on the first request. On every request it rebuilds the Entity SQL Where filters from the
 * user's own store. If the user has no store, it uses the first store in POS_storedat or the combo
 * selection. btnQUERY_Click, RowInserted and RowUpdated rebuild the same filter after their
 * changes. The grid handlers fill defaults, lock fields, validate rows and copy the store from the
 * edit-form combo into NewValues. btnBUDGET_Click hands a range of up to 45 days to wrPOS_BUDGET.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;

using DevExpress.Web.ASPxClasses; 
using DevExpress.Web.ASPxGridView;
using DevExpress.Web.ASPxEditors;

using System.Data;
using System.Data.SqlClient;
using System.ComponentModel;

using mainlib;
using dblib;

/// <summary>
/// The page reads and writes Session["LoginUserId"] and Session["LoginUserName"] in most handlers,
/// so it needs session state.
/// </summary>
public class STK_Estimated : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    protected DevExpress.Web.ASPxEditors.ASPxComboBox cbSTORE_NO;
    protected DevExpress.Web.ASPxEditors.ASPxDateEdit deBEGDT;
    protected DevExpress.Web.ASPxEditors.ASPxDateEdit deENDDT;
    protected DevExpress.Web.ASPxEditors.ASPxButton btnQUERY;
    protected DevExpress.Web.ASPxEditors.ASPxButton btnEXPORT;
    protected DevExpress.Web.ASPxEditors.ASPxButton btnEXCEL;
    protected DevExpress.Web.ASPxGridView.ASPxGridView ASPxGridView1;
    protected System.Web.UI.WebControls.Panel Panel3;
    protected DevExpress.Web.ASPxEditors.ASPxComboBox cbSTORE_NO2;
    protected DevExpress.Web.ASPxEditors.ASPxDateEdit deBEGDT2;
    protected DevExpress.Web.ASPxEditors.ASPxDateEdit deENDDT2;
    protected DevExpress.Web.ASPxEditors.ASPxTextBox tbSALE_AMT;
    protected DevExpress.Web.ASPxEditors.ASPxButton btnBUDGET;
    protected System.Web.UI.UpdatePanel UpdatePanel2;
    protected DevExpress.Web.ASPxPanel.ASPxPanel ASPxPanel2;
    protected DevExpress.Web.ASPxPopupControl.ASPxPopupControl ASPxPopupControl1;
    protected System.Web.UI.UpdatePanel UpdatePanel1;
    protected System.Web.UI.WebControls.EntityDataSource edsPOS_BUDGET;
    protected System.Web.UI.WebControls.EntityDataSource edsPOS_storedat;
    protected System.Web.UI.WebControls.SqlDataSource SqlDataSource1;
    protected DevExpress.Web.ASPxTabControl.ASPxPageControl ASPxPageControl1;
    /// <summary>
    /// Status codes that btnBUDGET_Click compares with the value returned by wrPOS_BUDGET.
    /// </summary>
    private int CONST_SUCCEED = 0;
    private int CONST_FAILURE = 1;

    /// <summary>
    /// Starts the search below at the page root, so every control on the page is covered.
    /// </summary>
    public T FindControl<T>(String id) where T : Control
    {
        return FindControl<T>(this.Page, id);
    }

    /// <summary>
    /// Depth-first search that returns the first control of type T whose ID matches, or null if
    /// there is none. A control of type T with a different ID is skipped without looking at its
    /// children. Only controls of other types are searched recursively.
    /// </summary>
    public static T FindControl<T>(Control startingControl, String id) where T : Control
    {
        T found = default(T);

        int controlCount = startingControl.Controls.Count;

        if (controlCount > 0)
        {
            for (int i = 0; i < controlCount; i++)
            {
                Control activeControl = startingControl.Controls[i];
                if (activeControl is T)
                {
                    found = startingControl.Controls[i] as T;

                    // The ID comparison ignores case, so "CBNO_STORE" also matches "cbNO_STORE".
                    if (String.Compare(id, found.ID, true) == 0)
                    {
                        break;
                    }
                    else
                    {
                        found = null;
                    }
                }
                else
                {
                    found = FindControl<T>(activeControl, id);

                    if (found != null)
                    {
                        break;
                    }
                }
            }
        }
        return found;
    }

    /// <summary>
    /// The message goes into a JavaScript alert that runs when the page loads. Every call uses the
    /// key "ALERT", and ASP.NET registers a given type/key pair only once per response.
    /// </summary>
    public void showAlert(string mesg)
    {
        System.Web.UI.ScriptManager.RegisterStartupScript(
                    this,
                    this.GetType(),
                    "ALERT",
                    "alert('" + mesg + "');",
                    true);
    }
    /// <summary>
    /// On the first request this checks access and sets the default filter values. The block after
    /// it then runs on every request and sets the data source filters again.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        mainfunc fd = new mainfunc();

        // 判斷權限
        if (!Page.IsPostBack)
        {
            //以登入身份取得使用者參數
            if (fd.CheckUserMenu(Session["LoginUserId"].ToString(), Request.QueryString["Sel"]) == 0)
            {
                Response.Redirect("MainPage.aspx?Sel=STK_Estimated");
                return;
            }

            // Gives the last day of the current month. On the 15th, one month ahead is the 15th of
            // the next month, and subtracting 15 days lands on the last day of this month. From
            // the 31st of a 31-day month followed by a 30-day month, AddMonths(1) lands on the
            // 30th, and subtracting 30 days gives the 31st of this month.
            deENDDT.Date = DateTime.Now.AddMonths(1).AddDays(-DateTime.Now.AddMonths(1).Day);
            // Subtracting (Day - 1) days gives the first of the current month. The time part is
            // kept, but the filters only format the date.
            deBEGDT.Date = DateTime.Now.AddDays(-(DateTime.Now.Day - 1));

            string strNO_STORE = "";
            System.Data.DataView ADataView;
            System.Data.DataTable ADataTable;

            // A non-empty store code ties the user to one store, so both the store list and the
            // grid are limited to that store.
            strNO_STORE = fd.GetUserNO_STORE(Session["LoginUserId"].ToString());
            if (strNO_STORE.Length > 0)
            {
                edsPOS_storedat.Where = string.Format("it.NO_STORE = '{0}'", EsqlText(strNO_STORE));
                edsPOS_BUDGET.Where = string.Format("it.NO_STORE = '{0}' and it.SALE_DATE >= datetime'{1}' and it.SALE_DATE <= datetime'{2}'", EsqlText(strNO_STORE), deBEGDT.Date.ToString("yyyy-MM-dd 00:00:00"), deENDDT.Date.ToString("yyyy-MM-dd 23:59:59"));
            }
            else
            {
                // This value is used only if the query below returns no row; otherwise it is
                // overwritten.
                strNO_STORE = fd.GetUserNO_STORE_HQ(Session["LoginUserId"].ToString());
                // Takes the lowest store code, which becomes the default grid filter for users
                // without a fixed store.
                SqlDataSource1.SelectCommand = "select top 1 NO_STORE from dbo.POS_storedat order by NO_STORE";
                SqlDataSource1.SelectParameters.Clear();
                ADataView = (System.Data.DataView)SqlDataSource1.Select(new System.Web.UI.DataSourceSelectArguments());
                if (ADataView.Count > 0)
                {
                    ADataTable = ADataView.ToTable();
                    // The nested loops keep the last cell read. With one row and one column, that
                    // cell is the store code.
                    foreach (System.Data.DataRow ADataRow in ADataTable.Rows)
                    {
                        foreach (System.Data.DataColumn ADataColumn in ADataTable.Columns)
                        {
                            strNO_STORE = ADataRow[ADataColumn].ToString();
                        }
                    }
                }
              edsPOS_BUDGET.Where = string.Format("it.NO_STORE = '{0}' and it.SALE_DATE >= datetime'{1}' and it.SALE_DATE <= datetime'{2}'", EsqlText(strNO_STORE), deBEGDT.Date.ToString("yyyy-MM-dd 00:00:00"), deENDDT.Date.ToString("yyyy-MM-dd 23:59:59"));
            }
            // Selects the first store in both combos, so they need at least one item at this
            // point.
            cbSTORE_NO.SelectedIndex = 0;
            cbSTORE_NO2.SelectedIndex = 0;
            deBEGDT2.Date = DateTime.Now;
            deENDDT2.Date = DateTime.Now;
            tbSALE_AMT.Text = "";
        }

        {
            // Runs on first loads and postbacks alike, so the data sources get their Where clauses
            // again on each request.
            string strNO_STORE = "";
            System.Data.DataView ADataView;
            System.Data.DataTable ADataTable;

            strNO_STORE = fd.GetUserNO_STORE(Session["LoginUserId"].ToString());
            if (strNO_STORE.Length > 0)
            {
                edsPOS_storedat.Where = string.Format("it.NO_STORE = '{0}'", EsqlText(strNO_STORE));
                edsPOS_BUDGET.Where = string.Format("it.NO_STORE = '{0}' and it.SALE_DATE >= datetime'{1}' and it.SALE_DATE <= datetime'{2}'", EsqlText(strNO_STORE), deBEGDT.Date.ToString("yyyy-MM-dd 00:00:00"), deENDDT.Date.ToString("yyyy-MM-dd 23:59:59"));
            }
            else
            {
                strNO_STORE = fd.GetUserNO_STORE_HQ(Session["LoginUserId"].ToString());
                SqlDataSource1.SelectCommand = "select top 1 NO_STORE from dbo.POS_storedat order by NO_STORE";
                SqlDataSource1.SelectParameters.Clear();
                ADataView = (System.Data.DataView)SqlDataSource1.Select(new System.Web.UI.DataSourceSelectArguments());
                if (ADataView.Count > 0)
                {
                    ADataTable = ADataView.ToTable();
                    foreach (System.Data.DataRow ADataRow in ADataTable.Rows)
                    {
                        foreach (System.Data.DataColumn ADataColumn in ADataTable.Columns)
                        {
                            strNO_STORE = ADataRow[ADataColumn].ToString();
                        }
                    }
                }
                // On a postback, a user without a fixed store sees the store picked in cbSTORE_NO.
                // The text is taken up to the first ';' and trimmed, so "S01;Name" gives "S01".
                if (Page.IsPostBack)
                    strNO_STORE = cbSTORE_NO.Text.Split(';')[0].Trim();
                edsPOS_BUDGET.Where = string.Format("it.NO_STORE = '{0}' and it.SALE_DATE >= datetime'{1}' and it.SALE_DATE <= datetime'{2}'", EsqlText(strNO_STORE), deBEGDT.Date.ToString("yyyy-MM-dd 00:00:00"), deENDDT.Date.ToString("yyyy-MM-dd 23:59:59"));
            }
        }
    }

    /// <summary>
    /// Fills defaults for a new row. SALE_AMT starts empty, so RowValidating makes the user enter
    /// it. The empty NO_STORE placeholder is then replaced with the first item of the edit-form
    /// store combo.
    /// </summary>
    protected void ASPxGridView1_InitNewRow(object sender, DevExpress.Web.Data.ASPxDataInitNewRowEventArgs e)
    {
        ASPxGridView grid = sender as ASPxGridView;
        e.NewValues["MsgId"] = Guid.NewGuid().ToString();
        e.NewValues["NO_STORE"] = "";
        e.NewValues["SALE_DATE"] = DateTime.Now;
        e.NewValues["SALE_AMT"] = "";
        e.NewValues["CREATE_ID"] = Session["LoginUserName"].ToString();
        e.NewValues["CREATE_DT"] = DateTime.Now;

        GridViewDataColumn colNO_STORE = (GridViewDataColumn)grid.Columns["NO_STORE"];
        ASPxComboBox cbNO_STORE = grid.FindEditRowCellTemplateControl(colNO_STORE, "cbNO_STORE") as ASPxComboBox;
        // Needs the template combo to exist with at least one item. Otherwise SelectedItem is
        // null.
        cbNO_STORE.SelectedIndex = 0;
        e.NewValues["NO_STORE"] = cbNO_STORE.SelectedItem.Value.ToString();
    }

    /// <summary>
    /// SALE_DATE can only be typed for a new row, because it is part of the duplicate check in
    /// RowValidating. CREATE_ID and CREATE_DT are always read-only, because RowInserting and
    /// RowUpdating set them on the server.
    /// </summary>
    protected void ASPxGridView1_CellEditorInitialize(object sender, ASPxGridViewEditorEventArgs e)
    {
        string colName = e.Column.FieldName;
        ASPxGridView gridView = sender as ASPxGridView;
        
        if (gridView == null || !gridView.IsNewRowEditing)
        {
            if (colName == "SALE_DATE")
            {
                e.Editor.ReadOnly = true;
                e.Editor.BackColor = System.Drawing.Color.LightGray;
            }
        }

        if (colName == "CREATE_ID" || colName == "CREATE_DT")
        {
            e.Editor.ReadOnly = true;
            e.Editor.BackColor = System.Drawing.Color.LightGray;
        }
    }

    protected void ASPxGridView1_RowInserting(object sender, DevExpress.Web.Data.ASPxDataInsertingEventArgs e)
    {
        // A fresh MsgId replaces the one made in InitNewRow, so the stored key comes from this
        // line.
        e.NewValues["MsgId"] = Guid.NewGuid().ToString();
        e.NewValues["CREATE_ID"] = Session["LoginUserName"].ToString();
        e.NewValues["CREATE_DT"] = DateTime.Now;

        ASPxGridView grid = sender as ASPxGridView;
        if (grid != null)
        {
            GridViewDataColumn colNO_STORE = (GridViewDataColumn)grid.Columns["NO_STORE"];
            ASPxComboBox cbNO_STORE = grid.FindEditRowCellTemplateControl(colNO_STORE, "cbNO_STORE") as ASPxComboBox;
            // The store comes from the edit-form combo, not from an editor bound to the column.
            e.NewValues["NO_STORE"] = cbNO_STORE.SelectedItem.Value.ToString();
        }
    }

    /// <summary>
    /// Collects cell errors in e.Errors and builds a row-level message. Setting any error makes the
    /// grid reject the insert or update.
    /// </summary>
    protected void ASPxGridView1_RowValidating(object sender, DevExpress.Web.Data.ASPxDataValidationEventArgs e)
    {
        mainfunc cd = new mainfunc();

        bool isError = false;
        string errMsg = "";

        if (cd.ISDBNULLT(e.NewValues["SALE_AMT"]).Length == 0)
        {
            this.AddError(e.Errors, ASPxGridView1.Columns["SALE_AMT"], "請輸入目標業績");
            errMsg += "(目標業績)";
            isError = true;
        }
        else
        {
            try
            {
                // Convert.ToInt32 throws on values such as "12.5" or "abc", and on values above
                // Int32.MaxValue. The catch below reports all of these the same way as a missing
                // amount.
                int SALE_AMT = Convert.ToInt32(e.NewValues["SALE_AMT"]);

                if (SALE_AMT <= 0)
                {
                    this.AddError(e.Errors, ASPxGridView1.Columns["SALE_AMT"], "請輸入目標業績");
                    errMsg += "(目標業績)";
                    isError = true;
                }
            }
            catch (Exception)
            {
                
                this.AddError(e.Errors, ASPxGridView1.Columns["SALE_AMT"], "請輸入目標業績");
                errMsg += "(目標業績)";
                isError = true;
            }
        }

        if (cd.ISDBNULLT(e.NewValues["SALE_DATE"]).Length == 0)
        {
            this.AddError(e.Errors, ASPxGridView1.Columns["SALE_DATE"], "請輸入營業日期");
            errMsg += "(營業日期)";
            isError = true;
        }
        else
        {
            // Duplicate dates are only checked for new rows, since existing rows cannot change
            // SALE_DATE.
            if (ASPxGridView1.IsNewRowEditing)
            {
                try
                {
                    string strNO_STORE = string.Empty;

                    ASPxGridView grid = sender as ASPxGridView;
                    if (grid != null)
                    {
                        GridViewDataColumn colNO_STORE = (GridViewDataColumn)grid.Columns["NO_STORE"];
                        ASPxComboBox cbNO_STORE = grid.FindEditRowCellTemplateControl(colNO_STORE, "cbNO_STORE") as ASPxComboBox;
                        e.NewValues["NO_STORE"] = cbNO_STORE.SelectedItem.Value.ToString();
                        strNO_STORE = cbNO_STORE.SelectedItem.Value.ToString();
                    }

                    // If the grid cast failed, strNO_STORE stays empty and CheckBUDGETExist is
                    // called with an empty store code.
                    System.DateTime SALE_DATE = Convert.ToDateTime(cd.ISDBNULLT(e.NewValues["SALE_DATE"]));
                    int rowCount= cd.CheckBUDGETExist(strNO_STORE, SALE_DATE);
                    if (rowCount > 0)
                    {
                        // This case adds no label to errMsg, so the row error reads only "新增錯誤"
                        // with no column name.
                        this.AddError(e.Errors, ASPxGridView1.Columns["SALE_DATE"], String.Format("營業日期({0})已經存在",SALE_DATE.ToShortDateString()));
                        isError = true;
                    }
                }
                catch (Exception ex)
                {
                    // Any failure in the combo lookup, date conversion or existence query shows
                    // its full exception text under SALE_DATE.
                    this.AddError(e.Errors, ASPxGridView1.Columns["SALE_DATE"], ex.ToString());
                    errMsg += "(營業日期)";
                    isError = true;
                }
            }
        }

        if (isError)
        {
            // The prefix tells an insert failure apart from an edit failure; errMsg then lists the
            // failing columns, for example "(目標業績)(營業日期)".
            if (ASPxGridView1.IsNewRowEditing)
                e.RowError = "新增錯誤" + errMsg;
            else
                e.RowError = "修改錯誤" + errMsg;
        }
    }

    /// <summary>
    /// Keeps the first message given for a column; later messages for the same column are dropped.
    /// </summary>
    private void AddError(Dictionary<GridViewColumn, string> errors, GridViewColumn column, string errorText)
    {
        if (errors.ContainsKey(column))
            return;
        errors[column] = errorText;
    }

    /// <summary>
    /// Doubles single quotes so the value can sit inside a quoted Entity SQL literal: O'K becomes
    /// O''K. A null value is returned unchanged.
    /// </summary>
    private static string EsqlText(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    protected void ASPxGridView1_HtmlRowCreated(object sender, ASPxGridViewTableRowEventArgs e)
    {
        if (e.RowType != GridViewRowType.Data)
            return;
        // Stores the row's current background in the page-global variable defcolor, so onmouseout
        // can restore it.
        e.Row.Attributes.Add("onmouseover", "defcolor=this.style.backgroundColor;this.style.backgroundColor='#FFBB33';");
        e.Row.Attributes.Add("onmouseout", "this.style.backgroundColor=defcolor;");
    }

    // QUERY
    protected void btnQUERY_Click(object sender, EventArgs e)
    {
        mainfunc fd = new mainfunc();

        System.DateTime BEGDT = Convert.ToDateTime(deBEGDT.Text);
        System.DateTime ENDDT = Convert.ToDateTime(deENDDT.Text);
        // With a begin on the 10th and an end on the 9th, IDays is -1. The end date is reset to
        // the begin date and nothing is queried.
        int IDays = (ENDDT - BEGDT).Days;
        if (IDays < 0)
        {
            deENDDT.Date = deBEGDT.Date;
            showAlert("查詢區間 日期迄天 不可小於 日期起天");
            return;
        }

        string strNO_STORE = fd.GetUserNO_STORE(Session["LoginUserId"].ToString());
        if (strNO_STORE.Length > 0)
        {
            edsPOS_storedat.Where = string.Format("it.NO_STORE = '{0}'", EsqlText(strNO_STORE));
        }
        else
        {
            // Users without a fixed store use the combo's text. The split below keeps the part
            // before the first ';', or the whole text if there is none.
            strNO_STORE = cbSTORE_NO.Text;
        }

        string[] NO_STORE = strNO_STORE.Split(';');
        strNO_STORE = NO_STORE[0].Trim();
        // The end bound is 23:59:59, so records from any time on the end day are included.
        edsPOS_BUDGET.Where = string.Format("it.NO_STORE = '{0}' and it.SALE_DATE >= datetime'{1}' and it.SALE_DATE <= datetime'{2}'", EsqlText(strNO_STORE), deBEGDT.Date.ToString("yyyy-MM-dd 00:00:00"), deENDDT.Date.ToString("yyyy-MM-dd 23:59:59"));
    }

    /// <summary>
    /// For each NO_STORE cell, this shows the store name in the cell template label. It also sets
    /// the store combo in the grid to the cell's value.
    /// </summary>
    protected void ASPxGridView1_HtmlDataCellPrepared(object sender, ASPxGridViewTableDataCellEventArgs e)
    {
        mainfunc fd = new mainfunc();

        ASPxGridView grid = sender as ASPxGridView;
        if (grid != null)
        {
            if (e.DataColumn.FieldName == "NO_STORE")
            {
                ASPxLabel lbl = grid.FindRowCellTemplateControl(e.VisibleIndex, e.DataColumn, "labNO_STORE") as ASPxLabel;

                cPOS_NM_STORE POS_NM_STORE = new cPOS_NM_STORE();
                POS_NM_STORE.MsgId = "";
                POS_NM_STORE.NO_STORE = fd.ISDBNULLT(e.CellValue.ToString());
                POS_NM_STORE.NM_STORE = "";
                POS_NM_STORE.KEY_TEXT = "";
                // GetPOS_NM_STORE takes an object with only NO_STORE filled and returns one whose
                // NM_STORE is shown in the label.
                POS_NM_STORE = fd.GetPOS_NM_STORE(POS_NM_STORE);
                lbl.Text = POS_NM_STORE.NM_STORE;

                //to select the given dat columns value
                ASPxComboBox cbNO_STORE = FindControl<ASPxComboBox>(grid, "cbNO_STORE");
                // FindControl returns the first cbNO_STORE found depth-first anywhere in the grid,
                // not one tied to this row.
                if (cbNO_STORE != null)
                {
                    // With a single item there is nothing to match, so it is selected directly.
                    if (cbNO_STORE.Items.Count == 1)
                        cbNO_STORE.SelectedIndex = 0;
                    else
                    {
                        for (int i = 0; i < cbNO_STORE.Items.Count; i++)
                        {
                            // Items are compared by exact, case-sensitive value. If nothing
                            // matches, the selection is left as it was.
                            if (cbNO_STORE.Items[i].Value.ToString().Equals(fd.ISDBNULLT(e.CellValue.ToString())))
                            {
                                cbNO_STORE.SelectedIndex = i;
                                break;
                            }
                        }
                    }
                    
                    // The store cannot change on an existing row; it stays editable only while a
                    // new row is open.
                    if(!(ASPxGridView1.IsNewRowEditing))
                        cbNO_STORE.Enabled = false;
                }
            }
        }
    }

    /// <summary>
    /// After an insert, the same store and date filter as btnQUERY_Click is applied again so the
    /// grid reloads with it.
    /// </summary>
    protected void ASPxGridView1_RowInserted(object sender, DevExpress.Web.Data.ASPxDataInsertedEventArgs e)
    {
        mainfunc fd = new mainfunc();

        string strNO_STORE = fd.GetUserNO_STORE(Session["LoginUserId"].ToString());
        if (strNO_STORE.Length > 0)
        {
            edsPOS_storedat.Where = string.Format("it.NO_STORE = '{0}'", EsqlText(strNO_STORE));
        }
        else
        {
            strNO_STORE = cbSTORE_NO.Text;
        }

        string[] NO_STORE = strNO_STORE.Split(';');
        strNO_STORE = NO_STORE[0].Trim();
        edsPOS_BUDGET.Where = string.Format("it.NO_STORE = '{0}' and it.SALE_DATE >= datetime'{1}' and it.SALE_DATE <= datetime'{2}'", EsqlText(strNO_STORE), deBEGDT.Date.ToString("yyyy-MM-dd 00:00:00"), deENDDT.Date.ToString("yyyy-MM-dd 23:59:59"));
    }

    protected void ASPxGridView1_RowUpdating(object sender, DevExpress.Web.Data.ASPxDataUpdatingEventArgs e)
    {
        // CREATE_ID and CREATE_DT are overwritten with the editing user and the current time on
        // every update, not only on creation.
        e.NewValues["CREATE_ID"] = Session["LoginUserName"].ToString();
        e.NewValues["CREATE_DT"] = DateTime.Now;

        ASPxGridView grid = sender as ASPxGridView;
        if (grid != null)
        {
            GridViewDataColumn colNO_STORE = (GridViewDataColumn)grid.Columns["NO_STORE"];
            ASPxComboBox cbNO_STORE = grid.FindEditRowCellTemplateControl(colNO_STORE, "cbNO_STORE") as ASPxComboBox;
            e.NewValues["NO_STORE"] = cbNO_STORE.SelectedItem.Value.ToString();
        }
    }

    /// <summary>
    /// After an update, the store and date filter is rebuilt in the same way as after an insert.
    /// </summary>
    protected void ASPxGridView1_RowUpdated(object sender, DevExpress.Web.Data.ASPxDataUpdatedEventArgs e)
    {
        mainfunc fd = new mainfunc();

        string strNO_STORE = fd.GetUserNO_STORE(Session["LoginUserId"].ToString());
        if (strNO_STORE.Length > 0)
        {
            edsPOS_storedat.Where = string.Format("it.NO_STORE = '{0}'", EsqlText(strNO_STORE));
        }
        else
        {
            strNO_STORE = cbSTORE_NO.Text;
        }

        string[] NO_STORE = strNO_STORE.Split(';');
        strNO_STORE = NO_STORE[0].Trim();
        edsPOS_BUDGET.Where = string.Format("it.NO_STORE = '{0}' and it.SALE_DATE >= datetime'{1}' and it.SALE_DATE <= datetime'{2}'", EsqlText(strNO_STORE), deBEGDT.Date.ToString("yyyy-MM-dd 00:00:00"), deENDDT.Date.ToString("yyyy-MM-dd 23:59:59"));
    }

    /// <summary>
    /// Writes one SALE_AMT to every date in a range for the store picked in cbSTORE_NO2. The range,
    /// amount and store are checked first.
    /// </summary>
    protected void btnBUDGET_Click(object sender, EventArgs e)
    {
        mainfunc fd = new mainfunc();

        System.DateTime BEGDT = Convert.ToDateTime(deBEGDT2.Text);
        System.DateTime ENDDT = Convert.ToDateTime(deENDDT2.Text);
        int IDays = (ENDDT - BEGDT).Days;
        if (IDays < 0)
        {
            deENDDT2.Date = deBEGDT2.Date;
            showAlert("營業日期區間 日期迄天 不可小於 日期起天");
            return;
        }
        // IDays counts whole days between the two dates, so the 1st to the 20th gives 19. A span
        // of 46 calendar days gives 45 and is still allowed; 47 days is rejected.
        if (IDays>45)
        {
            showAlert(String.Format("營業日期區間天數最長45天，您下的區間天數已經超過45天了({0}天)。",IDays));
            return;
        }

        string strSALE_AMT = fd.ISDBNULLT(tbSALE_AMT.Text);
        if (strSALE_AMT.Length == 0)
        {
            showAlert("目標業績０，整批帶入失敗！");
            return;
        }
        // The amount must be a positive Int32. Empty text, zero, negative values and non-numeric
        // text each stop with their own alert.
        int SALE_AMT = 0;
        try
        {
            SALE_AMT = Convert.ToInt32(strSALE_AMT);
            if (SALE_AMT <= 0)
            {
                showAlert("目標業績不可小於或等於０，整批帶入失敗！");
                return;
            }
        }
        catch (Exception)
        {
            showAlert("資料型態錯誤，整批帶入失敗！");
            return;
        }

        string strNO_STORE = cbSTORE_NO2.Text;
        string[] NO_STORE = strNO_STORE.Split(';');
        strNO_STORE = NO_STORE[0].Trim();

        // The grid is not refreshed here, which is why the success message asks the user to query
        // again.
        int intSTATUS = fd.wrPOS_BUDGET(strNO_STORE, BEGDT, ENDDT, SALE_AMT, Session["LoginUserName"].ToString());
        // Only a return of CONST_SUCCEED (0) counts as success; any other value is reported as a
        // failure.
        if (intSTATUS == CONST_SUCCEED)
        {
            showAlert("整批帶入新增完成，請重新查詢以取得最新數據！");
        }
        else
        { 
            showAlert("整批帶入新增失敗！");
        }
    }
}
