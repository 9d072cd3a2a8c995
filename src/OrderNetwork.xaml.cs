/*
 * Shows open sales order positions with their customer names and, for the selected position, the
 * production orders that descend from it. SetUp must run first, because it takes the Oracle
 * connection, parameter set and proxy from the caller's dictionary. Window_Loaded, which the query
 * button also calls, builds a fresh OrderNetworkData helper and runs the position query through
 * it. It then re-decodes every cell and binds setUI to the window. Selecting a grid row asks the
 * helper for ABAUFM rows and rebinds the list to the updated set.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using ReflectionStudio.Components.UserControls;
using ReflectionStudio.Core.Events;
using System.Data.OracleClient;
using System.Data;
using System.Text;
namespace WPFExcelReport
{
    /// <summary>
    /// Interaction logic for OrderNetwork.xaml
    /// </summary>
    public partial class OrderNetwork : DocumentBase
    {
        public OracleConnection OracleDB;
        public OracleCommand orlReadCommand =new OracleCommand();
        public ObvezoReptServBLClient proxy = null;    // 声明中继Proxy的实例
        private Dictionary<String, Object> dicParamater;
        public DataSet dsResult;      // 查询生产指示单结果集绑定数据
        /// <summary>
        /// Both the window and listOrderNetwork bind to this set; it holds VKPOS after a load and
        /// also ABAUFM after a row is selected.
        /// </summary>
        public DataSet setUI = new DataSet();
        /// <summary>
        /// InitDataBinding creates this helper anew on each load, so the selection handler depends
        /// on Window_Loaded having run first.
        /// </summary>
        private OrderNetworkData m_OrderNetworkData;
        public DataRow dwABPOS;
        public DataRow dwVKPOS;
        public DataSet dsParamaters;

        public OrderNetwork()
        {
            InitializeComponent();
            this.Name = "订单网络";
        }


        /// <summary>
        /// 设置画面参数
        /// </summary>
        /// <param name="dicParamater"></param>
        public override void SetUp(Dictionary<String, Object> dicParamater)
        {
            base.SetUp(dicParamater);
            this.InitializeComponent();
            this.dicParamater = dicParamater;
            // The keys "OracleDB", "dsParamaters" and "proxy" must be present, because the
            // dictionary indexer throws on a missing key.
            OracleDB = (OracleConnection)dicParamater["OracleDB"];
            dsParamaters = (DataSet)dicParamater["dsParamaters"];
            proxy = (ObvezoReptServBLClient)dicParamater["proxy"];

            // Window_Loaded replaces this command, together with its OrdNum parameter, before any
            // query is run.
            orlReadCommand = OracleDB.CreateCommand();
            orlReadCommand.Parameters.Add("OrdNum", OracleType.NVarChar).Value = "";
        }

        /// <summary>
        /// 窗体载入事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // 初始化数据与画面绑定 
                InitDataBinding();

                // 检索生产指示单资料 
                orlReadCommand = OracleDB.CreateCommand();
                // Quantity columns are divided by 100, so a VKPOFFEN of 1250 gives an OPENQTY of
                // 12.5; rows whose VKPSA or VKPERL is NULL drop out too, because a <> comparison
                // never matches NULL.
                orlReadCommand.CommandText        // 将SQL指令カラム 指定給O/R Mapper
                    = @"SELECT VKPKUNDNR,KDKUNDNA,VKPPOSTYP,VKPAUFKRS,VKPAUFLFD,VKPAUFPOS,VKPARTST,
                        VKPKOLL,VKPART,VKPFARBE,VKPKDARTNR,VKPOFFEN/100 AS OPENQTY,VKPRESERV/100 AS PLANQTY,
                        VKPZUGET/100 AS ALLOCATEQTY, VKPFREIGE/100 AS CONFIRMQTY ,VKPVERS/100 AS DELIVERYQTY,
                        VKPFAKT/100 AS INVQTY,VKPMEEH,VKPNEUDAT,VKPWUTERM,VKPLIEFEING,VKPKDKOMM,VKPZUSATZ
                        FROM VKPOS,KDSTAMM WHERE VKPMANDANT = KDMANDANT AND VKPKUNDNR = KDKUNDNR
                        AND VKPSA <> 'AJ' AND VKPERL <> 'J' ";
                dsResult = m_OrderNetworkData.Connect2Proxy(orlReadCommand);
                if (dsResult.Tables.Count > 0)
                {
                    //返回的数据转码
                    dsResult.Tables[0].TableName = "VKPOS";
                    // Every cell, numeric columns included, goes through the text re-decode below;
                    // a numeric column converts the decoded text back to its own type.
                    foreach (DataRow dw in dsResult.Tables["VKPOS"].Rows)
                    {
                        foreach (DataColumn dc in dsResult.Tables["VKPOS"].Columns)
                        {
                            // ISO-8859-1 maps each character from 0 to 255 back to one byte, and
                            // GB2312 then reads those bytes in pairs for Chinese text; ASCII text
                            // such as "12.5" comes through unchanged, and Trim removes padding.
                            byte[] bytes = Encoding.GetEncoding("ISO-8859-1").GetBytes(dw[dc.ColumnName].ToString().Trim());
                            string str = Encoding.GetEncoding("gb2312").GetString(bytes);
                            dw[dc.ColumnName] = str;
                        }
                    }
                    foreach (DataTable dtTemp in dsResult.Tables)
                    {
                        // 将dtTemp的数据导入setUI
                        setUI = m_OrderNetworkData.ImportDataTable(setUI, dtTemp);
                    }
                }
                
                // AcceptChanges marks the rewritten cells as unchanged, so the re-decode does not
                // count as a user edit.
                setUI.AcceptChanges();

                // 将检索结果绑定到画面上
                this.DataContext = setUI;
            }

            catch (Exception ex)
            {
                // A failure is only logged, and nothing is rebound, even though setUI may already
                // have been cleared.
                Tracer.Error(ex.StackTrace, ex);
            }
        }

        private void MainDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // When the selection is removed and no row is added, the key fields and the list
                // keep their earlier values.
                if (e.AddedItems.Count == 0) return;
                DataRowView dwTemp = e.AddedItems[0] as DataRowView;
                dwVKPOS = dwTemp.Row;

                this.txtVKPAUFKRS.Text = dwVKPOS["VKPAUFKRS"].ToString();
                this.txtVKPAUFLFD.Text = dwVKPOS["VKPAUFLFD"].ToString();
                this.txtVKPAUFPOS.Text = dwVKPOS["VKPAUFPOS"].ToString();

                // This uses the same three key columns shown above to fetch the production tree
                // for the row.
                ReloadABAUFM(dwVKPOS);
            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }
        }

        /// <summary>
        /// 再检索ListView绑定のdataset
        /// </summary>
        private void ReloadABAUFM(DataRow dwVKPOS)
        {
            //根据生成指示单查详细得到工序,订单号设置数据集
            this.setUI = this.m_OrderNetworkData.GetABAUFM(this.setUI, dwVKPOS);
            // The list is bound to the set that GetABAUFM returns, so the newly merged ABAUFM rows
            // appear in it.
            this.listOrderNetwork.DataContext = this.setUI;
        }

        /// <summary>
        /// 查询按钮事件
        /// </summary>
        private void btnQuery_Click(object sender, EventArgs e)
        {
            // Passing null is fine because Window_Loaded never reads its event arguments; a rerun
            // reloads everything and drops any ABAUFM rows.
            Window_Loaded(sender, null);
        }

        /// <summary>
        /// 初始化DataBinding
        /// </summary>
        private void InitDataBinding()
        {
            this.m_OrderNetworkData = new OrderNetworkData();
            this.m_OrderNetworkData.OracleDB = this.OracleDB;
            this.m_OrderNetworkData.proxy = proxy;
            // Clearing removes every table from an earlier load, so repeated queries do not pile
            // VKPOS or ABAUFM tables into setUI.
            this.setUI.Tables.Clear();
            setUI.AcceptChanges();
        }
    }
}
