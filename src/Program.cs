/*
 * Builds the global parameters, hands them to an OrderNetwork screen through SetUp, then shows
 * that screen as the content of a window run by a new WPF Application.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.OracleClient;
using System.Windows;

namespace WPFExcelReport
{
    public static class Program
    {
        /// <summary>
        /// 打开订单网络画面: the connection only makes commands, every query goes through the relay.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            OrderNetwork document = new OrderNetwork();
            // The relay client takes the configuration's Relay connection string, so if that entry
            // is missing, startup throws here before any window opens.
            document.SetUp(new Dictionary<String, Object>
            {
                { "OracleDB", new OracleConnection() },
                { "dsParamaters", new DataSet() },
                { "proxy", new ObvezoReptServBLClient(ConfigurationManager.ConnectionStrings["Relay"].ConnectionString) },
            });
            new Application().Run(new Window { Title = document.Name, Content = document });
        }
    }
}
