using System;
using System.Collections;
using System.Data;

namespace WPFExcelReport
{
    /// <summary>The warp beams (VW orders) behind a DI order.</summary>
    public class AB45AV95DataIN : AB55AV95DataIN
    {
        public AB45AV95DataIN() { }

        /// <summary>
        /// RESERVEDORDER for the VW order OrderNum; the row's BEAMALENG becomes its produced beam
        /// length and SBEAMLENG its planned one.
        /// </summary>
        public override DataSet GetReservedOrder(DataRow dwABPOS, ref ArrayList listDIOrder, ref ArrayList listPROrder, string OrderNum)
        {
            foreach (DataRow dwOrder in GetOrder(dwABPOS, OrderNum).Rows)
            {
                dwABPOS["BEAMALENG"] = dwOrder["ABPEALFM"];
                dwABPOS["SBEAMLENG"] = dwOrder["ABPSOLLMENGE1"];
            }
            return GetReservedOrder(OrderNum);
        }
    }
}
