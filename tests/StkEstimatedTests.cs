/*
 * End-to-end tests of the store sales-target page that sign users in through Browser and drive the
 * batch form, the query form and the grid's New, Edit, Update and Cancel links. Day gives the
 * yyyy-MM-dd text that the forms take, Shown gives the MM/dd/yyyy text that the grid displays, and
 * Row composes a line in the same shape that Browser.Rows yields. Tests that write to the same
 * store use different days of the current month or fixed months, and they check with Contains
 * where other tests may have added rows.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using Xunit;

// "store" keeps 台中店 (S002); "hq" is head office.
public class StkEstimatedTests
{
    /// <summary>
    /// Edit-row field names are built from the grid ID, then E plus the field name (the cell ID),
    /// then the editor ID Editor.
    /// </summary>
    const string Amount = "ASPxGridView1$ESALE_AMT$Editor";
    const string Date = "ASPxGridView1$ESALE_DATE$Editor";
    /// <summary>
    /// Gives the first day of this month: on the 17th, moving 1 - 17 = -16 days lands on the 1st.
    /// </summary>
    static readonly DateTime First = DateTime.Today.AddDays(1 - DateTime.Today.Day);

    static string Day(DateTime day)
    {
        return day.ToString("yyyy-MM-dd");
    }

    static string Shown(DateTime day)
    {
        return day.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture);
    }

    static string Row(string store, DateTime day, int amount, string creator)
    {
        return store + " " + Shown(day) + " " + amount + " " + creator;
    }

    static void Batch(Browser user, string store, DateTime begin, DateTime end, string amount)
    {
        // The button's name and caption are posted, and that is what marks it as the button that
        // was clicked.
        user.Post("cbSTORE_NO2", store, "deBEGDT2", Day(begin), "deENDDT2", Day(end), "tbSALE_AMT", amount, "btnBUDGET", "整批帶入");
    }

    static void Query(Browser user, string store, DateTime begin, DateTime end)
    {
        user.Post("cbSTORE_NO", store, "deBEGDT", Day(begin), "deENDDT", Day(end), "btnQUERY", "查詢");
    }

    [Fact]
    public void SigningInOpensThePageOnlyWithItsMenu()
    {
        Assert.Contains("STK_Estimated.aspx", new Browser("store").Url);
        // A user without the page's menu is expected to end up back on MainPage with the page name
        // in Sel.
        Assert.EndsWith("MainPage.aspx?Sel=STK_Estimated", new Browser("guest").Url);
    }

    [Fact]
    public void StoreUserFirstSeesThisMonthOfTheirStore()
    {
        Browser store = new Browser("store");
        Batch(store, "S002", First, First, "5000");
        store.Get("STK_Estimated.aspx?Sel=STK_Estimated");
        Assert.Contains("value=\"" + Day(First) + "\" name=\"deBEGDT\"", store.Page);
        // The last day of the month is the first of next month minus one day: for May, June 1
        // minus one day is May 31.
        Assert.Contains("value=\"" + Day(First.AddMonths(1).AddDays(-1)) + "\" name=\"deENDDT\"", store.Page);
        Assert.DoesNotContain("台北店", store.Page);
        Assert.Contains(Row("台中店", First, 5000, "王店長"), store.Rows);
    }

    [Fact]
    public void HeadOfficeFirstSeesTheFirstStore()
    {
        Browser hq = new Browser("hq");
        Batch(hq, "S001", First.AddDays(1), First.AddDays(1), "2100");
        hq.Get("STK_Estimated.aspx?Sel=STK_Estimated");
        Assert.Contains("高雄店", hq.Page);
        Assert.Contains(Row("台北店", First.AddDays(1), 2100, "陳總部"), hq.Rows);
    }

    [Fact]
    public void QueryShowsTheChosenStoreAndRangeWithNamesAndRowColours()
    {
        Browser hq = new Browser("hq");
        Batch(hq, "S003", new DateTime(2025, 3, 1), new DateTime(2025, 3, 4), "300");
        Query(hq, "S003", new DateTime(2025, 3, 2), new DateTime(2025, 3, 3));
        // A batch over March 1 to 4 queried for March 2 to 3 must show exactly those two days, in
        // date order.
        Assert.Equal(new[] { Row("高雄店", new DateTime(2025, 3, 2), 300, "陳總部"), Row("高雄店", new DateTime(2025, 3, 3), 300, "陳總部") }, hq.Rows);
        Assert.Contains("onmouseover=\"defcolor=this.style.backgroundColor;", hq.Page);
        Query(hq, "S003", new DateTime(2025, 3, 4), new DateTime(2025, 3, 4));
        EditRowOf(hq, new DateTime(2025, 3, 4));
        hq.Grid("Update", Amount, "400");
        Assert.Equal(new[] { Row("高雄店", new DateTime(2025, 3, 4), 400, "陳總部") }, hq.Rows);
        Query(hq, "S003", new DateTime(2025, 3, 3), new DateTime(2025, 3, 2));
        Assert.Equal("查詢區間 日期迄天 不可小於 日期起天", hq.Alert);
        Assert.Contains("value=\"2025-03-03\" name=\"deENDDT\"", hq.Page);
    }

    [Fact]
    public void BatchGivesEachDayOneTarget()
    {
        Browser store = new Browser("store");
        Batch(store, "S002", new DateTime(2025, 5, 1), new DateTime(2025, 5, 31), "1000");
        Assert.Equal("整批帶入新增完成，請重新查詢以取得最新數據！", store.Alert);
        // May 31 overlaps the first batch and is overwritten with 2000, while June 1 is added. May
        // 1 to June 30 then holds 31 + 1 = 32 rows, with May 30 at index 29 still at 1000 and May
        // 31 at index 30 at 2000.
        Batch(store, "S002", new DateTime(2025, 5, 31), new DateTime(2025, 6, 1), "2000");
        Query(store, "S002", new DateTime(2025, 5, 1), new DateTime(2025, 6, 30));
        Assert.Equal(32, store.Rows.Count);
        Assert.Equal(Row("台中店", new DateTime(2025, 5, 30), 1000, "王店長"), store.Rows[29]);
        Assert.Equal(Row("台中店", new DateTime(2025, 5, 31), 2000, "王店長"), store.Rows[30]);
    }

    [Fact]
    public void BatchAlertsOnBadInputAndWritesNothing()
    {
        Browser store = new Browser("store");
        DateTime begin = new DateTime(2025, 7, 1);
        Batch(store, "S002", begin, begin.AddDays(-1), "100");
        Assert.Equal("營業日期區間 日期迄天 不可小於 日期起天", store.Alert);
        Batch(store, "S002", begin, begin.AddDays(46), "100");
        // July 1 plus 46 days is reported as 46 days, one more than the 45 allowed.
        Assert.Equal("營業日期區間天數最長45天，您下的區間天數已經超過45天了(46天)。", store.Alert);
        Batch(store, "S002", begin, begin, "");
        Assert.Equal("目標業績０，整批帶入失敗！", store.Alert);
        Batch(store, "S002", begin, begin, "0");
        Assert.Equal("目標業績不可小於或等於０，整批帶入失敗！", store.Alert);
        // "1O0" uses the letter O, so it is not a number.
        Batch(store, "S002", begin, begin, "1O0");
        Assert.Equal("資料型態錯誤，整批帶入失敗！", store.Alert);
        // None of the rejected batches may have written a row anywhere in the range they covered.
        Query(store, "S002", begin.AddDays(-1), begin.AddDays(46));
        Assert.Empty(store.Rows);
    }

    [Fact]
    public void AddingATargetInTheGrid()
    {
        Browser store = new Browser("store");
        store.Grid("New");
        store.Grid("Update", Date, Day(First.AddDays(4)), Amount, "700");
        Assert.Contains(Row("台中店", First.AddDays(4), 700, "王店長"), store.Rows);
    }

    [Fact]
    public void AddingKeepsTheRowOpenOnBadAmountsAndTakenDays()
    {
        Browser store = new Browser("store");
        Batch(store, "S002", First.AddDays(5), First.AddDays(5), "600");
        store.Grid("New");
        // An empty, a zero and a non-numeric amount must each keep the edit row open with both the
        // field error and the row error.
        foreach (string amount in new[] { "", "0", "seven" })
        {
            store.Grid("Update", Amount, amount);
            Assert.Contains("請輸入目標業績", store.Page);
            Assert.Contains("新增錯誤(目標業績)", store.Page);
        }
        // A day that already holds a target is refused, and the earlier 600 stays.
        store.Grid("Update", Date, Day(First.AddDays(5)), Amount, "800");
        Assert.Contains("營業日期(" + Shown(First.AddDays(5)) + ")已經存在", store.Page);
        Assert.Contains(Row("台中店", First.AddDays(5), 600, "王店長"), store.Rows);
    }

    static void EditRowOf(Browser user, DateTime day)
    {
        // Takes the postback argument (the row key) from the Edit link in the row whose date cell
        // shows this day, then follows it.
        user.Grid(Regex.Match(user.Page, "'([^']*)'\\)\">Edit </a></td><td><span[^>]*>[^<]*</span></td><td>" + Shown(day)).Groups[1].Value);
    }

    [Fact]
    public void EditingATargetKeepsItsDateAndStore()
    {
        Browser store = new Browser("store");
        Batch(store, "S002", First.AddDays(6), First.AddDays(6), "100");
        EditRowOf(store, First.AddDays(6));
        // While editing, the store, date and creator fields are locked, and only the amount can
        // change.
        Assert.Contains("name=\"ASPxGridView1$ENO_STORE$cbNO_STORE\" disabled=\"disabled\"", store.Page);
        Assert.Contains("readonly=\"ReadOnly\" name=\"ASPxGridView1$ESALE_DATE$Editor\"", store.Page);
        Assert.Contains("readonly=\"ReadOnly\" name=\"ASPxGridView1$ECREATE_ID$Editor\"", store.Page);
        store.Grid("Update", Amount, "150");
        Assert.Contains(Row("台中店", First.AddDays(6), 150, "王店長"), store.Rows);
    }

    [Fact]
    public void CancelLeavesTheTargetAsItWas()
    {
        Browser store = new Browser("store");
        Batch(store, "S002", First.AddDays(7), First.AddDays(7), "100");
        EditRowOf(store, First.AddDays(7));
        store.Grid("Cancel", Amount, "999");
        // Cancel closes the edit row, so its amount field is gone, and the posted 999 is not
        // saved.
        Assert.DoesNotContain(Amount, store.Page);
        Assert.Contains(Row("台中店", First.AddDays(7), 100, "王店長"), store.Rows);
    }
}
