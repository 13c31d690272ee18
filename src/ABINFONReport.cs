/*
 * Fills an Excel template with the rows of dsSource's first table, then shows, saves or prints the
 * workbook according to PrintType. The caller must set dsSource, PrintType and exAgent before
 * calling WriteExcelReport. That method opens the template and writes one sheet row per data row.
 * For any type other than OpenExcel it saves a temporary copy under TempFile in the current
 * directory. JustExcel then saves the workbook again under a per-user folder and opens it;
 * DirectPrint prints it and deletes the temporary copy.
 */
using System;
using System.Data;
using ExcelX.ExcelLib;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
namespace WPFExcelReport
{
    public class ABINFONReport
    {
        /// <summary>
        /// For JustExcel it must hold UserLevel as EnumBaseType.UserAccessLevel and UserName.
        /// </summary>
        Dictionary<string, object> dicParamater = new Dictionary<string, object>();
        public DataSet dsSource;
        public string PrintType;
        public ExcelAgent exAgent;


        public ABINFONReport(Dictionary<string, object> _dicParamater)
        {
            dicParamater = _dicParamater;

        }



        public void WriteExcelReport(string strType)
        {
            DataTable dtExcel= dsSource.Tables[0];
            // The _1 template is preferred; when it is absent, ABINFON_G08.xlsx is opened instead.
            string fileName = "ABINFON_G08_1.xlsx";
            string strFile = "";
            strFile = ExcelX.ExcelLib.FormatReport.GetReportName(fileName);
            if (!System.IO.File.Exists(strFile))
            {
                fileName = "ABINFON_G08.xlsx";
                strFile = ExcelX.ExcelLib.FormatReport.GetReportName(fileName);
            }
            this.exAgent.Visible = false;
            this.exAgent.OpenNewFile(strFile);
            //向excel表格写入数据
            WriteDataByDataTable(dtExcel);

            #region 保存文件
            if (this.PrintType == "OpenExcel")
            {
                this.exAgent.Visible = true;
            }
            else
            {
                //保存新建的文件
                if (!System.IO.Directory.Exists(System.IO.Directory.GetCurrentDirectory() + "\\TempFile"))
                {
                    System.IO.Directory.CreateDirectory(System.IO.Directory.GetCurrentDirectory() + "\\TempFile");
                }
                // The tick count keeps each temporary file name distinct between calls.
                string strTempFile = System.IO.Directory.GetCurrentDirectory() + "\\TempFile" + "\\report_" + DateTime.Now.Ticks.ToString() + ".xlsx";
                this.exAgent.SaveFile(strTempFile);



                //如果只是生成报表还是打印报表
                if (this.PrintType == "JustExcel")
                {
                    //获取excel文件存放目录
                    StringDictionary dicMisc = CE_MISC.GetLocalMISCInfo("EXCELDIR");
                    // The folder is COMPANY\PROCESS\ABINFON from the EXCELDIR settings, followed
                    // by the user's name for Dispatcher and Assistant levels and DEFAULT for all
                    // other levels. If that folder is missing, the POPklList folder under
                    // POROOTDIR\POFILEDIR is used and created when needed; the per-user folder
                    // itself is never created.
                    string str = dicMisc["COMPANY"] + "\\" + dicMisc["PROCESS"] + "\\" + "ABINFON";
                    //获取excel文件存放目录
                    EnumBaseType.UserAccessLevel userLevel = (EnumBaseType.UserAccessLevel)this.dicParamater["UserLevel"];
                    if (userLevel == EnumBaseType.UserAccessLevel.Dispatcher || userLevel == EnumBaseType.UserAccessLevel.Assistant)
                    {
                        str += "\\" + this.dicParamater["UserName"].ToString();
                    }
                    else
                    {
                        str += "\\" + "DEFAULT";
                    }
                    if (!System.IO.Directory.Exists(str))
                    {
                        str = dicMisc["POROOTDIR"] + "\\" + dicMisc["POFILEDIR"] + "\\POPklList";
                        if (!System.IO.Directory.Exists(str))
                        {
                            System.IO.Directory.CreateDirectory(str);
                        }
                        
                    }

                    string UserName;
                    UserName = dicParamater["UserName"].ToString();
                    var i = 1;
                    // Month and day are not zero padded, so 5 March 2024 yields ABINFON202435. The
                    // first report of the day has no suffix; later ones get _2, _3 and so on.
                    if (System.IO.File.Exists(str + "\\" + "ABINFON" + DateTime.Now.Year + DateTime.Now.Month + DateTime.Now.Day + "_" + UserName + ".xlsx"))
                    {
                        do
                        {
                            i = i + 1;
                        } while (System.IO.File.Exists(str + "\\" + "ABINFON" + DateTime.Now.Year + DateTime.Now.Month + DateTime.Now.Day + "_" + UserName + "_" + i + ".xlsx"));
                    }
                    else
                    {
                        i = 1;
                    }
                    if (i == 1)
                    {
                        str = str + "\\" + "ABINFON" + DateTime.Now.Year + DateTime.Now.Month + DateTime.Now.Day + "_" + UserName + ".xlsx";
                    }
                    else
                    {
                        str = str + "\\" + "ABINFON" + DateTime.Now.Year + DateTime.Now.Month + DateTime.Now.Day + "_" + UserName + "_" + i + ".xlsx";
                    }


                    try
                    {
                        // If saving or opening fails, Excel is made visible so the user still gets
                        // the filled workbook.
                        this.exAgent.SaveFileAs(str);
                        System.Diagnostics.Process.Start(str);
                    }
                    catch
                    {
                        this.exAgent.Visible = true;
                    }
                }
                else if (this.PrintType == "DirectPrint")
                {
                    //打印文件
                    this.exAgent.Print();
                    // Only DirectPrint removes the temporary copy; JustExcel leaves it in
                    // TempFile.
                    if (System.IO.File.Exists(strTempFile))
                    {
                        System.IO.File.Delete(strTempFile);
                    }
                }

            }
            #endregion
        }

        private void WriteDataByDataTable(DataTable dtExcel)
        {
            #region 打印详细内容

            // Writing starts at sheet row 2 and moves down one row per data row. Only columns 1,
            // 2, 3, 5, 8, 9, 10, 12 and 15 are written, so the other cells keep the template's
            // content. Each named column must exist in the table, or the indexer throws.
            int irow = 2;
            //提取详细记录
            foreach (System.Data.DataRow dwABPOS in dtExcel.Rows)
            {
                //序号
                this.exAgent.WriteData(dwABPOS["SEQNUMBER"], irow, 1);
                this.exAgent.WriteData(dwABPOS["ARTICLE"], irow, 2);
                this.exAgent.WriteData(dwABPOS["ABPFARBE"], irow, 3);
                this.exAgent.WriteData(dwABPOS["KDKUNDNA"], irow, 5);
                this.exAgent.WriteData(dwABPOS["VKPMENGE1"], irow, 8);
                this.exAgent.WriteData(dwABPOS["VKPZUGET"], irow, 9);
                this.exAgent.WriteData(dwABPOS["ABPBESCHICH"], irow, 10);
                this.exAgent.WriteData(dwABPOS["FACTLENG"], irow, 12);
                this.exAgent.WriteData(dwABPOS["VKPWUTERM"], irow, 15);
                irow++;
            }
            #endregion

        }
    }
}
