/*
 * Persists a module's field records in the SQLite fields table and maps reader rows back into
 * FieldObject instances. New and NewFromFieldObject insert a row and copy the generated id back
 * into the object. Save rewrites the editable columns and stamps updated_at. Delete only sets
 * deleted_at, so the row stays in place. Enum values are stored by their names and dates in
 * yyyy-MM-dd HH:mm:ss form, which is what GetListFromSqLiteDataReader parses back. The writing
 * methods each open their own SqLiteHelp connection and close it before returning.
 */
using System;
using System.Collections.Generic;
using Build;
using Mono.Data.Sqlite;

namespace Models
{
//数据库记录
public class Field : Model
{
    /// <summary>
    /// Builds a default field for the module (name new_field, Integer type, unbuilt), inserts it
    /// and returns it with the database id filled in. build is set only on the object and is not
    /// one of the inserted columns.
    /// </summary>
    public static FieldObject New(int moduleId)
    {
        FieldObject fieldObject = new FieldObject
                      {
                          moduleId = moduleId,
                          name = "new_field",
                          description = "New Field",
                          type = TypeEnum.Integer,
                          build = BuildEnum.UnBuild
                      };

        SqLiteHelp sqLiteHelp = new SqLiteHelp();
        
        var insertDictionary = new Dictionary<string, string>
                               {
                                   {"module_id", fieldObject.moduleId.ToString()},
                                   {"name", fieldObject.name},
                                   {"description", fieldObject.description},
                                   {"type", fieldObject.type.ToString()}
                               };
        
        // The new row's id is taken from the first row of the reader that Insert returns.
        var read = sqLiteHelp.Insert("fields", insertDictionary);

        read.Read();

        fieldObject.id = int.Parse(read["id"].ToString());
        
        sqLiteHelp.CloseSqlConnection();
        
        return fieldObject;
    }
    
    /// <summary>
    /// Inserts the existing field's name, description and type under moduleId, then overwrites the
    /// passed object's id with the new row's id. The same object is returned, not a new instance.
    /// </summary>
    public static FieldObject NewFromFieldObject(int moduleId, FieldObject fieldObject)
    {
        SqLiteHelp sqLiteHelp = new SqLiteHelp();
        
        var insertDictionary = new Dictionary<string, string>
                               {
                                   {"module_id", moduleId.ToString()},
                                   {"name", fieldObject.name},
                                   {"description", fieldObject.description},
                                   {"type", fieldObject.type.ToString()}
                               };
        
        var read = sqLiteHelp.Insert("fields", insertDictionary);

        read.Read();

        fieldObject.id = int.Parse(read["id"].ToString());
        
        sqLiteHelp.CloseSqlConnection();
        
        return fieldObject;
    }

    /// <summary>
    /// Sets updatedAt on the object first, then writes name, description, type, build and that
    /// timestamp to the row whose id matches fieldObject.id.
    /// </summary>
    public static void Save(FieldObject fieldObject)
    {
        fieldObject.updatedAt = DateTime.Now;
        
        string name = fieldObject.name;

        // Only the stored copy is snake-cased; fieldObject.name keeps the text as it was entered.
        name = Helper.MakeSnakelike(name);
        
        SqLiteHelp sqLiteHelp = new SqLiteHelp();

        sqLiteHelp.UpdateInto("fields",
                              new[] {"name", "description", "type", "build", "updated_at"},
                              new[]
                              {
                                  name,
                                  fieldObject.description,
                                  fieldObject.type.ToString(),
                                  fieldObject.build.ToString(),
                                  fieldObject.updatedAt.ToString("yyyy-MM-dd HH:mm:ss")
                              },
                              "id",
                              fieldObject.id.ToString());
        
        sqLiteHelp.CloseSqlConnection();
    }

    /// <summary>
    /// Soft delete: the row stays and only gets a deleted_at timestamp. The result is true whatever
    /// the update did.
    /// </summary>
    public static bool Delete(FieldObject fieldObject)
    {
        SqLiteHelp sqLiteHelp = new SqLiteHelp();

        sqLiteHelp.UpdateInto("fields", new[] {"deleted_at"}, new[] {DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")}, "id", fieldObject.id.ToString());
        
        sqLiteHelp.CloseSqlConnection();
        
        return true;
    }
    
    /// <summary>
    /// Written by member name via ToString and read back with Enum.Parse, so renaming a member
    /// stops rows that hold the old name from loading.
    /// </summary>
    public enum TypeEnum
    {
      Integer,
      IntegerIndex,
      String,
      StringIndex,
      TinyInteger,
      Text,
      Storage,
      Decimal,
      Datetime,
      Array,
      
      Primary,
      Timestamps,
      SoftDelete,
    };

    public enum BuildEnum
    {
      UnBuild,
      BuildOver
    }

    /// <summary>
    /// Reads every remaining row and turns each column into a string keyed by its column name, then
    /// parses the known columns. A missing column throws KeyNotFoundException, and an unknown enum
    /// name or a malformed date throws from its parse. An empty reader gives an empty list.
    /// </summary>
    public static List<FieldObject> GetListFromSqLiteDataReader(SqliteDataReader sqliteDataReader)
    {
      var returnList = new List<FieldObject>();

      while (sqliteDataReader.Read())
      {
        var parameters = new Dictionary<string, string>();

        for (var i = 0; i < sqliteDataReader.FieldCount; i++)
        {
          // Dictionary.Add throws if one row has two columns with the same name.
          parameters.Add(sqliteDataReader.GetName(i), sqliteDataReader[i].ToString());
        }
        var fieldObject = new FieldObject()
                {
                    id = int.Parse(parameters["id"]),
                    moduleId = int.Parse(parameters["module_id"]),
                    name = parameters["name"],
                    description = parameters["description"],
                    type = (TypeEnum) Enum.Parse(typeof(TypeEnum), parameters["type"]),
                    build = (BuildEnum) Enum.Parse(typeof(BuildEnum), parameters["build"]),
                    createdAt = DateTime.Parse(parameters["created_at"]),
                    updatedAt = DateTime.Parse(parameters["updated_at"])
                };

        returnList.Add(fieldObject);
      }

      return returnList;
    }
}

/// <summary>
/// Serializable so Unity's JsonUtility can write it, as SettingPanel does for default fields.
/// </summary>
[Serializable]
public class FieldObject
{
    public int id;
    public int moduleId;
    public string name;
    public string description;
    public Field.TypeEnum type;
    public Field.BuildEnum build;
    public DateTime createdAt;
    public DateTime updatedAt;
}

/// <summary>
/// Wraps the array in an object, because JsonUtility serializes objects rather than bare arrays.
/// </summary>
[Serializable]
public class FieldsObject
{
    public FieldObject[] fieldObjects;
}

[Serializable]
public class FieldCollection
{
    public List<FieldObject> fieldObjects;
}
}
