/*
 * Data model and SQLite access for projects. ProjectObject mirrors a projects row, and
 * ProjectCollection groups it with the collections of its modules. Each static method of Project
 * opens a SqLiteHelp connection, runs one read or write and closes it. New inserts a row named
 * new-project and returns it with its id. Save and Delete update by id, with Delete only stamping
 * deleted_at, and GetModuleList reads the modules whose project_id matches.
 */
using Mono.Data.Sqlite;
using System;
using System.Collections.Generic;

namespace Models
{
    [Serializable]
    public class ProjectObject
    {
        public int id;
        public string name;
        public Project.BuildEnum build = Project.BuildEnum.UnBuild;
        public string src;
        public DateTime createdAt;
        public DateTime updatedAt;
    }

    [Serializable]
    public class ProjectCollection
    {
        public ProjectObject projectObject;
        /// <summary>
        /// Starts null rather than an empty list, so code reading it must check for null.
        /// </summary>
        public List<ModuleCollection> moduleCollections = null;
    }

    public class Project : Model
    {
        public static ProjectObject New()
        {
            SqLiteHelp connect = new SqLiteHelp();
            ProjectObject projectObject = new ProjectObject {
                name = "new-project",
                build = Project.BuildEnum.UnBuild
            };
            SqliteDataReader reader = connect.Insert("projects", new Dictionary<string, string>
            {
                {"name", projectObject.name},
                {"build", projectObject.build.ToString()}
            });
            // Read moves the reader returned by Insert onto the new row so its id can be taken.
            reader.Read();
            projectObject.id = Int32.Parse(reader["id"].ToString());
            connect.CloseSqlConnection();
            return projectObject;
        }

        /// <summary>
        /// Unlike Module.Find, there is no shortcut for id 0 and the row is expected to exist.
        /// Stored strings are parsed, so a malformed number, date or enum name throws.
        /// </summary>
        public static ProjectObject Find(int projectId)
        {
            SqLiteHelp connect = new SqLiteHelp();
            SqliteDataReader reader = connect.ReadSpecificData("projects", "id", projectId.ToString());
            var dictionary = Model.GetDictionaryFromSqLiteDataReader(reader);
            connect.CloseSqlConnection();
            return new ProjectObject
            {
                id = Int32.Parse(dictionary["id"]),
                name = dictionary["name"],
                build = (BuildEnum)Enum.Parse(typeof(BuildEnum), dictionary["build"]),
                src = dictionary["src"],
                createdAt = DateTime.Parse(dictionary["created_at"]),
                updatedAt = DateTime.Parse(dictionary["updated_at"])
            };
        }

        public static bool Save(ProjectObject projectObject)
        {
            // updatedAt is set on the passed object as well and stored as local time in yyyy-MM-dd
            // HH:mm:ss form. Every listed column is overwritten, and the return value is always
            // true.
            projectObject.updatedAt = DateTime.Now;
            SqLiteHelp connect = new SqLiteHelp();
            connect.UpdateInto("projects", new string[]{
                "name",
                "build",
                "src",
                "updated_at"
            }, new string[]{
                projectObject.name,
                projectObject.build.ToString(),
                projectObject.src,
                projectObject.updatedAt.ToString("yyyy-MM-dd HH:mm:ss")
            }, "id", projectObject.id.ToString());
            connect.CloseSqlConnection();
            return true;
        }

        public static bool Delete(ProjectObject projectObject)
        {
            SqLiteHelp connect = new SqLiteHelp();
            // A soft delete: only deleted_at is written, with the current local time. The row and
            // its modules stay in their tables.
            connect.UpdateInto("projects", new string[]{
                "deleted_at"
            }, new string[]{
                DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")
            }, "id", projectObject.id.ToString());
            connect.CloseSqlConnection();
            return true;
        }

        public static List<ModuleObject> GetModuleList(int projectId)
        {
            SqLiteHelp connect = new SqLiteHelp();
            List<ModuleObject> moduleObjects = Module.GetListFromSqLiteDataReader(connect.ReadSpecificData("modules", "project_id", projectId.ToString()));
            connect.CloseSqlConnection();
            return moduleObjects;
        }

        /// <summary>
        /// Makes one ProjectObject per row, copying every column by name into a dictionary first; a
        /// duplicated column name would make Dictionary.Add throw.
        /// </summary>
        public static List<ProjectObject> GetListFromSqLiteDataReader(SqliteDataReader sqliteDataReader)
        {
            List<ProjectObject> projectObjects = new List<ProjectObject>();
            while (sqliteDataReader.Read()) {
                Dictionary<string, string> dictionary = new Dictionary<string, string>();
                for (int i = 0; i < sqliteDataReader.FieldCount; i++) {
                    dictionary.Add(sqliteDataReader.GetName(i), sqliteDataReader[i].ToString());
                }
                ProjectObject projectObject = new ProjectObject {
                    id = Int32.Parse(dictionary["id"]),
                    name = dictionary["name"],
                    build = (BuildEnum)Enum.Parse(typeof(BuildEnum), dictionary["build"]),
                    src = dictionary["src"],
                    createdAt = DateTime.Parse(dictionary["created_at"]),
                    updatedAt = DateTime.Parse(dictionary["updated_at"])
                };
                projectObjects.Add(projectObject);
            }
            return projectObjects;
        }

        public enum BuildEnum
        {
            UnBuild,
            BuildOver
        }
    }
}
