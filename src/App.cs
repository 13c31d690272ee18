/*
 * Starts the program: reads section ABINFON of the settings into the parameters the screen gets,
 * shows the screen in a window, and turns each UIMessage into a job that fills one row on a pool
 * thread. Status events from those jobs count finished jobs and put the text into the window's
 * title. The two counters are shared by the UI and pool threads, so they change only through
 * Interlocked.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Data.OracleClient;
using System.Threading;
using System.Windows;
using IntexReptServBLClient;
using ReflectionStudio.Core.Events;

namespace WPFExcelReport
{
    /// <summary>
    /// The program's start: builds the parameters from section ABINFON of the settings, shows the
    /// screen, fills each row that the screen sends out on a worker thread and shows the progress.
    /// </summary>
    public static class App
    {
        [STAThread]
        public static void Main()
        {
            StringDictionary settings = CE_MISC.GetLocalMISCInfo("ABINFON");
            Dictionary<string, object> dicParamater = new Dictionary<string, object>();
            dicParamater["OracleDB"] = new OracleConnection(settings["ORACLEDB"]);
            dicParamater["proxy"] = new _IntexRptServClient(settings["DATABASE"]);
            // Enum.Parse throws unless USERLEVEL names Dispatcher, Assistant or Manager, spelled
            // with that case.
            dicParamater["UserLevel"] = Enum.Parse(typeof(EnumBaseType.UserAccessLevel), settings["USERLEVEL"]);
            dicParamater["UserName"] = settings["USERNAME"];

            ABINFON screen = new ABINFON();
            screen.SetUp(dicParamater);
            Window window = new Window { Title = screen.Title, Content = screen };
            int totalJobs = 0, finishedJobs = 0;
            EventDispatcher.Instance.OnUIMessage += (name, args) =>
            {
                Interlocked.Increment(ref totalJobs);
                // name picks the class in namespace WPFExcelReport; args[0] is the row to fill and
                // args[1] to args[3] go to its constructor.
                BaseFunction job = (BaseFunction)Activator.CreateInstance(Type.GetType("WPFExcelReport." + name), args[1], args[2], args[3]);
                ThreadPool.QueueUserWorkItem(state => job.BuildABPOS((DataRow)args[0]));
            };
            EventDispatcher.Instance.OnStatus += (text, type) =>
            {
                // Each status event counts as one finished job, whatever its text.
                string status = text.Replace("<-FinishedJobs->", Interlocked.Increment(ref finishedJobs).ToString()).Replace("<-TotalJobs->", totalJobs.ToString());
                // Title belongs to the UI thread, so the change is posted there.
                window.Dispatcher.BeginInvoke(new Action(() => window.Title = status));
            };
            new Application().Run(window);
        }
    }
}
