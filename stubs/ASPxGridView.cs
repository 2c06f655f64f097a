// Stand-in for DevExpress's ASPxGridView, which is sold, not served: a table bound to its DataSourceID
// that raises the page's events and edits one row at a time (New, Edit, Update, Cancel) through its data source.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress.Web.ASPxGridView;

namespace DevExpress.Web.Data
{
    public class ASPxDataValuesEventArgs : EventArgs
    {
        public OrderedDictionary NewValues = new OrderedDictionary();
    }

    public class ASPxDataInitNewRowEventArgs : ASPxDataValuesEventArgs
    {
    }

    public class ASPxDataInsertingEventArgs : ASPxDataValuesEventArgs
    {
    }

    public class ASPxDataUpdatingEventArgs : ASPxDataValuesEventArgs
    {
    }

    public class ASPxDataValidationEventArgs : ASPxDataValuesEventArgs
    {
        public Dictionary<GridViewColumn, string> Errors = new Dictionary<GridViewColumn, string>();
        public string RowError;
    }

    public class ASPxDataInsertedEventArgs : EventArgs
    {
    }

    public class ASPxDataUpdatedEventArgs : EventArgs
    {
    }
}

namespace DevExpress.Web.ASPxGridView
{
    using DevExpress.Web.Data;

    public enum GridViewRowType
    {
        Header,
        Data,
        InlineEdit
    }

    public class GridViewColumn
    {
    }

    public class GridViewDataColumn : GridViewColumn
    {
        public string FieldName { get; set; }

        [TemplateContainer(typeof(GridViewCell))]
        public ITemplate DataItemTemplate { get; set; }

        [TemplateContainer(typeof(GridViewCell))]
        public ITemplate EditItemTemplate { get; set; }
    }

    public class GridViewColumnCollection : List<GridViewColumn>
    {
        public GridViewColumn this[string fieldName]
        {
            get { return Find(column => ((GridViewDataColumn)column).FieldName == fieldName); }
        }
    }

    public class GridViewCell : TableCell, INamingContainer
    {
    }

    public class ASPxGridViewEditorEventArgs : EventArgs
    {
        public GridViewDataColumn Column;
        public TextBox Editor;
    }

    public class ASPxGridViewTableRowEventArgs : EventArgs
    {
        public GridViewRowType RowType;
        public TableRow Row;
    }

    public class ASPxGridViewTableDataCellEventArgs : EventArgs
    {
        public GridViewDataColumn DataColumn;
        public int VisibleIndex;
        public object CellValue;
    }

    [ParseChildren(true)]
    public class ASPxGridView : WebControl, IPostBackEventHandler, INamingContainer
    {
        Dictionary<string, GridViewCell> cells = new Dictionary<string, GridViewCell>();
        Dictionary<GridViewDataColumn, TextBox> editors = new Dictionary<GridViewDataColumn, TextBox>();
        ASPxDataValidationEventArgs failed;

        /// <summary>
        /// These events are invoked with no null check in this stub, so a page that leaves one
        /// unhandled gets a NullReferenceException, whereas DevExpress's grid raises an event only
        /// when it has a handler.
        /// </summary>
        public event EventHandler<ASPxDataInitNewRowEventArgs> InitNewRow;
        public event EventHandler<ASPxGridViewEditorEventArgs> CellEditorInitialize;
        public event EventHandler<ASPxDataValidationEventArgs> RowValidating;
        public event EventHandler<ASPxDataInsertingEventArgs> RowInserting;
        public event EventHandler<ASPxDataInsertedEventArgs> RowInserted;
        public event EventHandler<ASPxDataUpdatingEventArgs> RowUpdating;
        public event EventHandler<ASPxDataUpdatedEventArgs> RowUpdated;
        public event EventHandler<ASPxGridViewTableRowEventArgs> HtmlRowCreated;
        public event EventHandler<ASPxGridViewTableDataCellEventArgs> HtmlDataCellPrepared;

        public string DataSourceID { get; set; }
        public string KeyFieldName { get; set; }

        public GridViewColumnCollection Columns { get; } = new GridViewColumnCollection();

        // null: no row is edited; "": a new row; else the key of the row being edited.
        string EditingKey
        {
            get { return (string)ViewState["EditingKey"]; }
            set { ViewState["EditingKey"] = value; }
        }

        public bool IsNewRowEditing
        {
            get { return EditingKey == ""; }
        }

        public Control FindRowCellTemplateControl(int visibleIndex, GridViewDataColumn column, string id)
        {
            return cells[visibleIndex + column.FieldName].FindControl(id);
        }

        public Control FindEditRowCellTemplateControl(GridViewDataColumn column, string id)
        {
            return cells["E" + column.FieldName].FindControl(id);
        }

        DataSourceView View
        {
            get { return ((IDataSource)NamingContainer.FindControl(DataSourceID)).GetView(""); }
        }

        public void RaisePostBackEvent(string eventArgument)
        {
            if (eventArgument == "Update")
                Update();
            else
                EditingKey = eventArgument == "Cancel" ? null : eventArgument == "New" ? "" : eventArgument;
        }

        void Update()
        {
            View.Select(DataSourceSelectArguments.Empty, Build);
            LoadPostData(this);
            ASPxDataValidationEventArgs validation = new ASPxDataValidationEventArgs();
            foreach (KeyValuePair<GridViewDataColumn, TextBox> editor in editors)
            {
                validation.NewValues[editor.Key.FieldName] = editor.Value.Text;
            }
            RowValidating(this, validation);
            if (validation.Errors.Count > 0 || validation.RowError != null)
            {
                failed = validation;
                return;
            }
            if (IsNewRowEditing)
            {
                RowInserting(this, new ASPxDataInsertingEventArgs { NewValues = validation.NewValues });
                View.Insert(validation.NewValues, (affected, exception) => false);
                RowInserted(this, new ASPxDataInsertedEventArgs());
            }
            else
            {
                RowUpdating(this, new ASPxDataUpdatingEventArgs { NewValues = validation.NewValues });
                View.Update(new OrderedDictionary { { KeyFieldName, EditingKey } }, validation.NewValues, null, (affected, exception) => false);
                RowUpdated(this, new ASPxDataUpdatedEventArgs());
            }
            EditingKey = null;
        }

        // Builds the edit row's templates and editors, data-bound.
        void CreateEditRow(Table table)
        {
            TableRow row = AddRow(table, GridViewRowType.InlineEdit, Link("Update", "Update"), Link("Cancel", "Cancel"));
            foreach (GridViewDataColumn column in Columns)
            {
                GridViewCell cell = new GridViewCell { ID = "E" + column.FieldName };
                row.Cells.Add(cell);
                cells[cell.ID] = cell;
                if (column.EditItemTemplate != null)
                {
                    column.EditItemTemplate.InstantiateIn(cell);
                }
                else
                {
                    editors[column] = new TextBox { ID = "Editor" };
                    cell.Controls.Add(editors[column]);
                }
            }
            row.DataBind();
        }

        void LoadPostData(Control control)
        {
            foreach (Control child in control.Controls)
            {
                if (child is IPostBackDataHandler && Page.Request.Form[child.UniqueID] != null)
                    ((IPostBackDataHandler)child).LoadPostData(child.UniqueID, Page.Request.Form);
                LoadPostData(child);
            }
        }

        void AddEditRow(Table table, object item)
        {
            CreateEditRow(table);
            ASPxDataInitNewRowEventArgs initNewRow = new ASPxDataInitNewRowEventArgs();
            if (failed == null && item == null)
            {
                InitNewRow(this, initNewRow);
            }
            foreach (KeyValuePair<GridViewDataColumn, TextBox> editor in editors)
            {
                if (failed == null)
                    editor.Value.Text = Convert.ToString(item == null ? initNewRow.NewValues[editor.Key.FieldName] : DataBinder.GetPropertyValue(item, editor.Key.FieldName));
                CellEditorInitialize(this, new ASPxGridViewEditorEventArgs { Column = editor.Key, Editor = editor.Value });
            }
            if (failed != null)
            {
                foreach (KeyValuePair<GridViewColumn, string> error in failed.Errors)
                {
                    cells["E" + ((GridViewDataColumn)error.Key).FieldName].Controls.Add(new Label { Text = error.Value });
                }
                table.Rows.Add(new TableRow { Cells = { new TableCell { Text = failed.RowError, ColumnSpan = Columns.Count + 1 } } });
            }
        }

        TableRow AddRow(Table table, GridViewRowType rowType, params Control[] commands)
        {
            TableRow row = new TableRow();
            table.Rows.Add(row);
            row.Cells.Add(new TableCell());
            foreach (Control command in commands)
            {
                row.Cells[0].Controls.Add(command);
            }
            HtmlRowCreated(this, new ASPxGridViewTableRowEventArgs { RowType = rowType, Row = row });
            return row;
        }

        HyperLink Link(string text, string eventArgument)
        {
            return new HyperLink { Text = text + " ", NavigateUrl = Page.ClientScript.GetPostBackClientHyperlink(this, eventArgument) };
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            Controls.Clear();
            View.Select(DataSourceSelectArguments.Empty, Build);
            if (failed != null)
                LoadPostData(this);
        }

        void Build(IEnumerable data)
        {
            Table table = new Table { GridLines = GridLines.Both, EnableViewState = false };
            Controls.Add(table);
            TableRow header = AddRow(table, GridViewRowType.Header, Link("New", "New"));
            foreach (GridViewDataColumn column in Columns)
            {
                header.Cells.Add(new TableHeaderCell { Text = column.FieldName });
            }
            if (IsNewRowEditing)
            {
                AddEditRow(table, null);
            }
            List<ASPxGridViewTableDataCellEventArgs> prepared = new List<ASPxGridViewTableDataCellEventArgs>();
            int visibleIndex = 0;
            foreach (object item in data)
            {
                string key = DataBinder.GetPropertyValue(item, KeyFieldName).ToString();
                TableRow row = AddRow(table, GridViewRowType.Data, Link("Edit", key));
                foreach (GridViewDataColumn column in Columns)
                {
                    GridViewCell cell = new GridViewCell();
                    row.Cells.Add(cell);
                    cells[visibleIndex + column.FieldName] = cell;
                    object value = DataBinder.GetPropertyValue(item, column.FieldName);
                    if (column.DataItemTemplate != null)
                        column.DataItemTemplate.InstantiateIn(cell);
                    else
                        cell.Text = Convert.ToString(value);
                    prepared.Add(new ASPxGridViewTableDataCellEventArgs { DataColumn = column, VisibleIndex = visibleIndex, CellValue = value });
                }
                if (key == EditingKey)
                {
                    AddEditRow(table, item);
                }
                visibleIndex++;
            }
            foreach (ASPxGridViewTableDataCellEventArgs cell in prepared)
            {
                HtmlDataCellPrepared(this, cell);
            }
        }
    }
}
