/*
 * Runs the production-order queries for the order network window. Each method builds a
 * parameterised Oracle command keyed on a three-part order number read from a supplied row. It
 * runs that command through Connect2Proxy and merges the result into the caller's DataSet under a
 * fixed table name. If a table of that name already exists, its rows are emptied before
 * ImportDataTable. On any exception the method logs it and returns the target set as it stands at
 * that point.
 */
using System;
using System.Data;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Data.OleDb;
using System.Data.OracleClient;
using ReflectionStudio.Core.Events;

namespace WPFExcelReport
{
    public class OrderNetworkData : BaseFunction
    {
       
        /// <summary>
        /// The window uses this constructor and then assigns OracleDB and proxy itself before
        /// calling any query method.
        /// </summary>
        public OrderNetworkData()
        {
            
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="DicGlobalPara">订单生产指示单检索条件</param>
        public OrderNetworkData(Dictionary<String, Object> DicGlobalPara)
            : base(DicGlobalPara)
        {
         
        }

        /// <summary>
        /// The row passed in must carry ABPAUFKRS, ABPAUFLFD and ABPAUFPOS, plus a FACTORY column
        /// that receives the supplier name.
        /// </summary>
        public DataSet GetABFOLGE(DataSet dsTarget, DataRow dwABPOS)
        {
            string strTable = "ABFOLGE";
            try
            {
                orlReadCommand = this.OracleDB.CreateCommand();
                // The join to LIEFDAT matches on client and supplier number, and positions whose
                // supplier number is blank after trimming are skipped.
                orlReadCommand.CommandText        // 将SQL指令カラム 指定給O/R Mapper
                    = @"SELECT distinct ABFAUFKRS,ABFAUFLFD,ABFAUFPOS,trim(LSNAME1) as LSNAME1   
                        FROM ABFOLGE , LIEFDAT WHERE  ABFMANDANT = LSMANDANT 
                        AND ABFLIEFNR = LSLIEFNR 
                        AND TRIM(ABFLIEFNR) IS NOT NULL
                        AND   ABFAUFKRS = :ABFAUFKRS
                        AND ABFAUFLFD=:ABFAUFLFD
                        AND ABFAUFPOS=:ABFAUFPOS";
                // The :ABFAUFKRS-style placeholders are bound by name, and each value is the text
                // form of the matching ABP column.
                orlReadCommand.Parameters.Add("ABFAUFKRS", OracleType.NVarChar).Value = dwABPOS["ABPAUFKRS"].ToString();
                orlReadCommand.Parameters.Add("ABFAUFLFD", OracleType.NVarChar).Value = dwABPOS["ABPAUFLFD"].ToString();
                orlReadCommand.Parameters.Add("ABFAUFPOS", OracleType.NVarChar).Value = dwABPOS["ABPAUFPOS"].ToString();

                dsResult = Connect2Proxy(orlReadCommand);
                if (dsResult.Tables.Count > 0)
                {
                    dsResult.Tables[0].TableName = strTable;
                    dsResult.AcceptChanges();
                }
                foreach (DataRow dw in dsResult.Tables[strTable].Rows)
                {
                    foreach (DataColumn dc in dsResult.Tables[strTable].Columns)
                    {
                        // This is the same re-decode as in the window: the Latin-1 bytes of the
                        // trimmed text are read again as GB2312.
                        byte[] bytes = Encoding.GetEncoding("ISO-8859-1").GetBytes(dw[dc.ColumnName].ToString().Trim());
                        string str = Encoding.GetEncoding("gb2312").GetString(bytes);
                        dw[dc.ColumnName] = str;
                    }
                    // FACTORY is overwritten for every result row, so when several suppliers
                    // match, the last row's name is the one that remains.
                    dwABPOS["FACTORY"] = dw["LSNAME1"];
                }
                foreach (DataTable dtTemp in dsResult.Tables)
                {
                    // 当数据集dsTarget中已存在同名的DataTable，进行删除
                    if (dsTarget.Tables.Contains(strTable))
                    {
                        // Clear removes the rows but keeps the table and its columns, and
                        // ImportDataTable then fills the emptied table.
                        dsTarget.Tables[strTable].Clear();
                    }

                    // 将dtTemp的数据导入dsTarget
                    dsTarget = ImportDataTable(dsTarget, dtTemp);
                }
                dsTarget.AcceptChanges();
            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }
            
            return dsTarget;
        }

        /// <summary>
        /// Returns the target set with an ABAUFM table listing every production order below the
        /// given sales position, at any depth.
        /// </summary>
        public DataSet GetABAUFM(DataSet dsTarget ,DataRow dwVKPOS)
        {
            string strTable="ABAUFM";
            try
            {
                orlReadCommand = this.OracleDB.CreateCommand();
                // START WITH picks orders whose parent keys equal the sales position, CONNECT BY
                // then follows each child's parent keys to the prior row, and LEVEL is 1 for
                // direct children. ORDERNO joins the parent keys with hyphens. QTY takes weight
                // for type 'GP' and length otherwise, divided by 1000, so a weight of 25000 gives
                // 25.
                orlReadCommand.CommandText        // 将SQL指令カラム 指定給O/R Mapper
                    = @"SELECT LEVEL,ABPAUFART,ABAAUFKRS,ABAAUFLFD,ABAAUFPOS,ABARKUNDNR,
                        ABAVKAUFKRS||'-'||ABAVKAUFLFD||'-'||ABAVKAUFPOS AS ORDERNO,
                        ABASANZSTK,
                        DECODE(ABPAUFART,'GP',ABASSTKGEW,ABASSTKLG)/1000 AS QTY,
                        ABARESQTY
                        FROM ABAUFM ,ABPOS 
                        WHERE ABAAUFKRS = ABPAUFKRS
                        AND ABAAUFLFD = ABPAUFLFD
                        AND ABAAUFPOS = ABPAUFPOS 
                        CONNECT BY PRIOR ABAAUFKRS = ABAVKAUFKRS
                        AND PRIOR ABAAUFLFD = ABAVKAUFLFD
                        AND PRIOR ABAAUFPOS = ABAVKAUFPOS 
                        START WITH ABAVKAUFKRS = :ABAVKAUFKRS
                        AND ABAVKAUFLFD =:ABAVKAUFLFD
                        AND ABAVKAUFPOS = :ABAVKAUFPOS ";
                // The three VKPOS key columns of the selected position feed the START WITH
                // placeholders.
                orlReadCommand.Parameters.Add("ABAVKAUFKRS", OracleType.NVarChar).Value = dwVKPOS["VKPAUFKRS"].ToString();
                orlReadCommand.Parameters.Add("ABAVKAUFLFD", OracleType.NVarChar).Value = dwVKPOS["VKPAUFLFD"].ToString();
                orlReadCommand.Parameters.Add("ABAVKAUFPOS", OracleType.NVarChar).Value = dwVKPOS["VKPAUFPOS"].ToString();
                dsResult = Connect2Proxy(orlReadCommand);
                if (dsResult.Tables.Count > 0)
                {
                    dsResult.Tables[0].TableName = strTable;
                }
                foreach (DataTable dtTemp in dsResult.Tables)
                {
                    // 当数据集dsTarget中已存在同名的DataTable，进行删除
                    if (dsTarget.Tables.Contains(strTable))
                    {
                        // Clearing the old rows means a new selection replaces the previous tree
                        // instead of adding to it.
                        dsTarget.Tables[strTable].Clear();
                    }

                    // 将dtTemp的数据导入dsTarget
                    dsTarget = ImportDataTable(dsTarget, dtTemp);
                }
                dsTarget.AcceptChanges();
            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }

            // On an error this still returns dsTarget, so the window rebinds the list to the
            // unchanged set.
            return dsTarget;
        }
        
     }
}
