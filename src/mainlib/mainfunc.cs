/*
 * Wraps the program's reads and the budget batch write in plain methods, each of which opens its
 * own connection from the "POS" connection string. Open resolves the provider by its invariant
 * name and returns an opened connection, Command binds values to positional parameters, and Scalar
 * runs one query on a fresh connection that it then disposes. The lookups return counts or
 * strings, and ISDBNULLT turns both a missing row and a null column into an empty string.
 * wrPOS_BUDGET does its per-day writes inside one transaction.
 */
using System;
using System.Configuration;
using System.Data.Common;

using dblib;

namespace mainlib
{
    // The program's shared queries, through ADO.NET on the connection string "POS".
    public class mainfunc
    {
        private DbConnection Open()
        {
            ConnectionStringSettings settings = ConfigurationManager.ConnectionStrings["POS"];
            DbConnection conn = DbProviderFactories.GetFactory(settings.ProviderName).CreateConnection();
            conn.ConnectionString = settings.ConnectionString;
            conn.Open();
            return conn;
        }

        // A command whose parameters @p0, @p1, ... hold the values in order.
        private DbCommand Command(DbConnection conn, DbTransaction tran, string sql, params object[] values)
        {
            DbCommand cmd = conn.CreateCommand();
            // tran may be null, as Scalar passes, for a command that runs outside any transaction.
            cmd.Transaction = tran;
            cmd.CommandText = sql;
            // Values are bound by position only, so the SQL must say @p0 for the first value, @p1
            // for the second and so on: ("... USER_ID = @p0 and MENU_ID = @p1", "u1", "m9") binds
            // "u1" to @p0 and "m9" to @p1.
            for (int i = 0; i < values.Length; i++)
            {
                DbParameter param = cmd.CreateParameter();
                param.ParameterName = "@p" + i;
                param.Value = values[i];
                cmd.Parameters.Add(param);
            }
            return cmd;
        }

        private object Scalar(string sql, params object[] values)
        {
            using (DbConnection conn = Open())
            {
                // ExecuteScalar gives null when the query returns no row, and the connection
                // closes when the using block ends, after the value has been read.
                return Command(conn, null, sql, values).ExecuteScalar();
            }
        }

        public int CheckUserMenu(string userId, string menuId)
        {
            // A count above zero means at least one row pairs this user with this menu.
            return Convert.ToInt32(Scalar("select count(*) from POS_USERMENU where USER_ID = @p0 and MENU_ID = @p1", userId, menuId));
        }

        public string GetUserNO_STORE(string userId)
        {
            return ISDBNULLT(Scalar("select NO_STORE from POS_USER where USER_ID = @p0", userId));
        }

        public string GetUserNO_STORE_HQ(string userId)
        {
            return ISDBNULLT(Scalar("select NO_STORE_HQ from POS_USER where USER_ID = @p0", userId));
        }

        /// <summary>
        /// Convert.ToString gives an empty string for both null (no row) and DBNull (a null
        /// column), so the string lookups never return null.
        /// </summary>
        public string ISDBNULLT(object value)
        {
            return Convert.ToString(value);
        }

        public int CheckBUDGETExist(string NO_STORE, DateTime SALE_DATE)
        {
            // Matches the whole calendar day with a half-open range, so a stored time of day still
            // counts: 2025-05-31 14:00 searches from 2025-05-31 00:00 up to but not including
            // 2025-06-01 00:00.
            return Convert.ToInt32(Scalar("select count(*) from POS_BUDGET where NO_STORE = @p0 and SALE_DATE >= @p1 and SALE_DATE < @p2", NO_STORE, SALE_DATE.Date, SALE_DATE.Date.AddDays(1)));
        }

        public cPOS_NM_STORE GetPOS_NM_STORE(cPOS_NM_STORE item)
        {
            // Sets NM_STORE on the given object in place and returns that same object, and an
            // unknown NO_STORE leaves NM_STORE empty.
            item.NM_STORE = ISDBNULLT(Scalar("select NM_STORE from POS_storedat where NO_STORE = @p0", item.NO_STORE));
            return item;
        }

        // Gives each day from BEGDT to ENDDT the target SALE_AMT, all or nothing: 0 when written, 1 when not.
        public int wrPOS_BUDGET(string NO_STORE, DateTime BEGDT, DateTime ENDDT, int SALE_AMT, string userName)
        {
            try
            {
                using (DbConnection conn = Open())
                using (DbTransaction tran = conn.BeginTransaction())
                {
                    // Both ends are cut to midnight and ENDDT is included, so 2025-05-31 to
                    // 2025-06-01 writes two days. If ENDDT is before BEGDT, no day is written and
                    // the empty transaction still commits with result 0.
                    for (DateTime day = BEGDT.Date; day <= ENDDT.Date; day = day.AddDays(1))
                    {
                        // Each day is updated first and inserted only when the update changed no
                        // row, so a day that already holds a target is overwritten rather than
                        // duplicated.
                        if (Command(conn, tran, "update POS_BUDGET set SALE_AMT = @p0, CREATE_ID = @p1, CREATE_DT = @p2 where NO_STORE = @p3 and SALE_DATE >= @p4 and SALE_DATE < @p5",
                            SALE_AMT, userName, DateTime.Now, NO_STORE, day, day.AddDays(1)).ExecuteNonQuery() == 0)
                        {
                            Command(conn, tran, "insert into POS_BUDGET (MsgId, NO_STORE, SALE_DATE, SALE_AMT, CREATE_ID, CREATE_DT) values (@p0, @p1, @p2, @p3, @p4, @p5)",
                                Guid.NewGuid().ToString(), NO_STORE, day, SALE_AMT, userName, DateTime.Now).ExecuteNonQuery();
                        }
                    }
                    // Commit comes only after every day has succeeded. If any command throws, the
                    // using blocks dispose the uncommitted transaction and no day is kept.
                    tran.Commit();
                }
                return 0;
            }
            catch (DbException)
            {
                // Only DbException is turned into 1, and any other exception propagates to the
                // caller.
                return 1;
            }
        }
    }
}
