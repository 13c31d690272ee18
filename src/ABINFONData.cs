/*
 * Fetches sales-order positions and their linked production orders from Oracle through the service
 * proxy, and derives the extra columns the report needs. GetABPOS builds a parameterised SQL query
 * from the condition row. For each result row it re-decodes the text columns, computes remaining
 * days and a length difference, and fills the composite keys VKPAUFNUM, FORDERNUM and ARTICLE; the
 * rows come back as table ABPOS. BuildABPOS works on one such row: it collects reserved orders,
 * lets ExploreByWeavingOrder raise WFAENDDATE and set GREIGEPLANLENGTH, computes ratio columns,
 * and finally copies all values back to the caller's row.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;

using System.Data.OracleClient;
using IntexReptServBLClient;
using ReflectionStudio.Core.Helpers;
using ReflectionStudio.Core.Events;
using ReflectionStudio.Core.Database;


namespace WPFExcelReport
{
    public class ABINFONData : BaseFunction
    {

        public int ThreadCount = 0;

        /// <summary>
        /// Holds the dash-joined key of the last VW reserved order handled in BuildABPOS.
        /// </summary>
        private string OrderNum;
        public ABINFONData() { }
        public ABINFONData(Dictionary<string, object> DicGlobalPara)
            :base(DicGlobalPara)
        {
        }
        public ABINFONData(OracleConnection _OracleDB, IntexReptServBLClient._IntexRptServClient _proxy)
            : base(_OracleDB, _proxy, "        ")
        {

        }
        public ABINFONData(OracleConnection _OracleDB, IntexReptServBLClient._IntexRptServClient _proxy, INTEXDataSet _setUI)
            : base(_OracleDB, _proxy, "        ")
        {
            setUI = _setUI;
        }
        /// <summary>
        /// dwABPOS holds the conditions: ARTICLE (blank for all), CUSTOMER (00000000 for all), the
        /// delivery dates WBSRTDATE to WBENTDATE and the entry date VKDATE. On any error it logs and
        /// returns an empty DataSet, so callers see no rows instead of an exception.
        /// </summary>
        public DataSet GetABPOS(DataRow dwABPOS)
        {
            // set only gets a table when the proxy returns one and processing finishes. Errors and
            // empty replies both give back a DataSet with no tables.
            DataSet set = new DataSet();
            DataSet setDB = new DataSet();
            DataTable dtResult = null;

            try
            {
                string sql;
                string strColumn;
                OracleCommand orlsqlABPOS = OracleDB.CreateCommand();

                // Selects distinct sales positions of VKPAUFKRS 11 that are not VKPSA AJ and not
                // VKPERL J, left-joined to their production orders. Because ABPERLKZ=' ' sits in
                // the WHERE clause, positions with no ABPOS row drop out, since a missing join
                // leaves NULL. The constant columns are placeholders filled further down.
                // ABARESQTY is ABASANZSTK times ABASSTKLG times 0.001 divided by 0.9144, to one
                // place: 3 and 1000 give 3.28, shown as 3.3.
                sql = "SELECT distinct '' AS FORDERNUM,'' AS VKPAUFNUM,'' AS ARTICLE,VKPAUFKRS,VKPAUFLFD, VKPAUFPOS,VKPNEUDAT,VKPAENDDAT,KDKUNDNA,VKPWUTERM,'5' AS REMAINDAYS, VKPMEEH,VKPMENGE1, VKPLIEFTERM, VKPLIEFTERM AS SALESREPLAY,Round(ABASANZSTK*ABASSTKLG*0.001/0.9144,1) AS ABARESQTY,'0' AS FNVKDIFF,VKPRESERV,VKPZUGET,VKPKDARTNR||VKPKDBEZ||VKPKDFARBNR AS STDBATCHNO,'NO' as Encoded,SUBSTR(SDDATEN,2,10) AS VKPPOSTYP,P.ABPAUFKRS, P.ABPAUFLFD,P.ABPAUFPOS,P.ABPART,ABPERLDAT AS FNAENDDATE,P.ABPVAR,P.ABPFARBE,P.ABPBESCHICH,P.ABPRESMGE,P.ABPSOLLMENGE1 AS FPLANLENG, ABPRESSTK, ABPEALFM AS FACTLENG, P.ABPZUGSTK,ABPLIEFDAT AS FNPENDDATE,'0' AS GMETER,'0' AS FMETER " +
                 " FROM VKPOS K LEFT JOIN SDDAT ON VKPMANDANT = SUBSTR(SDKEY,1,2) " +
                    " AND VKPPOSTYP = SUBSTR(SDKEY,3,3) AND SDSA = '0253' AND SUBSTR(SDKEY,24,1) = 'V' " +
                " LEFT JOIN ABAUFM A ON A.ABAVKAUFKRS=K.VKPAUFKRS AND A.ABAVKAUFLFD=K.VKPAUFLFD " +
                    " AND A.ABAVKAUFPOS=K.VKPAUFPOS " +
                " LEFT JOIN ABPOS  P ON A.ABAAUFKRS=P.ABPAUFKRS AND A.ABAAUFLFD=P.ABPAUFLFD " +
                    " AND A.ABAAUFPOS=P.ABPAUFPOS " +
                " LEFT JOIN KDSTAMM ON KDKUNDNR=VKPKUNDNR " +
                " WHERE VKPSA<>'AJ' AND VKPERL<>'J' " +
                    " AND VKPAUFKRS='11' " +
                    " AND ABPERLKZ=' '";
                // Each optional filter adds both its SQL clause and its bound parameter, so the
                // two stay in step. ARTICLE matches as a prefix of ABPART.
                if (dwABPOS["ARTICLE"].ToString() != "")
                {
                    sql = sql + " AND P.ABPART LIKE :ARTICLE||'%'";
                    orlsqlABPOS.Parameters.Add("ARTICLE", OracleType.NVarChar).Value = dwABPOS["ARTICLE"];
                }
                if (dwABPOS["CUSTOMER"].ToString() != "00000000")
                {
                    sql = sql + " AND VKPKUNDNR=:CUSTOMER";
                    orlsqlABPOS.Parameters.Add("CUSTOMER", OracleType.NVarChar).Value = dwABPOS["CUSTOMER"];
                }
                // These three conditions are always present. The delivery date must lie between
                // WBSRTDATE and WBENTDATE inclusive, and the entry date VKPNEUDAT must be on or
                // before VKDATE.
                sql = sql + " AND VKPLIEFTERM>=:WBSRTDATE AND VKPLIEFTERM<=:WBENTDATE AND VKPNEUDAT<=:VKDATE";
                orlsqlABPOS.Parameters.Add("WBSRTDATE", OracleType.NVarChar).Value = dwABPOS["WBSRTDATE"];
                orlsqlABPOS.Parameters.Add("WBENTDATE", OracleType.NVarChar).Value = dwABPOS["WBENTDATE"];
                orlsqlABPOS.Parameters.Add("VKDATE", OracleType.NVarChar).Value = dwABPOS["VKDATE"];
                sql = sql + " ORDER BY VKPAUFKRS,VKPAUFLFD,VKPAUFPOS"; 
                
                orlsqlABPOS.CommandText = sql;
                setDB = Connect2Proxy(orlsqlABPOS);

                if (setDB.Tables.Count > 0)
                {
                    dtResult = setDB.Tables[0];
                    // The name ABPOS lets the window's setUI.Merge place these rows in its ABPOS
                    // table.
                    dtResult.TableName = "ABPOS";
                    this.SetDefault(dtResult);
                    //采集需要扣除小数位数。
                    Queue queue = new Queue();
                    queue.Enqueue("FACTLENG");
                    queue.Enqueue("FPLANLENG");

                    queue.Enqueue("VKPMENGE1");
                    queue.Enqueue("VKPRESERV");
                    queue.Enqueue("VKPZUGET");
                    // The five listed columns go through base DivideBy100 before anything below
                    // reads them, so FNVKDIFF uses the adjusted VKPMENGE1 and FACTLENG.
                    base.DivideBy100(dtResult, queue);

                    string UTF8, strDate;
                    int iyear;
                    int imonth;
                    int iday;
                    DateTime dt;
                    foreach (System.Data.DataRow dwINABPOS in dtResult.Rows)
                    {
                        strColumn = "KDKUNDNA";
                        // The text arrives with each GB2312 byte held as one Latin-1 character.
                        // Getting the bytes as ISO-8859-1 restores them unchanged, and decoding
                        // them as gb2312 gives the real text. The same is done for five columns.
                        byte[] bytesGB2312 = Encoding.GetEncoding("ISO-8859-1").GetBytes(dwINABPOS[strColumn].ToString().Trim());
                        UTF8 = Encoding.GetEncoding("gb2312").GetString(bytesGB2312);
                        dwINABPOS[strColumn] = UTF8;


                        strColumn = "ABPFARBE";
                        bytesGB2312 = Encoding.GetEncoding("ISO-8859-1").GetBytes(dwINABPOS[strColumn].ToString().Trim());
                        UTF8 = Encoding.GetEncoding("gb2312").GetString(bytesGB2312);
                        dwINABPOS[strColumn] = UTF8;

                        strColumn = "VKPPOSTYP";
                        bytesGB2312 = Encoding.GetEncoding("ISO-8859-1").GetBytes(dwINABPOS[strColumn].ToString().Trim());
                        UTF8 = Encoding.GetEncoding("gb2312").GetString(bytesGB2312);
                        dwINABPOS[strColumn] = UTF8;

                        strColumn = "STDBATCHNO";
                        bytesGB2312 = Encoding.GetEncoding("ISO-8859-1").GetBytes(dwINABPOS[strColumn].ToString().Trim());
                        UTF8 = Encoding.GetEncoding("gb2312").GetString(bytesGB2312);
                        dwINABPOS[strColumn] = UTF8;

                        bytesGB2312 = Encoding.GetEncoding("ISO-8859-1").GetBytes(dwINABPOS["ABPBESCHICH"].ToString().Trim());
                        UTF8 = Encoding.GetEncoding("gb2312").GetString(bytesGB2312);
                        dwINABPOS["ABPBESCHICH"] = UTF8;

                        // VKPWUTERM is read as yyyymmdd, so 20240310 gives 2024, 3 and 10. A
                        // non-zero value shorter than eight digits throws, which ends the whole
                        // loop; GetABPOS then returns an empty DataSet.
                        strDate = dwINABPOS["VKPWUTERM"].ToString().Trim();
                        if (strDate != "0")//SAP里会用0表示空的对象
                        {
                            iyear = Convert.ToInt16(strDate.Substring(0, 4));
                            imonth = Convert.ToInt16(strDate.Substring(4, 2));
                            iday = Convert.ToInt16(strDate.Substring(6, 2));
                            dt = new DateTime(iyear, imonth, iday);
                            // Whole days from today: today gives 0, tomorrow 1 and past dates
                            // negative numbers.
                            dwINABPOS["REMAINDAYS"] = (dt.Subtract(DateTime.Today)).Days.ToString();
                        }



                        double GBT = Convert.ToDouble(dwINABPOS["VKPMENGE1"].ToString());
                        double FGBT = Convert.ToDouble(dwINABPOS["FACTLENG"].ToString());
                        if (FGBT > 0)
                        {
                            // FACTLENG divided by 0.9144, minus VKPMENGE1: FACTLENG 914.4 and
                            // VKPMENGE1 900 give 1000 - 900 = 100. When FACTLENG is 0 or less,
                            // FNVKDIFF keeps the '0' from the SQL.
                            dwINABPOS["FNVKDIFF"] = (FGBT / 0.9144) - GBT;
                        }
                        // FORDERNUM and VKPAUFNUM are the dash-joined keys that GenerateReport
                        // matches on. ARTICLE joins the trimmed article, colour and variant with
                        // dashes.
                        dwINABPOS["FORDERNUM"] = dwINABPOS["ABPAUFKRS"].ToString() + "-" + dwINABPOS["ABPAUFLFD"].ToString() + "-" + dwINABPOS["ABPAUFPOS"].ToString();
                        dwINABPOS["VKPAUFNUM"] = dwINABPOS["VKPAUFKRS"].ToString() + "-" + dwINABPOS["VKPAUFLFD"].ToString() + "-" + dwINABPOS["VKPAUFPOS"].ToString();
                        dwINABPOS["ARTICLE"] = dwINABPOS["ABPART"].ToString().Trim() + "-" + dwINABPOS["ABPFARBE"].ToString().Trim() + "-" + dwINABPOS["ABPVAR"].ToString().Trim();
                    }

                    set.Merge(setDB);
                }

            }
            catch (Exception ex)
            {

                Tracer.Error(ex.StackTrace, ex);
            }

            return set;
        }



        #region 根据上层分解当前的工序
        /// <summary>
        /// 根据上层分解当前的工序
        /// </summary>
        /// <param name="dwUIABPOS">输入的条件</param>
        /// <param name="dwABPOS">查询中的工序</param>
        /// <param name="OrderNum">待查的工序号</param>
        /// <param name="listDIOrder">采集工序</param>
        /// <param name="listPROrder">制版工序</param>
        public void ExploreByWeavingOrder(DataRow dwUIABPOS, DataRow dwABPOS, string OrderNum, ref ArrayList listDIOrder, ref ArrayList listPROrder)
        {
            try
            {
                AB55AV95DataIN abin55 = new AB55AV95DataIN();

                abin55.proxy = this.proxy;
                abin55.OracleDB = this.OracleDB;

                // OrderNum must have at least 13 characters, with its parts at offsets 0, 3 and
                // 10. For example, 11-123456-001 gives 11, 123456 and 001. A shorter string
                // throws; the error is logged and dwABPOS is left unchanged.
                dwUIABPOS["ABPAUFKRS"] = OrderNum.Substring(0, 2);
                dwUIABPOS["ABPAUFLFD"] = OrderNum.Substring(3, 6);
                dwUIABPOS["ABPAUFPOS"] = OrderNum.Substring(10, 3);
                dwUIABPOS["WBAUFKRS"] = OrderNum.Substring(0, 2);
                dwUIABPOS["WBAUFLFD"] = OrderNum.Substring(3, 6);
                dwUIABPOS["WBAUFPOS"] = OrderNum.Substring(10, 3);

                // The condition row is shared across calls from BuildABPOS, so ABPART is cleared
                // each time and no value from an earlier call is kept.
                dwUIABPOS["ABPART"] = "";
                this.setResult = abin55.GetABPOS(dwUIABPOS);
                double dl_FNFTUDAT;
                // WFAENDDATE must hold a number. It is the starting value, and the loop below can
                // only raise it.
                double dl_FNPENDDATE = Convert.ToDouble(dwABPOS["WFAENDDATE"].ToString());
                string strABPAUFART = "";

                foreach (System.Data.DataRow dwINABPOS in setResult.Tables["ABPOS"].Rows)
                {
                    strABPAUFART = dwINABPOS["ABPAUFART"].ToString().Trim();
                    // Only DI rows set GREIGEPLANLENGTH; when there are several, the last one
                    // wins.
                    if (strABPAUFART == "DI")
                    {
                        dwABPOS["GREIGEPLANLENGTH"] = dwINABPOS["ABPSOLLMENGE1"];//采集记录取采集的计划长度值
                    }

                    DataSet GAAUFS = abin55.GetMATYARNINFO(dwUIABPOS, dwABPOS);
                    foreach (System.Data.DataRow dwINGAAUF in GAAUFS.Tables["GAAUF"].Rows)
                    {
                        dl_FNFTUDAT = Convert.ToDouble(dwINGAAUF["ZUNEUDAT"].ToString());
                        // Keeps the largest ZUNEUDAT, compared as numbers, if it is above the
                        // current value. A start of 20240301 and a ZUNEUDAT of 20240315 give
                        // 20240315.
                        if (dl_FNPENDDATE < dl_FNFTUDAT)
                        {
                            dl_FNPENDDATE = dl_FNFTUDAT;

                        }
                    }

                }
                // Written once after both loops, so an exception inside them leaves the old
                // WFAENDDATE in place.
                dwABPOS["WFAENDDATE"] = dl_FNPENDDATE;
            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }
        }
        #endregion

        /// <summary>
        /// Works on dwToSolelyLook, a detached copy with the same schema and values, and writes it
        /// back to dwABPOS only in finally. The caller's row is therefore updated even when the
        /// main block fails partway, carrying whatever columns were set before the failure.
        /// </summary>
        public override void BuildABPOS(DataRow dwABPOS)
        {
            base.BuildABPOS(dwABPOS);

            // An empty row with the same schema, reused as the condition row for every
            // ExploreByWeavingOrder call. Its table must have the ABP and WB key columns that
            // method writes.
            DataRow dwINABPOS = dwABPOS.Table.Clone().NewRow();
            DataRow dwToSolelyLook = dwABPOS.Table.Clone().NewRow();
            dwToSolelyLook.ItemArray = dwABPOS.ItemArray;

            // The dot-joined order key, used as this object's Name and as the prefix of logged
            // errors.
            ABPOS = dwToSolelyLook["ABPAUFKRS"].ToString() + "." + dwToSolelyLook["ABPAUFLFD"].ToString() + "." + dwToSolelyLook["ABPAUFPOS"].ToString();
            this.Name = ABPOS;
            double GRALENG = 0;
            Tracer.Verbose(this.ThreadID.ToString(), "查询开始:[" + this.ThreadID.ToString() + "] :" + ABPOS);
            try
            {
                //查询开始

                AB55AV95DataIN abin55 = new AB55AV95DataIN();

                abin55.proxy = this.proxy;
                abin55.OracleDB = this.OracleDB;
                AB05AV95DataIN abin05 = new AB05AV95DataIN();
                abin05.proxy = this.proxy;
                abin05.OracleDB = this.OracleDB;

                ArrayList listDIOrder = new ArrayList();
                ArrayList listPROrder = new ArrayList();

                //查询织机工号
                DataSet dsDirectOut = abin05.GetReservedOrder(dwToSolelyLook, ref listDIOrder, ref listPROrder, "");
                foreach (string dirOrder in listPROrder)
                {
                    this.ExploreByWeavingOrder(dwINABPOS, dwToSolelyLook, dirOrder, ref listDIOrder, ref listPROrder);
                }
                DataSet dsProdOrder = new DataSet();
                DataSet dsResult = new DataSet();
                foreach (string productOrder in listDIOrder)
                {
                    this.ExploreByWeavingOrder(dwINABPOS, dwToSolelyLook, productOrder, ref listDIOrder, ref listPROrder);
                    dsProdOrder = abin55.GetReservedOrder(dwToSolelyLook, ref listDIOrder, ref listPROrder, productOrder);
                    dsResult.Merge(dsProdOrder);
                }

                double BEAMALENG = 0, SBEAMLENG = 0, PLANGRALENG = 0, GRALENGEDIT = 0;
                //计划织造下机计划完成
                string strABPAUFART = "";
                AB45AV95DataIN abin45 = new AB45AV95DataIN();
                abin45.proxy = this.proxy;
                abin45.OracleDB = this.OracleDB;
                if (dsResult.Tables.Contains("RESERVEDORDER"))
                {
                    // Only VW rows are passed on to AB45AV95DataIN, each with its dash-joined key
                    // stored in OrderNum.
                    foreach (System.Data.DataRow dwReserved in dsResult.Tables["RESERVEDORDER"].Rows)
                    {
                        strABPAUFART = dwReserved["ABPAUFART"].ToString().Trim();
                        if (strABPAUFART != "VW")
                        {
                            continue;
                        }

                        this.OrderNum = dwReserved["ABPAUFKRS"].ToString() + "-" + dwReserved["ABPAUFLFD"].ToString() + "-" + dwReserved["ABPAUFPOS"].ToString();
                        abin45.GetReservedOrder(dwToSolelyLook, ref listDIOrder, ref listPROrder, OrderNum);
                    }
                }

                PLANGRALENG = Convert.ToDouble(dwToSolelyLook["FPLANLENG"].ToString());
                BEAMALENG = Convert.ToDouble(dwToSolelyLook["BEAMALENG"].ToString());
                if (PLANGRALENG > 0)
                {
                    // BEAMALENG divided by FPLANLENG, to three places, only when FPLANLENG is
                    // above 0: 1200 and 1000 give 1.2.
                    dwToSolelyLook["PLANFNVWDIFF"] = Math.Round(BEAMALENG / PLANGRALENG, 3);
                }

                SBEAMLENG = Convert.ToDouble(dwToSolelyLook["SBEAMLENG"].ToString());
                GRALENG = Convert.ToDouble(dwToSolelyLook["GRALENG"].ToString());
                //计划实际下机计划完成

                GRALENGEDIT = Convert.ToDouble(dwToSolelyLook["GREIGEPLANLENGTH"].ToString());

                // BEAMALENG minus SBEAMLENG. ACTWEAVEIN below is BEAMALENG divided by GRALENG, to
                // two places and stored as text, set only when GRALENG is above 0.
                dwToSolelyLook["VWDIFFAP"] = BEAMALENG - SBEAMLENG;
                if (GRALENG > 0)
                {
                    dwToSolelyLook["ACTWEAVEIN"] = Math.Round(BEAMALENG / GRALENG, 2).ToString();
                }
                // Percentage gap between SBEAMLENG and GREIGEPLANLENGTH relative to SBEAMLENG:
                // 1000 and 950 give 5, and a larger plan length gives a negative value. Skipped
                // when SBEAMLENG is 0.
                if (SBEAMLENG > 0)
                    dwToSolelyLook["GRVWDIFF"] = Math.Round(((SBEAMLENG - GRALENGEDIT) * 100) / SBEAMLENG, 2);



            }
            catch (Exception ex)
            {
                Tracer.Error(ABPOS + ex.StackTrace, ex);
            }
            finally
            {
                try
                {
                    // 100 times GMETER divided by FMETER, to two places, or 0 when FMETER is 0 or
                    // less: 5 and 200 give 2.5. A failure here is logged separately and skips the
                    // write-back.
                    decimal WGMETER = Convert.ToDecimal(dwToSolelyLook["GMETER"].ToString());
                    decimal WFMETER = Convert.ToDecimal(dwToSolelyLook["FMETER"].ToString());
                    decimal FGWASTAGE = 0;
                    if (WFMETER > 0)
                    {
                        FGWASTAGE = decimal.Round((100 * WGMETER / WFMETER), 2);
                    }
                    dwToSolelyLook["FGWASTAGE"] = FGWASTAGE;

                    // Replaces every value of the caller's row with the copy's values.
                    dwABPOS.ItemArray = dwToSolelyLook.ItemArray;
                    // The text keeps the literal FinishedJobs and TotalJobs markers and is raised
                    // as a Working status.
                    string strText = "查询进展:[" + this.ThreadID.ToString() + "] 完成<-FinishedJobs->/<-TotalJobs->";
                    EventDispatcher.Instance.RaiseStatus(strText, StatusEventType.Working);
                }
                catch (Exception ex)
                {
                    Tracer.Error(ABPOS + ex.StackTrace, ex);
                }
            }
        }
    }
}
