using System;
using System.Collections;
using System.Data;
using System.Data.OracleClient;

namespace WPFExcelReport
{
    /// <summary>
    /// The orders reserved for an order: X is reserved for Y when ABAUFM links X
    /// (ABAAUFKRS/ABAAUFLFD/ABAAUFPOS) to Y (ABAVKAUFKRS/ABAVKAUFLFD/ABAVKAUFPOS).
    /// </summary>
    public class AB05AV95DataIN : BaseFunction
    {
        public AB05AV95DataIN() { }

        /// <summary>
        /// The orders reserved for OrderNum (KK-LLLLLL-PPP), or for the row's own order when OrderNum
        /// is "", as table RESERVEDORDER; DI orders go to listDIOrder and PR orders to listPROrder.
        /// </summary>
        public virtual DataSet GetReservedOrder(DataRow dwABPOS, ref ArrayList listDIOrder, ref ArrayList listPROrder, string OrderNum)
        {
            if (OrderNum == "")
            {
                OrderNum = dwABPOS["ABPAUFKRS"].ToString() + "-" + dwABPOS["ABPAUFLFD"].ToString() + "-" + dwABPOS["ABPAUFPOS"].ToString();
            }
            DataSet setReserved = GetReservedOrder(OrderNum);
            foreach (DataRow dwReserved in setReserved.Tables["RESERVEDORDER"].Rows)
            {
                string strOrder = dwReserved["ABPAUFKRS"].ToString() + "-" + dwReserved["ABPAUFLFD"].ToString() + "-" + dwReserved["ABPAUFPOS"].ToString();
                string strABPAUFART = dwReserved["ABPAUFART"].ToString().Trim();
                if (strABPAUFART == "DI")
                {
                    listDIOrder.Add(strOrder);
                }
                else if (strABPAUFART == "PR")
                {
                    listPROrder.Add(strOrder);
                }
            }
            return setReserved;
        }

        protected DataSet GetReservedOrder(string OrderNum)
        {
            OracleCommand orlsqlReserved = OracleDB.CreateCommand();
            orlsqlReserved.CommandText = "SELECT P.ABPAUFKRS,P.ABPAUFLFD,P.ABPAUFPOS,P.ABPAUFART FROM ABAUFM A " +
                " JOIN ABPOS P ON A.ABAAUFKRS=P.ABPAUFKRS AND A.ABAAUFLFD=P.ABPAUFLFD AND A.ABAAUFPOS=P.ABPAUFPOS " +
                " WHERE A.ABAVKAUFKRS=:AUFKRS AND A.ABAVKAUFLFD=:AUFLFD AND A.ABAVKAUFPOS=:AUFPOS " +
                " ORDER BY P.ABPAUFKRS,P.ABPAUFLFD,P.ABPAUFPOS";
            orlsqlReserved.Parameters.Add("AUFKRS", OracleType.NVarChar).Value = OrderNum.Substring(0, 2);
            orlsqlReserved.Parameters.Add("AUFLFD", OracleType.NVarChar).Value = OrderNum.Substring(3, 6);
            orlsqlReserved.Parameters.Add("AUFPOS", OracleType.NVarChar).Value = OrderNum.Substring(10, 3);
            DataSet setReserved = Connect2Proxy(orlsqlReserved);
            setReserved.Tables[0].TableName = "RESERVEDORDER";
            return setReserved;
        }
    }
}
