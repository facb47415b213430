/*
 * Base class for the models. Its helper turns only the first row of a reader into a
 * column-name-to-string dictionary, or returns null when the reader has no rows.
 */
using System.Collections.Generic;
using Mono.Data.Sqlite;

namespace Models
{
public class Model
{
    protected static Dictionary<string, string> GetDictionaryFromSqLiteDataReader(SqliteDataReader sqliteDataReader)
    {
        var dictionary = new Dictionary<string, string>();

        if (!sqliteDataReader.HasRows)
        {
            return null;
        }

        sqliteDataReader.Read();
        
        for (var i = 0; i < sqliteDataReader.FieldCount; i++)
        {
            dictionary.Add(sqliteDataReader.GetName(i), sqliteDataReader[i].ToString());
        }

        return dictionary;
    }
}
}
