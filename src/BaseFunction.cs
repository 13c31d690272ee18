using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.OracleClient;
using System.Threading;
using System.Windows.Controls;
using ExcelX.ExcelLib;
using IntexReptServBLClient;
using ReflectionStudio.Core.Database;

namespace WPFExcelReport
{
    /// <summary>
    /// The base of the data classes: the connection, the report server's client through which
    /// every query runs, and the helpers that they share.
    /// </summary>
    public class BaseFunction
    {
        public OracleConnection OracleDB;
        public _IntexRptServClient proxy;
        public INTEXDataSet setUI;
        public DataSet setResult;
        public ExcelAgent exAgent;
        public string ABPOS;
        public string Name;
        public int ThreadID;

        public BaseFunction() { }
        public BaseFunction(Dictionary<string, object> DicGlobalPara)
        {
            OracleDB = (OracleConnection)DicGlobalPara["OracleDB"];
            proxy = (_IntexRptServClient)DicGlobalPara["proxy"];
            exAgent = new ExcelAgent();
        }
        public BaseFunction(OracleConnection _OracleDB, _IntexRptServClient _proxy, string _Blank)
        {
            OracleDB = _OracleDB;
            proxy = _proxy;
        }

        public string Right(string text, int length)
        {
            return text.Substring(text.Length - length);
        }

        /// <summary>The sending DatePicker's date as yyyyMMdd, "" when none is chosen.</summary>
        public string GetDate(object sender)
        {
            DateTime? date = ((DatePicker)sender).SelectedDate;
            return date.HasValue ? date.Value.ToString("yyyyMMdd") : "";
        }

        /// <summary>Runs the command's text with its parameters on the report server.</summary>
        public DataSet Connect2Proxy(OracleCommand command)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            foreach (OracleParameter parameter in command.Parameters)
            {
                parameters[parameter.ParameterName] = parameter.Value;
            }
            return proxy.Execute(command.CommandText, parameters);
        }

        /// <summary>Empty values become 0 in number columns and "" in text columns.</summary>
        public void SetDefault(DataTable table)
        {
            foreach (DataRow row in table.Rows)
            {
                foreach (DataColumn column in table.Columns)
                {
                    if (row[column] == DBNull.Value)
                    {
                        row[column] = column.DataType == typeof(string) ? (object)"" : 0;
                    }
                }
            }
        }

        public void DivideBy100(DataTable table, Queue columns)
        {
            foreach (string column in columns)
            {
                foreach (DataRow row in table.Rows)
                {
                    row[column] = Convert.ToDecimal(row[column]) / 100;
                }
            }
        }

        /// <summary>Records the thread that fills the row; the override does the work.</summary>
        public virtual void BuildABPOS(DataRow dwABPOS)
        {
            ThreadID = Thread.CurrentThread.ManagedThreadId;
        }
    }
}
