/*
 * Drives a WPF window that queries orders and reports on them. SetUp takes the Oracle connection
 * and the service proxy from the parameter dictionary. btnQuery_Click turns the text boxes into a
 * one-row condition, fetches matching rows through ABINFONData.GetABPOS into the resource data set
 * setUI, and raises a UI message for each row. The three report buttons differ only in the
 * PrintType string they pass to GenerateReport, which copies setUI rows into the template data set
 * setANINFOR and hands it to ABINFONReport. SetUp and Window_Loaded must both have run before a
 * query, date change or report, because those handlers use m_Data, OracleDB, proxy and setUI.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.OracleClient;
using System.Linq;
using System.Windows.Input;
using Microsoft.Win32;
using System.Diagnostics;
using ReflectionStudio.Components.UserControls;
using ReflectionStudio.Core.Events;
using IntexReptServBLClient;
using ReflectionStudio.Core.Helpers;
using ReflectionStudio.Core.Database;
using ExcelX.ExcelLib;








namespace WPFExcelReport
{
    public partial class ABINFON : DocumentBase
    {
        private int ThreadCount = 0;
        private int finishedcount = 0;
        /// <summary>
        /// Reset to 0 before each fetch and then set to the ABPOS row count, so a query that brings
        /// nothing back leaves it at 0.
        /// </summary>
        private int totalrecord = 0;

        public OracleConnection OracleDB;
        public _IntexRptServClient proxy;
        private Dictionary<string, object> dicParamater = null;
        /// <summary>
        /// Only defines the schema for dwUI. That row is never added to the table, and each query
        /// overwrites its five fields.
        /// </summary>
        private System.Data.DataTable tableUI;
        //定义查询条件
        public INTEXDataSet setUI;

        public OracleCommand orlReadCommand = new OracleCommand();
        //定义查询结果
        public INTEXDataSet setWorker = new INTEXDataSet();
        ABINFONData m_Data;
        ABINFONData m_DataX;
        public DataSet setResult;
        private DataRow dwUI;
        private BackgroundWorker bgWorker;
        /// <summary>
        /// Its schema comes from ABINFON.xsd in SetUp. Its first table lives as long as the window
        /// and collects report rows across GenerateReport calls, keyed by VKPAUFNUM and FORDERNUM.
        /// </summary>
        DataSet setANINFOR = new DataSet();//自定义模版


        ABINFONReport m_rpt;
        private ExcelAgent m_exAgent;
        public ABINFON()
        {
            this.InitializeComponent();
            this.Name = "生产进度跟进";
            this.Title = this.Name;

            bgWorker = new BackgroundWorker();

            bgWorker.DoWork += bgWorker_DoWork;




        }
        void bgWorker_DoWork(object sender, DoWorkEventArgs e)
        {


        }
        /// <summary>
        /// The dictionary must hold OracleDB as an OracleConnection and proxy as an
        /// _IntexRptServClient. A missing key or a wrong type throws; the error is logged, and
        /// every field after the failing line stays unset.
        /// </summary>
        public override void SetUp(Dictionary<string, object> dicParamater)
        {
            try
            {
                base.SetUp(dicParamater);

                this.InitializeComponent();
                this.dicParamater = dicParamater;
                this.OracleDB = (OracleConnection)dicParamater["OracleDB"];
                this.proxy = (_IntexRptServClient)dicParamater["proxy"];
                this.orlReadCommand = OracleDB.CreateCommand();
                orlReadCommand.Parameters.Add("OrdNum", OracleType.NVarChar).Value = "";
                m_Data = new ABINFONData(OracleDB, proxy);
                m_Data.OracleDB = this.OracleDB;
                m_Data.proxy = this.proxy;
                tableUI = new System.Data.DataTable("UIData");
                tableUI.Columns.Add("ARTICLE", typeof(string));
                tableUI.Columns.Add("CUSTOMER", typeof(string));
                tableUI.Columns.Add("WBSRTDATE", typeof(string));
                tableUI.Columns.Add("WBENTDATE", typeof(string));
                tableUI.Columns.Add("VKDATE", typeof(string));
                dwUI = tableUI.NewRow();
                // The schema must be loaded before GenerateReport, which reads and adds rows
                // through setANINFOR.Tables[0].
                setANINFOR.ReadXmlSchema(FormatReport.GetReportName("ABINFON.xsd"));





            }
            catch (Exception err)
            {
                Tracer.Error(err.StackTrace, err);
            }





        }

        private void btnQuery_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                finishedcount = 0;



                // Clearing and then accepting changes drops the previous query's rows and their
                // pending state, so the merge below starts from an empty ABPOS table.
                setUI.Clear();

                this.zoneQueryCond.IsExpanded = false;

                setUI.AcceptChanges();

                // Eight zeros are put in front of the trimmed text and Right cuts the result to 8
                // characters. GetABPOS treats the value 00000000 as no customer filter.
                string CUSTOMER = m_Data.Right("00000000" + txtCustomer.Text.Trim(), 8);
                dwUI["ARTICLE"] = txtArticle.Text.Trim();
                dwUI["CUSTOMER"] = CUSTOMER;
                string WBSRTDATE = gsendstartdate.Text.Trim();
                string WBENTDATE = gsendenddate.Text.Trim();
                string VKDATE = openorderdate.Text.Trim();

                string CurDate;
                
                // Builds today as yyyyMMdd with a zero-padded month and day. For 5 March 2024 the
                // year "2024", "03" and "05" give 20240305.
                CurDate = DateTime.Now.Year.ToString() + m_Data.Right("00" + DateTime.Now.Month.ToString(), 2) + m_Data.Right("00" + DateTime.Now.Day.ToString(), 2);


                // Blank boxes widen the search: the delivery range becomes 20000101 to 29990101,
                // and the entry-date limit VKDATE becomes today, so by default only orders entered
                // up to today are fetched.
                if (WBSRTDATE == "")
                {
                    WBSRTDATE = "20000101";
                }
                if (WBENTDATE == "")
                {
                    WBENTDATE = "29990101";
                }
                if (VKDATE == "")
                {
                    VKDATE = CurDate;
                }

                dwUI["WBSRTDATE"] = WBSRTDATE;
                dwUI["WBENTDATE"] = WBENTDATE;
                dwUI["VKDATE"] = VKDATE;



                totalrecord = 0;
                using (LongOperation
                    lp = new LongOperation(this, "读取符合条件的记录"))
                {



                    // GetABPOS logs its own errors and returns an empty DataSet, so on failure the
                    // merge adds nothing. The merge matches tables by name, and the result table
                    // is named ABPOS to fit setUI.ABPOS.
                    this.setResult = m_Data.GetABPOS(dwUI);
                    this.setUI.Merge(this.setResult);
                    totalrecord = this.setUI.ABPOS.Rows.Count;




                }
                //在结果中添加数据 
                foreach (System.Data.DataRow dwedit in this.setUI.ABPOS)
                {
                    // Each fetched row is raised as a UI message with the connection, proxy and
                    // setUI. Any further work on the row happens in the code that receives that
                    // message, not in this method.
                    EventDispatcher.Instance.RaiseUIMessage("ABINFONData", dwedit, OracleDB, proxy, setUI);
                }
            }
            catch (Exception err)
            {
                Tracer.Error(err.StackTrace, err);
            }


        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {

                dateChooser = (DatePicker)base.FindName("DateChooser");

                // setUI comes from the window resource iNTEXDataSet. If that resource is absent,
                // setUI stays null and the query and report handlers fail and log the error.
                this.setUI = (INTEXDataSet)this.TryFindResource("iNTEXDataSet");






                if (this.setUI != null)
                {
                    this.setUI.Merge(this.setResult);
                }
            }
            catch (Exception err)
            {
                Tracer.Error(err.StackTrace, err);
            }
        }
        public void ItemsControls_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            DataRowView dr = null;
            try
            {
                ItemsControl ss = sender as ItemsControl;
                ICollectionView cv = System.Windows.Data.CollectionViewSource.GetDefaultView(ss.ItemsSource);

                if (e.AddedItems.Count > 0)
                {
                    dr = e.AddedItems[0] as DataRowView;
                }
            }
            catch (Exception err)
            {
                Tracer.Error(err.StackTrace, err);
            }
           





        }

        private void Date_GotFocus(object sender, RoutedEventArgs e)
        {
        }

        private void gsendstartDateChooser_SelectedDateChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // GetDate turns the picker passed as sender into the text that btnQuery_Click later
            // reads as WBSRTDATE.
            gsendstartdate.Text = m_Data.GetDate(sender);
        }

        private void gsendendDateChooser_SelectedDateChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Fills the box that btnQuery_Click reads as WBENTDATE, the end of the delivery range.
            gsendenddate.Text = m_Data.GetDate(sender);
        }



        private void btnReport_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string strType = "JustExcel";
                // JustExcel saves the filled workbook under the configured report folder and then
                // opens it; the handling is in ABINFONReport.WriteExcelReport.
                GenerateReport(strType);
            }
            catch (Exception err)
            {
                Tracer.Error(err.StackTrace, err);
            }
        }

        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
            //通过Excel引擎程序
            //无论如何先写报表
            try
            {
                string strType = "DirectPrint";
                // DirectPrint prints the workbook and then deletes its temporary copy.
                GenerateReport(strType);
            }
            catch (Exception err)
            {
                Tracer.Error(err.StackTrace, err);
            }
        }

        private void btnPrintPreview_Click(object sender, RoutedEventArgs e)
        {
            //通过Excel引擎程序
            //无论如何先写报表
            try
            {
                string strType = "OpenExcel";
                // OpenExcel only shows the filled workbook in Excel and saves nothing.
                GenerateReport(strType);
            }
            catch (Exception err)
            {
                Tracer.Error(err.StackTrace, err);
            }

        }
         

        /// <summary>
        /// Upserts every row of setUI's first table into setANINFOR. A row that matches an existing
        /// template row on VKPAUFNUM and FORDERNUM updates that row in place. A row with no match
        /// is appended. Rows from earlier queries stay in the template and are written to the
        /// report as well.
        /// </summary>
        public void GenerateReport(string PrintType)
        {

            using (LongOperation
                lp = new LongOperation(this, "读取符合条件的记录"))
            {
                
                DataRow dwExsit = null;
                bool isNewRow = false; 
                
                foreach (DataRow dwnew in setUI.Tables[0].Rows)
                {
                    var VKPAUFNUM = dwnew["VKPAUFNUM"].ToString();
                    var FORDERNUM = dwnew["FORDERNUM"].ToString();
                    var query = from db in setANINFOR.Tables[0].AsEnumerable()
                                where db["VKPAUFNUM"].ToString() == VKPAUFNUM
                                      && db["FORDERNUM"].ToString() == FORDERNUM
                                select db;
                    // If several template rows share the key, the loop leaves dwExsit on the last
                    // one, and only that row is updated.
                    if (query.Count() > 0)
                    {
                        foreach (DataRow dwitem in query)
                        {

                            dwExsit = dwitem;

                        }
                    }
                    else
                    {
                        isNewRow = true;
                        dwExsit = setANINFOR.Tables[0].NewRow();
                    }


                    // Copies only the columns both tables have. The template column name is
                    // trimmed before the source lookup, so a name with stray spaces still finds
                    // its source column.
                    foreach (DataColumn col in dwExsit.Table.Columns)
                    {
                        string ColName = col.ColumnName;
                        if (dwnew.Table.Columns.Contains(ColName.Trim()))
                        {
                            dwExsit[ColName] = dwnew[ColName.Trim()];
                        }

                    }
                    // Resetting the flag matters because dwExsit is reused: a later row that
                    // matched an existing template row would otherwise be added again, and
                    // Rows.Add throws for a row already in the table.
                    if (isNewRow)
                    {
                        isNewRow = false;
                        setANINFOR.Tables[0].Rows.Add(dwExsit);
                    }





                }

                // A fresh ABINFONData built from the parameter dictionary supplies the ExcelAgent,
                // and its Excel application is hidden before any data is written.
                m_DataX = new ABINFONData(this.dicParamater);
                //创建excel引擎
                m_DataX.exAgent._app.Visible = false;
                m_DataX.OracleDB = this.OracleDB;
                m_DataX.proxy = this.proxy;
                m_rpt = new ABINFONReport(this.dicParamater);
                // The report reads the whole of setANINFOR, including any rows kept from earlier
                // calls.
                m_rpt.dsSource = setANINFOR;
                m_rpt.PrintType = PrintType;
                m_rpt.exAgent = m_DataX.exAgent;
                //向excel表格写入数据
                m_rpt.WriteExcelReport("EXCEL");

            }


        }
        private void txt_KeyDown(object sender, KeyEventArgs e)
        {
            TextBox txtbox = sender as TextBox;

        }

        private void openorderDateChooser_SelectedDateChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Fills the box that btnQuery_Click reads as VKDATE, the latest order-entry date.
            openorderdate.Text = m_Data.GetDate(sender);
        }


    }
}
