using System;
using System.Collections;
using System.Data;
using System.Data.OracleClient;

namespace WPFExcelReport
{
    /// <summary>An order's own record, its yarn allocations and what is reserved for a DI order.</summary>
    public class AB55AV95DataIN : AB05AV95DataIN
    {
        public AB55AV95DataIN() { }

        /// <summary>
        /// Table ABPOS with the order in dwUI's ABPAUFKRS/ABPAUFLFD/ABPAUFPOS (and ABPART, when not
        /// blank); the planned and produced lengths are divided by 100.
        /// </summary>
        public DataSet GetABPOS(DataRow dwUI)
        {
            OracleCommand orlsqlABPOS = OracleDB.CreateCommand();
            orlsqlABPOS.CommandText = "SELECT * FROM ABPOS WHERE ABPAUFKRS=:ABPAUFKRS AND ABPAUFLFD=:ABPAUFLFD AND ABPAUFPOS=:ABPAUFPOS";
            orlsqlABPOS.Parameters.Add("ABPAUFKRS", OracleType.NVarChar).Value = dwUI["ABPAUFKRS"];
            orlsqlABPOS.Parameters.Add("ABPAUFLFD", OracleType.NVarChar).Value = dwUI["ABPAUFLFD"];
            orlsqlABPOS.Parameters.Add("ABPAUFPOS", OracleType.NVarChar).Value = dwUI["ABPAUFPOS"];
            if (dwUI["ABPART"].ToString().Trim() != "")
            {
                orlsqlABPOS.CommandText += " AND ABPART=:ABPART";
                orlsqlABPOS.Parameters.Add("ABPART", OracleType.NVarChar).Value = dwUI["ABPART"];
            }
            DataSet setDB = Connect2Proxy(orlsqlABPOS);
            DataTable dtResult = setDB.Tables[0];
            dtResult.TableName = "ABPOS";
            this.SetDefault(dtResult);
            Queue queue = new Queue();
            queue.Enqueue("ABPSOLLMENGE1");
            queue.Enqueue("ABPEALFM");
            base.DivideBy100(dtResult, queue);
            return setDB;
        }

        /// <summary>Table GAAUF with the yarn allocations of the order in dwUI's WBAUFKRS/WBAUFLFD/WBAUFPOS.</summary>
        public DataSet GetMATYARNINFO(DataRow dwUI, DataRow dwABPOS)
        {
            OracleCommand orlsqlGAAUF = OracleDB.CreateCommand();
            orlsqlGAAUF.CommandText = "SELECT * FROM GAAUF WHERE GAAUFKRS=:WBAUFKRS AND GAAUFLFD=:WBAUFLFD AND GAAUFPOS=:WBAUFPOS";
            orlsqlGAAUF.Parameters.Add("WBAUFKRS", OracleType.NVarChar).Value = dwUI["WBAUFKRS"];
            orlsqlGAAUF.Parameters.Add("WBAUFLFD", OracleType.NVarChar).Value = dwUI["WBAUFLFD"];
            orlsqlGAAUF.Parameters.Add("WBAUFPOS", OracleType.NVarChar).Value = dwUI["WBAUFPOS"];
            DataSet setDB = Connect2Proxy(orlsqlGAAUF);
            setDB.Tables[0].TableName = "GAAUF";
            return setDB;
        }

        /// <summary>
        /// RESERVEDORDER for the DI order OrderNum; the row's GRALENG becomes that order's produced
        /// length. Nothing is added to listDIOrder, which the caller is walking.
        /// </summary>
        public override DataSet GetReservedOrder(DataRow dwABPOS, ref ArrayList listDIOrder, ref ArrayList listPROrder, string OrderNum)
        {
            foreach (DataRow dwOrder in GetOrder(dwABPOS, OrderNum).Rows)
            {
                dwABPOS["GRALENG"] = dwOrder["ABPEALFM"];
            }
            return GetReservedOrder(OrderNum);
        }

        /// <summary>The ABPOS record of OrderNum (KK-LLLLLL-PPP), looked up through a blank copy of the row.</summary>
        protected DataTable GetOrder(DataRow dwABPOS, string OrderNum)
        {
            DataRow dwUI = dwABPOS.Table.NewRow();
            dwUI["ABPAUFKRS"] = OrderNum.Substring(0, 2);
            dwUI["ABPAUFLFD"] = OrderNum.Substring(3, 6);
            dwUI["ABPAUFPOS"] = OrderNum.Substring(10, 3);
            dwUI["ABPART"] = "";
            return GetABPOS(dwUI).Tables["ABPOS"];
        }
    }
}
