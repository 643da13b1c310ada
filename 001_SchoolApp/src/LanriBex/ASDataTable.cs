/*
 * Converts ADO.NET DataSet and DataTable contents to and from a flat, string-only shape that
 * Json.NET can serialize. getAPIReuslt and getDataTableReuslt turn each table's columns into
 * comma-joined metadata strings. They turn each row into one "||"-joined string of cell values,
 * with any DataTable cell embedded as indented JSON, and getJson then serializes the result. In
 * the other direction, getAsDataSet deserializes that shape and getDataSet(APIReuslt) rebuilds the
 * tables, while getDataTable and getDataSet(string) use Json.NET's own DataTable and DataSet
 * layouts instead. The dataItem helpers wrap a single name and value in a one-entry dictionary.
 */
using System;
using System.Collections.Generic;

using Newtonsoft.Json;
using System.Data;

namespace LanriBex
{
    /// <summary>
    /// Holds one DataTableReuslt per table, in the same order as the source DataSet's Tables
    /// collection.
    /// </summary>
    public class APIReuslt
    {
        /// <summary>
        /// Assigned only after every table has been converted, so it stays null if getAPIReuslt
        /// hits an exception partway.
        /// </summary>
        public List<DataTableReuslt> dtData { get; set; }

    }

    /// <summary>
    /// One table flattened to strings; the four dc fields are parallel comma-separated lists, where
    /// position k in each describes column k. For example, an int column Id and a 50-character
    /// string column Name give dcNames "Id,Name", dcDataType "System.Int32,System.String" and
    /// dcMaxLength "-1,50".
    /// </summary>
    public class DataTableReuslt
    {
        public string dtName { get; set; }
        public string dcNames { get; set; }
        public string dcCaptions { get; set; }
        public string dcDataType { get; set; }
        public string dcMaxLength { get; set; }
        /// <summary>
        /// One string per row, holding that row's cells joined by "||" in column order.
        /// </summary>
        public List<string> drData { get; set; }
       
    }

    public class SelectableItem
    {
        public string value { get; set; }
    }



    public partial class APIJson
    {
        public APIJson()
        {
        }

        /// <summary>
        /// Returns indented JSON only when the object's runtime type name is exactly
        /// System.Data.DataTable, and an empty string otherwise; both callers pass only cells that
        /// already passed that type check.
        /// </summary>
        static string getObjReuslt(Object rowobj)
        {
            String obj = string.Empty;
            if (rowobj.GetType().ToString() != "System.Data.DataTable")
                return "";
            return JsonConvert.SerializeObject(rowobj, Formatting.Indented);
            
        }


        public static APIReuslt getAPIReuslt(DataSet ds)
        {
            // A null DataSet or one with no tables yields null rather than an empty result, so
            // callers must check before use.
            if (ds == null)
                return null;
            if (ds.Tables.Count == 0)
                return null;
            string tempTName = "";
            string tempColName = "";
            string tempColCaption = "";
            string tempColDataType = "";
            string tempMaxLength = "";
            string tempValue = "";

            APIReuslt returnResult = new APIReuslt();

            try
            {
                List<DataTableReuslt> dtData = new List<DataTableReuslt>();
                for (int j = 0; j < ds.Tables.Count; j++)
                {
                    // The accumulators are reset for each table because they are built by
                    // appending and would otherwise carry the previous table's columns.
                    tempTName = "";
                    tempColName = "";
                    tempColCaption = "";
                    tempColDataType = "";
                    tempMaxLength = "";

                    tempTName = ds.Tables[j].TableName;
                    int i = ds.Tables[j].Columns.Count;

                    DataTableReuslt dtr = new DataTableReuslt();
                    dtr.dtName = tempTName;

                    for (int x = 0; x < i; x++)
                    {
                        DataColumn dc = ds.Tables[j].Columns[x];
                        // Every piece gets a trailing comma, which the Substring calls below strip
                        // off; with zero columns the strings stay empty and are kept as they are.
                        tempColName = tempColName + dc.ColumnName + ",";
                        tempColCaption = tempColCaption + dc.Caption + ",";
                        tempMaxLength = tempMaxLength + dc.MaxLength.ToString() + ",";
                        tempColDataType = tempColDataType + dc.DataType.ToString() + ",";

                    }
                    dtr.dcNames = tempColName.Length > 0 ? tempColName.Substring(0, tempColName.Length - 1) : tempColName;
                    dtr.dcCaptions = tempColCaption.Length > 0 ? tempColCaption.Substring(0, tempColCaption.Length - 1) : tempColCaption;
                    dtr.dcDataType = tempColDataType.Length > 0 ? tempColDataType.Substring(0, tempColDataType.Length - 1) : tempColDataType;
                    dtr.dcMaxLength = tempMaxLength.Length > 0 ? tempMaxLength.Substring(0, tempMaxLength.Length - 1) : tempMaxLength;

                    List<String> lstDataValue = new List<String>();
                    for (int s = 0; s < ds.Tables[j].Rows.Count; s++)
                    {
                        tempValue = "";
                        for (int dr = 0; dr < i; dr++)
                        {
                            // DataTable cells become JSON text, while any other cell uses
                            // ToString, so a DBNull cell contributes an empty string. For example,
                            // cells 5 and DBNull give "5||".
                            if (ds.Tables[j].Rows[s][dr].GetType() == typeof(System.Data.DataTable))
                            {
                                String str = "";
                                str = getObjReuslt(ds.Tables[j].Rows[s][dr]);
                                tempValue = tempValue + str + "||";
                            }
                            else
                            {
                                tempValue = tempValue + ds.Tables[j].Rows[s][dr].ToString() + "||";
                            }
                        }
                        // Drops the final "||" separator; for example, cells 1 and "Ann" build
                        // "1||Ann||", which becomes "1||Ann".
                        lstDataValue.Add(tempValue.Length > 0 ? tempValue.Substring(0, tempValue.Length - 2) : tempValue);
                    }
                    dtr.drData = lstDataValue;
                    dtData.Add(dtr);
                }
                returnResult.dtData = dtData;
            }
            catch (Exception ex)
            {

            }
            // If an exception was caught, the object is still returned, with dtData left null.
            return returnResult;
        }

        /// <summary>
        /// Encodes a single table exactly like one entry of getAPIReuslt, with no separate empty
        /// check. A table with no columns gets empty metadata strings and one empty string per row.
        /// </summary>
        public static DataTableReuslt getDataTableReuslt(DataTable dt)
        {
            if (dt == null)
                return null;
            string tempTName = "";
            string tempColName = "";
            string tempColCaption = "";
            string tempColDataType = "";
            string tempMaxLength = "";
            string tempValue = "";

            DataTableReuslt returnResult = new DataTableReuslt();

            try
            {
                tempTName = "";
                tempColName = "";
                tempColCaption = "";
                tempColDataType = "";
                tempMaxLength = "";

                tempTName = dt.TableName;
                int i = dt.Columns.Count;
                returnResult.dtName = tempTName;
                for (int x = 0; x < i; x++)
                {
                    DataColumn dc = dt.Columns[x];
                    tempColName = tempColName + dc.ColumnName + ",";
                    tempColCaption = tempColCaption + dc.Caption + ",";
                    tempMaxLength = tempMaxLength + dc.MaxLength.ToString() + ",";
                    tempColDataType = tempColDataType + dc.DataType.ToString() + ",";

                }
                returnResult.dcNames = tempColName.Length > 0 ? tempColName.Substring(0, tempColName.Length - 1) : tempColName;
                returnResult.dcCaptions = tempColCaption.Length > 0 ? tempColCaption.Substring(0, tempColCaption.Length - 1) : tempColCaption;
                returnResult.dcDataType = tempColDataType.Length > 0 ? tempColDataType.Substring(0, tempColDataType.Length - 1) : tempColDataType;
                returnResult.dcMaxLength = tempMaxLength.Length > 0 ? tempMaxLength.Substring(0, tempMaxLength.Length - 1)  : tempMaxLength;

                List<String> lstDataValue = new List<String>();
                for (int s = 0; s < dt.Rows.Count; s++)
                {
                    tempValue = "";
                    for (int dr = 0; dr < i; dr++)
                    {
                        if (dt.Rows[s][dr].GetType() == typeof(System.Data.DataTable))
                        {
                            String str = "";
                            str = getObjReuslt(dt.Rows[s][dr]);
                            tempValue = tempValue + str + "||";
                        }
                        else 
                        {
                            tempValue = tempValue + dt.Rows[s][dr].ToString() + "||";
                        }
                    }
                    lstDataValue.Add(tempValue.Length > 0 ? tempValue.Substring(0, tempValue.Length - 2): tempValue);
                }
                returnResult.drData = lstDataValue;

            }
            catch (Exception ex)
            {

            }
            return returnResult;
        }

        public static string getJson(APIReuslt class_obj)
        {
            // Produces the JSON that getAsDataSet reads back.
            return JsonConvert.SerializeObject(class_obj, Formatting.Indented);
        }
        /// <summary>
        /// Expects Json.NET's own DataTable layout, an array of row objects, rather than the
        /// DataTableReuslt shape; the new DataTable created first is replaced by the deserialized
        /// one.
        /// </summary>
        public static DataTable getDataTable(string JsonData)
        {
            DataTable _returnData = new DataTable();
            _returnData = JsonConvert.DeserializeObject<DataTable>(JsonData);
            
            return _returnData;
        }
        /// <summary>
        /// The counterpart of getJson: it deserializes the APIReuslt shape, then rebuilds the
        /// tables through getDataSet(APIReuslt).
        /// </summary>
        public static DataSet getAsDataSet(string JsonData)
        {
            DataSet _returnData = new DataSet();
            APIReuslt apiData = new APIReuslt();
            apiData = JsonConvert.DeserializeObject<APIReuslt>(JsonData);

            _returnData = getDataSet(apiData);
            
            return _returnData;
        }
        /// <summary>
        /// Expects Json.NET's DataSet layout, an object keyed by table name, rather than the
        /// APIReuslt shape.
        /// </summary>
        public static DataSet getDataSet(string JsonData)
        {
            DataSet _returnData = new DataSet();
            _returnData = JsonConvert.DeserializeObject<DataSet>(JsonData);
            return _returnData;
        }

        /// <summary>
        /// Reverse of getAPIReuslt: one DataTable per DataTableReuslt, its columns from dcNames and
        /// each row split on "||"; every cell is text.
        /// </summary>
        public static DataSet getDataSet(APIReuslt apiData)
        {
            DataSet _returnData = new DataSet();
            foreach (DataTableReuslt dtr in apiData.dtData)
            {
                DataTable dt = _returnData.Tables.Add(dtr.dtName);
                // Only dcNames is read; dcCaptions, dcDataType and dcMaxLength are ignored, and
                // Columns.Add with just a name creates string columns.
                foreach (string name in dtr.dcNames.Split(','))
                    dt.Columns.Add(name);
                // Each row string is split back into cells by position, so "1||Ann" fills the
                // first two columns with "1" and "Ann". DataRowCollection.Add throws if a row
                // yields more values than there are columns.
                foreach (string row in dtr.drData)
                    dt.Rows.Add(row.Split("||"));
            }
            return _returnData;
        }

        /// <summary>
        /// Each helper returns a one-entry dictionary, which a JSON serializer writes as an object
        /// with a single property named itemName.
        /// </summary>
        public static object dataItemAndStrValue(string itemName, string value)
        {
            return new Dictionary<string, string> { { itemName, value } };
        }
        public static object dataItemAndStrValue(string itemName, object value)
        {
            // Stores the value's ToString text, so a number 7 becomes the string "7".
            return new Dictionary<string, string> { { itemName, value.ToString() } };
        }
        public static object dataItemAndIntValue(string itemName, int value)
        {
            // The int is widened to decimal so that both the int and object overloads produce the
            // same dictionary type.
            return new Dictionary<string, decimal> { { itemName, value } };
        }
        public static object dataItemAndIntValue(string itemName, object value)
        {
            // Parses the value's text with decimal.Parse under the current culture, so text that
            // is not numeric throws a FormatException.
            return new Dictionary<string, decimal> { { itemName, decimal.Parse(value.ToString()) } };
        }
        public static object dataItemAndObjValue(string itemName, object value)
        {
            return new Dictionary<string, object> { { itemName, value} };
        }
    }

}
