/*
 * Wraps one SQLite connection to a database file in Application.dataPath and builds SQL strings
 * for creating tables, inserting, reading, updating and deleting. Every query runs through one of
 * two ExecuteQuery overloads, which dispose the previous command and reader and keep the new ones
 * in fields. A reader returned by one call is therefore disposed by the next call on the same
 * instance. The three read methods skip rows whose deleted_at is set, while Delete removes rows
 * outright. Values are bound as @p0, @p1... parameters where the methods use them, but table
 * names, column names and raw where clauses are concatenated into the SQL text.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using Mono.Data.Sqlite;
using UnityEngine;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

public class SqLiteHelp
{
    /// <summary>
    /// Column kinds accepted by CreateTable; getFieldTypeString maps each one to a SQLite type
    /// clause.
    /// </summary>
    public enum FieldTypeEnum
    {
        String,
        Integer,
        TinyInteger,
        Text,
        Array,
        Datetime,
        Decimal,
        Primary
    }

    private SqliteConnection _dbConnection;
    private SqliteCommand _dbCommand;
    private SqliteDataReader _dbReader;

    public SqLiteHelp()
    {
        OpenSqLite();
    }

    private void OpenSqLite()
    {
        // Uses the "URI=file:" connection string form of Mono.Data.Sqlite.
        var dataPath = "URI=file:" + Application.dataPath + "/quaviro-coder.db";
        try
        {
            _dbConnection = new SqliteConnection(dataPath);
            _dbConnection.Open();
        }
        catch (Exception e)
        {
            // Errors are only logged and not rethrown, so the constructor does not throw.
            Debug.Log(e);
        }
    }

    public SqliteDataReader CreateTable
        (string tabName, Dictionary<string, FieldTypeEnum> fields, Dictionary<string, string> fieldsDefault)
    {
        string queryString = "SELECT count(*) FROM sqlite_master WHERE type=\"table\" AND name = @p0";

        var count = ExecuteQuery(queryString, new List<string> { tabName })[0].ToString();

        // A nonzero count from sqlite_master means the table already exists, and null is returned
        // without changing it.
        if (count != "0") return null;

        queryString = "CREATE TABLE " + tabName + " (";
        var fieldOptionList = new List<string>{ };
        // AddDefaultField adds the three timestamp columns to the caller's dictionary;
        // Dictionary.Add throws if any of them is already present.
        fields = AddDefaultField(fields);
        foreach (var field in fields)
        {
            string fieldDefault;
            if (fieldsDefault.ContainsKey(field.Key))
                fieldDefault = fieldsDefault[field.Key];
            else
                fieldDefault = null;

            // Example: ("name", String) with default x yields name CHAR(254) DEFAULT "x"; the
            // clauses are joined with ", " into the column list.
            var fieldOption = field.Key + getFieldTypeString(field.Value, fieldDefault);
            fieldOptionList.Add(fieldOption);
        }

        var fieldOptionStr = string.Join(", ", fieldOptionList.ToArray());
        queryString += fieldOptionStr + ")";

        return ExecuteQuery(queryString);
    }

    string getFieldTypeString(FieldTypeEnum fieldTypeKey, string fieldDefault)
    {
        switch (fieldTypeKey)
        {
            case FieldTypeEnum.String:
                var stringString = " CHAR(254)";
                if (fieldDefault != null) stringString += " DEFAULT \"" + fieldDefault + "\"";
                return stringString;
            case FieldTypeEnum.Integer:
                // Integer columns are NOT NULL with default 0 unless one is given, written in
                // double quotes; TinyInteger defaults to 1 and allows null.
                var integerString = " INTEGER NOT NULL DEFAULT \"";
                if (fieldDefault != null)
                    integerString += fieldDefault;
                else
                    integerString += "0";
                integerString += "\"";
                return integerString;
            case FieldTypeEnum.TinyInteger:
                var tinyIntegerString = " INTEGER DEFAULT \"";
                if (fieldDefault != null)
                    tinyIntegerString += fieldDefault;
                else
                    tinyIntegerString += "1";
                tinyIntegerString += "\"";
                return tinyIntegerString;
            case FieldTypeEnum.Text:
                var textString = " TEXT";
                // Text, Datetime and Decimal defaults are inserted unquoted, so the caller
                // supplies any quotes the literal needs; Array defaults to "{}".
                if (fieldDefault != null) textString += " DEFAULT " + fieldDefault;
                return textString;
            case FieldTypeEnum.Array:
                var arrayString = " TEXT NOT NULL DEFAULT ";
                if (fieldDefault != null)
                    arrayString += fieldDefault;
                else
                    arrayString += "\"{}\"";
                return arrayString;
            case FieldTypeEnum.Datetime:
                var datetimeString = " CHAR(19)";
                if (fieldDefault != null) datetimeString += " DEFAULT " + fieldDefault;
                return datetimeString;
            case FieldTypeEnum.Decimal:
                var decimalString = " REAL";
                if (fieldDefault != null) decimalString += " DEFAULT " + fieldDefault;
                return decimalString;
            case FieldTypeEnum.Primary:
                // In SQLite, INTEGER PRIMARY KEY aliases the rowid and is assigned automatically
                // when omitted on insert.
                return " INTEGER  PRIMARY KEY  NOT NULL";
            default:
                // An unknown enum value gives no type clause, leaving the bare column name.
                return "";
        }
    }

    private Dictionary<string, FieldTypeEnum> AddDefaultField(Dictionary<string, FieldTypeEnum> fields)
    {
        fields.Add("created_at", FieldTypeEnum.Datetime);
        fields.Add("updated_at", FieldTypeEnum.Datetime);
        fields.Add("deleted_at", FieldTypeEnum.Datetime);
        return fields;
    }

    public void CloseSqlConnection()
    {
        // Disposes the command and the reader, then closes the connection; all fields are nulled,
        // so a second call does nothing.
        if (_dbCommand != null)
            _dbCommand.Dispose();

        _dbCommand = null;

        if (_dbReader != null)
            _dbReader.Dispose();

        _dbReader = null;

        if (_dbConnection != null)
            _dbConnection.Close();

        _dbConnection = null;
    }

    private SqliteDataReader ExecuteQuery(string sqlQuery)
    {
        // Disposing the old reader before creating a new command keeps at most one open reader per
        // instance.
        if (_dbReader != null)
            _dbReader.Dispose();

        if (_dbCommand != null)
            _dbCommand.Dispose();

        _dbCommand = _dbConnection.CreateCommand();

        _dbCommand.CommandText = sqlQuery;

        _dbReader = _dbCommand.ExecuteReader();

        return _dbReader;
    }

    private SqliteDataReader ExecuteQuery(string sqlQuery, List<string> parameters)
    {
        if (_dbReader != null)
            _dbReader.Dispose();

        if (_dbCommand != null)
            _dbCommand.Dispose();

        _dbCommand = _dbConnection.CreateCommand();

        _dbCommand.CommandText = sqlQuery;

        for (var i = 0; i < parameters.Count; i++)
        {
            var parameter = _dbCommand.CreateParameter();
            // Names are @p0, @p1... by list index, matching the placeholders that callers write
            // into the SQL.
            parameter.ParameterName = "@p" + i;
            // A null value is bound as an empty string, not as SQL NULL.
            parameter.Value = parameters[i] ?? string.Empty;
            _dbCommand.Parameters.Add(parameter);
        }

        _dbReader = _dbCommand.ExecuteReader();

        return _dbReader;
    }

    public SqliteDataReader InsertInto(string tableName, string[] values)
    {
        // Values are spliced in as raw SQL text in table column order, so string values must
        // already carry their quotes.
        var queryString = "INSERT INTO " + tableName + " VALUES (" + values[0];

        for (var i = 1; i < values.Length; i++) queryString += ", " + values[i];

        queryString += ")";

        return ExecuteQuery(queryString);
    }

    public SqliteDataReader ReadFullTable(string tableName)
    {
        // ISNULL is SQLite's postfix form of IS NULL; rows with deleted_at set count as deleted.
        var queryString = "SELECT * FROM " + tableName + " WHERE " + "deleted_at ISNULL";
        return ExecuteQuery(queryString);
    }

    public SqliteDataReader ReadSpecificData(string tableName, string selectkey, string selectvalue)
    {
        var queryString = "SELECT * FROM " +
                          tableName + " WHERE " +
                          "`" + selectkey + "` = " + "@p0" +
                          " AND deleted_at ISNULL";
        // Backticks around the key are accepted by SQLite as identifier quotes.
        return ExecuteQuery(queryString, new List<string> { selectvalue });
    }

    public SqliteDataReader ReadDataByWhere(string tableName, string where)
    {
        var queryString = "SELECT * FROM " +
                          tableName + " WHERE " +
                          "( " + where + " ) " +
                          " AND deleted_at ISNULL";
        // The raw where text sits inside parentheses, so an OR in it cannot escape the deleted_at
        // filter.
        return ExecuteQuery(queryString);
    }

    public SqliteDataReader Last(string tableName)
    {
        // Unlike the read methods, Last does not skip soft-deleted rows.
        var queryString = "SELECT * FROM " + tableName + " ORDER BY id DESC LIMIT 1";
        return ExecuteQuery(queryString);
    }

    /// <summary>
    /// Serializes a [Serializable] object graph with BinaryFormatter into a byte array without
    /// touching the database.
    /// </summary>
    public static byte[] ObjectToBytes(object obj)
    {
        using (MemoryStream ms = new MemoryStream())
        {
            IFormatter formatter = new BinaryFormatter();
            formatter.Serialize(ms, obj);
            return ms.ToArray();
        }
    }

    public SqliteDataReader UpdateInto(string tableName, string[] cols, string[] colsvalues, string selectkey,
        string selectvalue)
    {
        // Example: cols {"name","age"}, values {"a","3"} and key id=7 give SET `name` = @p0, `age`
        // = @p1 WHERE `id` = @p2 with parameters a, 3, 7; updated_at is not set here.
        var parameters = new List<string> { colsvalues[0] };
        var queryString = "UPDATE " + tableName + " SET `" + cols[0] + "` = @p0";

        // The loop runs over colsvalues, so cols needs at least that many entries.
        for (var i = 1; i < colsvalues.Length; i++)
        {
            queryString += ", `" + cols[i] + "` = @p" + i;
            parameters.Add(colsvalues[i]);
        }

        queryString += " WHERE `" + selectkey + "` = @p" + parameters.Count + " ";
        parameters.Add(selectvalue);
        return ExecuteQuery(queryString, parameters);
    }

    public SqliteDataReader Delete(string tableName, string[] cols, string[] colsvalues)
    {
        var parameters = new List<string> { colsvalues[0] };
        // Extra pairs are joined with OR, so a row matching any one of them is removed; this
        // deletes rows rather than setting deleted_at.
        var queryString = "DELETE FROM " + tableName + " WHERE " + "`" + cols[0] + "`" + " = " + "@p0";

        for (var i = 1; i < colsvalues.Length; i++)
        {
            queryString += " or " + cols[i] + " = @p" + i;
            parameters.Add(colsvalues[i]);
        }

        return ExecuteQuery(queryString, parameters);
    }

    public SqliteDataReader Insert(string tableName, Dictionary<string, string> data)
    {
        // Adds both timestamps to the caller's dictionary; Dictionary.Add throws if either key is
        // already present.
        data.Add("created_at", DateTime.Now.ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss"));
        data.Add("updated_at", DateTime.Now.ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss"));

        var cols = new List<string>();
        var colValue = new List<string>();
        var placeholders = new List<string>();

        foreach (var item in data)
        {
            cols.Add(item.Key);
            colValue.Add(item.Value);
            // The placeholder index equals the enumeration position, which matches the order in
            // which colValue is filled.
            placeholders.Add("@p" + placeholders.Count);
        }

        var colsStr = string.Join(", ", cols.ToArray());
        var colValueStr = string.Join(", ", placeholders.ToArray());

        // The trailing SELECT makes the returned reader yield the highest id, which belongs to the
        // row just inserted.
        var queryString = "INSERT INTO " + tableName + "(" + colsStr + ") VALUES (" + colValueStr + "); " +
                          "SELECT id FROM " + tableName + " ORDER BY id DESC LIMIT 1";

        return ExecuteQuery(queryString, colValue);
    }

    public SqliteDataReader InsertIntoSpecific(string tableName, string[] cols, string[] values)
    {
        var queryString = "INSERT INTO " + tableName + "(" + cols[0];

        for (var i = 1; i < cols.Length; i++) queryString += ", " + cols[i];

        // cols and values are counted separately, so their lengths must match or SQLite rejects
        // the statement.
        queryString += ") VALUES (@p0";

        for (var i = 1; i < values.Length; i++) queryString += ", @p" + i;

        queryString += ")";

        return ExecuteQuery(queryString, new List<string>(values));
    }

    public bool ExistItem(string tableName, string itemName, string itemValue)
    {
        var isExist = false;

        // Replaces the shared reader with a scan of non-deleted rows and compares each column's
        // text form.
        _dbReader = ReadFullTable(tableName);

        while (_dbReader.Read())
            for (var i = 0; i < _dbReader.FieldCount; i++)
                if (_dbReader.GetName(i) == itemName && _dbReader.GetValue(i).ToString() == itemValue)
                {
                    isExist = true;
                    break;
                }

        return isExist;
    }
}
