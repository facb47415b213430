/*
 * Data model and SQLite access for modules. ModuleObject holds a row of the modules table, and
 * ModuleCollection groups a module with its fields and relations. Each static method of Module
 * opens a fresh SqLiteHelp connection, reads or writes one table and closes it. New also creates
 * the default fields from the latest settings, and Delete first removes every relation touching
 * the module. Deletion only stamps deleted_at and keeps the row.
 */
using Build;
using Mono.Data.Sqlite;
using System;
using System.Collections.Generic;

namespace Models
{
    [Serializable]
    public class ModuleObject
    {
        public int id;
        public string name;
        public string description;
        public int projectId;
        /// <summary>
        /// New modules start unbuilt; the enum is stored by its name and parsed back with
        /// Enum.Parse.
        /// </summary>
        public Module.BuildEnum build = Module.BuildEnum.UnBuild;
        public DateTime createdAt;
        public DateTime updatedAt;
    }

    [Serializable]
    public class ModuleCollection
    {
        public ModuleObject moduleObject;
        public List<FieldObject> fieldObjects;
        public List<RelationObject> relationObjects;
    }

    public class Module : Model
    {
        public static ModuleObject New(int projectId)
        {
            SqLiteHelp connect = new SqLiteHelp();
            ModuleObject moduleObject = new ModuleObject {
                projectId = projectId,
                name = "NewModule",
                description = "New Module",
                build = Module.BuildEnum.UnBuild
            };
            SqliteDataReader reader = connect.Insert("modules", new Dictionary<string, string>
            {
                {"project_id", moduleObject.projectId.ToString()},
                {"name", moduleObject.name},
                {"description", moduleObject.description},
                {"build", moduleObject.build.ToString()}
            });
            // The reader returned by Insert has to be advanced with Read before its id column can
            // be taken.
            reader.Read();
            moduleObject.id = Int32.Parse(reader["id"].ToString());
            // The default fields are added after closing, each through Field.NewFromFieldObject
            // with the new module id.
            connect.CloseSqlConnection();
            Setting.GetDefaultFields().ForEach(fo =>
            {
                Field.NewFromFieldObject(moduleObject.id, fo);
            });
            return moduleObject;
        }

        public static ModuleObject Find(int moduleId)
        {
            // Id 0 returns an empty ModuleObject without a query; relations with no target yet
            // have aim_module_id 0 and are resolved through here.
            if (moduleId == 0) {
                return new ModuleObject();
            }
            SqLiteHelp connect = new SqLiteHelp();
            SqliteDataReader reader = connect.ReadSpecificData("modules", "id", moduleId.ToString());
            // Every column arrives as a string and is parsed, so a malformed number, date or enum
            // name throws.
            var dictionary = Model.GetDictionaryFromSqLiteDataReader(reader);
            connect.CloseSqlConnection();
            return new ModuleObject
            {
                id = Int32.Parse(dictionary["id"]),
                name = dictionary["name"],
                description = dictionary["description"],
                projectId = Int32.Parse(dictionary["project_id"]),
                build = (BuildEnum)Enum.Parse(typeof(BuildEnum), dictionary["build"]),
                createdAt = DateTime.Parse(dictionary["created_at"]),
                updatedAt = DateTime.Parse(dictionary["updated_at"])
            };
        }

        public static void Save(ModuleObject moduleObject)
        {
            // updatedAt is set on the caller's object too, and the same timestamp is stored in
            // yyyy-MM-dd HH:mm:ss form.
            moduleObject.updatedAt = DateTime.Now;
            string bigHumpName = moduleObject.name;
            // Only the stored name goes through Helper.MakeSingle and then Helper.MakeBigHump;
            // moduleObject.name keeps the typed value. projectId is not written, so this method
            // never moves a module to another project.
            bigHumpName = Helper.MakeBigHump(Helper.MakeSingle(bigHumpName));
            SqLiteHelp connect = new SqLiteHelp();
            connect.UpdateInto("modules", new string[]{
                "name",
                "description",
                "build",
                "updated_at"
            }, new string[]{
                bigHumpName,
                moduleObject.description,
                moduleObject.build.ToString(),
                moduleObject.updatedAt.ToString("yyyy-MM-dd HH:mm:ss")
            }, "id", moduleObject.id.ToString());
            connect.CloseSqlConnection();
        }

        public static List<RelationObject> GetRelations(int moduleId)
        {
            string idString = moduleId.ToString();
            SqLiteHelp connect = new SqLiteHelp();
            // Matches the module on either end of a relation. Passing moduleId lets
            // GetListFromSqLiteDataReader flip rows where this module is the target, so each row
            // is seen from this module.
            List<RelationObject> relationObjects = Relation.GetListFromSqLiteDataReader(connect.ReadDataByWhere("relations", "`module_id` = " + idString + " OR `aim_module_id` = " + idString), moduleId);
            connect.CloseSqlConnection();
            return relationObjects;
        }

        public static List<FieldObject> GetFields(int moduleId)
        {
            SqLiteHelp connect = new SqLiteHelp();
            List<FieldObject> fieldObjects = Field.GetListFromSqLiteDataReader(connect.ReadSpecificData("fields", "module_id", moduleId.ToString()));
            connect.CloseSqlConnection();
            return fieldObjects;
        }

        /// <summary>
        /// Builds one ModuleObject per row, reading every column by name; an empty reader gives an
        /// empty list.
        /// </summary>
        public static List<ModuleObject> GetListFromSqLiteDataReader(SqliteDataReader sqliteDataReader)
        {
            List<ModuleObject> moduleObjects = new List<ModuleObject>();
            while (sqliteDataReader.Read()) {
                Dictionary<string, string> dictionary = new Dictionary<string, string>();
                for (int i = 0; i < sqliteDataReader.FieldCount; i++) {
                    dictionary.Add(sqliteDataReader.GetName(i), sqliteDataReader[i].ToString());
                }
                ModuleObject moduleObject = new ModuleObject
                {
                    id = Int32.Parse(dictionary["id"]),
                    name = dictionary["name"],
                    description = dictionary["description"],
                    projectId = Int32.Parse(dictionary["project_id"]),
                    build = (Module.BuildEnum)Enum.Parse(typeof(Module.BuildEnum), dictionary["build"]),
                    createdAt = DateTime.Parse(dictionary["created_at"]),
                    updatedAt = DateTime.Parse(dictionary["updated_at"])
                };
                moduleObjects.Add(moduleObject);
            }
            return moduleObjects;
        }

        public static bool Delete(ModuleObject moduleObject)
        {
            // Relations are removed before the module, so none keeps pointing at a deleted module.
            GetRelations(moduleObject.id).ForEach(ro => {
                Relation.Delete(ro);
            });
            SqLiteHelp connect = new SqLiteHelp();
            connect.UpdateInto("modules", new string[]{
                "deleted_at"
            }, new string[]{
                DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")
            }, "id", moduleObject.id.ToString());
            connect.CloseSqlConnection();
            return true;
        }

        public enum BuildEnum
        {
            UnBuild,
            BuildOver
        }
    }
}
