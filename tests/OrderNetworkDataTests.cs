using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OracleClient;
using System.IO;
using System.Linq;
using System.Text;
using Mono.Data.Sqlite;
using WPFExcelReport;
using Xunit;

// OrderNetworkData as the screen joins it: built from the global parameters, querying through the
// relay client's stand-in on a SQLite file made from stubs/schema.sql.
public class OrderNetworkDataTests : IDisposable
{
    private readonly string file = Path.GetTempFileName();
    private readonly OrderNetworkData data;

    public OrderNetworkDataTests()
    {
        Run(File.ReadAllText("schema.sql"));
        // Two sales order lines; line 01 has orders 100 (GP) and 200 below it, 300 below order 100;
        // order 900 hangs below line 02.
        Run(@"INSERT INTO ABAUFM VALUES ('10','100','001','K1','10','01','001',4,2500,7000,0),
                                        ('10','200','001','K1','10','01','001',1,3000,8000,0),
                                        ('10','300','001','K1','10','100','001',2,1000,1500,0),
                                        ('10','900','001','K1','10','02','001',1,1000,9000,0);
              INSERT INTO ABPOS VALUES ('10','100','001','GP'),('10','200','001','FP'),
                                       ('10','300','001','FP'),('10','900','001','FP');");
        data = new OrderNetworkData(new Dictionary<String, Object>
        {
            { "OracleDB", new OracleConnection() },
            { "proxy", new ObvezoReptServBLClient("Data Source=" + file) },
        });
    }

    public void Dispose()
    {
        File.Delete(file);
    }

    private void Run(string sql, params object[] values)
    {
        using (SqliteConnection connection = new SqliteConnection("Data Source=" + file))
        using (SqliteCommand command = new SqliteCommand(sql, connection))
        {
            connection.Open();
            foreach (object value in values) command.Parameters.Add(new SqliteParameter { Value = value });
            command.ExecuteNonQuery();
        }
    }

    private static DataRow Row(params string[] pairs)
    {
        DataTable table = new DataTable();
        for (int i = 0; i < pairs.Length; i += 2) table.Columns.Add(pairs[i]);
        return table.Rows.Add(pairs.Where((_, i) => i % 2 == 1).ToArray());
    }

    private static DataRow Line(string lfd)
    {
        return Row("VKPAUFKRS", "10", "VKPAUFLFD", lfd, "VKPAUFPOS", "001");
    }

    [Fact]
    public void GetABAUFM_loads_the_order_tree_below_the_line_picked()
    {
        DataSet setUI = data.GetABAUFM(new DataSet(), Line("01"));

        var tree = setUI.Tables["ABAUFM"].Rows.Cast<DataRow>()
            .Select(r => r["LEVEL"] + " " + r["ABAAUFLFD"] + " " + r["ORDERNO"] + " " + r["QTY"]);
        // Depth first: order 300 follows its parent 100. QTY is the weight for GP, else the length, /1000.
        Assert.Equal(new[] { "1 100 10-01-001 2.5", "2 300 10-100-001 1.5", "1 200 10-01-001 8" }, tree);
    }

    [Fact]
    public void GetABAUFM_replaces_the_tree_on_another_pick_and_keeps_it_on_a_failure()
    {
        // Line 05 has no orders: its empty tree's column types differ from a full one's.
        DataSet setUI = data.GetABAUFM(new DataSet(), Line("05"));
        setUI = data.GetABAUFM(setUI, Line("01"));
        setUI = data.GetABAUFM(setUI, Line("02"));
        Assert.Equal(new object[] { "900" }, setUI.Tables["ABAUFM"].Rows.Cast<DataRow>().Select(r => r["ABAAUFLFD"]));

        // A row without the key columns, and a query that fails, leave the tree as it was.
        data.GetABAUFM(setUI, Row("VKPAUFKRS", "10"));
        Run("DROP TABLE ABPOS");
        data.GetABAUFM(setUI, Line("01"));
        Assert.Equal(new object[] { "900" }, setUI.Tables["ABAUFM"].Rows.Cast<DataRow>().Select(r => r["ABAAUFLFD"]));
    }

    [Fact]
    public void GetABFOLGE_loads_the_suppliers_decoded_and_writes_the_name_into_FACTORY()
    {
        // The Oracle driver hands GB2312 bytes over as Latin-1 text.
        string stored = Encoding.GetEncoding("ISO-8859-1").GetString(Encoding.GetEncoding("gb2312").GetBytes("织造厂 "));
        Run("INSERT INTO LIEFDAT VALUES ('00','L1',?),('00','L2','other')", stored);
        Run("INSERT INTO ABFOLGE VALUES ('00','10','100','001','L1'),('00','10','200','001','L2')");
        DataRow dwABPOS = Row("ABPAUFKRS", "10", "ABPAUFLFD", "100", "ABPAUFPOS", "001", "FACTORY", "");

        DataSet dsTarget = data.GetABFOLGE(new DataSet(), dwABPOS);

        Assert.Equal("织造厂", dsTarget.Tables["ABFOLGE"].Rows.Cast<DataRow>().Single()["LSNAME1"]);
        Assert.Equal("织造厂", dwABPOS["FACTORY"]);
    }
}
