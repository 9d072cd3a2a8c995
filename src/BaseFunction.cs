using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OracleClient;
using ReflectionStudio.Core.Events;

namespace WPFExcelReport
{
    /// <summary>
    /// 数据处理的基类: 经由中继Proxy执行Oracle指令
    /// </summary>
    public class BaseFunction
    {
        public OracleConnection OracleDB;
        public ObvezoReptServBLClient proxy = null;    // 声明中继Proxy的实例
        public OracleCommand orlReadCommand;
        public DataSet dsResult;

        public BaseFunction()
        {
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="DicGlobalPara">全局参数, 含OracleDB与proxy</param>
        public BaseFunction(Dictionary<String, Object> DicGlobalPara)
        {
            OracleDB = (OracleConnection)DicGlobalPara["OracleDB"];
            proxy = (ObvezoReptServBLClient)DicGlobalPara["proxy"];
        }

        /// <summary>
        /// Sends the command's text and parameters through the relay. Always returns a DataSet: an
        /// empty one when the query fails.
        /// </summary>
        public DataSet Connect2Proxy(OracleCommand orlCommand)
        {
            DataSet dsReturn = new DataSet();
            try
            {
                Dictionary<String, Object> dicParameters = new Dictionary<String, Object>();
                foreach (OracleParameter parameter in orlCommand.Parameters)
                {
                    dicParameters[parameter.ParameterName] = parameter.Value;
                }
                dsReturn = proxy.Query(orlCommand.CommandText, dicParameters);
            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }
            return dsReturn;
        }

        /// <summary>
        /// 将dtSource的数据导入dsTarget: appended to the table of the same name
        /// (its column types may differ from one query to the next), made from dtSource where there is none.
        /// </summary>
        public DataSet ImportDataTable(DataSet dsTarget, DataTable dtSource)
        {
            if (!dsTarget.Tables.Contains(dtSource.TableName))
            {
                dsTarget.Tables.Add(dtSource.Clone());
            }
            foreach (DataRow dw in dtSource.Rows)
            {
                dsTarget.Tables[dtSource.TableName].ImportRow(dw);
            }
            return dsTarget;
        }
    }
}
