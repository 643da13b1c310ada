/*
 * Holds a lazily created DataSet whose single table stores key/value parameters, with a helper to
 * append rows.
 */
using System.Data;

namespace SchoolApp.models
{
    public class pDataSet
    {
        protected DataSet _DsParam;
        /// <summary>
        /// The first read creates the default parameter DataSet; assigning null causes a fresh one
        /// to be built on the next read.
        /// </summary>
        public DataSet DsParam
        {
            get
            {
                if (_DsParam == null)
                {
                    this._DsParam = newDsParam();
                }
                return _DsParam;
            }
            set
            {
                _DsParam = value;
            }
        }

        /// <summary>
        /// 參數檔新增參數
        /// </summary>
        /// <param name="sKey">參數key</param>
        /// <param name="sValue">參數value</param>
        public void ParamAdd(string sKey, string sValue)
        {
            // Assumes DsParam contains a table with this name; if a DataSet without it was
            // assigned, the lookup returns null and the add throws. Duplicate keys are appended as
            // separate rows because the table has no primary key.
            DsParam.Tables["參數檔"].Rows.Add(new object[] { sKey, sValue });
        }
        /// <summary>
        /// 新建一個參數檔的參數
        /// </summary>
        /// <returns></returns>
        protected DataSet newDsParam()
        {
            // Both columns are added by name only, so they take the default string type; values go
            // in column order: key first, then value.
            DataSet DS = new DataSet();
            DataTable Param = new DataTable();
            Param.TableName = "參數檔";
            Param.Columns.Add("key");
            Param.Columns.Add("value");
            DS.Tables.Add(Param);
            return DS;
        }
    }
}
