// Stand-in for the host program's ReflectionStudio.Core library, which is not to be had: only the
// members that the ABINFON screen calls.
using System;
using System.Collections;
using System.Data;
using System.Diagnostics;

namespace ReflectionStudio.Core.Database
{
    /// <summary>The screen's dataset: table ABPOS with the columns that the fill adds to the query's.</summary>
    public class INTEXDataSet : DataSet
    {
        public INTEXDataSet()
        {
            ABPOS = new ABPOSDataTable { TableName = "ABPOS" };
            Tables.Add(ABPOS);
            foreach (string name in new[] { "BEAMALENG", "SBEAMLENG", "GRALENG", "GREIGEPLANLENGTH", "WFAENDDATE" })
            {
                ABPOS.Columns.Add(name, typeof(decimal)).DefaultValue = 0m;
            }
            foreach (string name in new[] { "PLANFNVWDIFF", "VWDIFFAP", "ACTWEAVEIN", "GRVWDIFF", "FGWASTAGE", "WBAUFKRS", "WBAUFLFD", "WBAUFPOS" })
            {
                ABPOS.Columns.Add(name);
            }
        }

        public ABPOSDataTable ABPOS { get; private set; }
    }

    public class ABPOSDataTable : DataTable, IEnumerable
    {
        public IEnumerator GetEnumerator()
        {
            return Rows.GetEnumerator();
        }
    }
}

namespace ReflectionStudio.Core.Events
{
    public enum StatusEventType
    {
        Working
    }

    /// <summary>Hands messages and status lines from the screens to the program that hosts them.</summary>
    public class EventDispatcher
    {
        public static readonly EventDispatcher Instance = new EventDispatcher();

        public event Action<string, object[]> OnUIMessage;

        public event Action<string, StatusEventType> OnStatus;

        public void RaiseUIMessage(string message, params object[] args)
        {
            OnUIMessage?.Invoke(message, args);
        }

        public void RaiseStatus(string message, StatusEventType type)
        {
            OnStatus?.Invoke(message, type);
        }
    }
}

namespace ReflectionStudio.Core.Helpers
{
    public static class Tracer
    {
        public static void Error(string where, Exception err)
        {
            Trace.TraceError(err.Message + Environment.NewLine + where);
        }

        public static void Verbose(string source, string message)
        {
            Trace.WriteLine(message, source);
        }
    }
}
