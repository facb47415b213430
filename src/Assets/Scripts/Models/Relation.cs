/*
 * Data model and SQLite access for relations between two modules of a project. A stored row has
 * module_id as its owner and aim_module_id as its target. GetListFromSqLiteDataReader returns each
 * row as seen from a given module, flipping the ends and inverting the type when that module is
 * the target. New inserts a relation with target 0, Find reads one row as stored, Save overwrites
 * every column, and Delete only stamps deleted_at. Each method opens and closes its own SqLiteHelp
 * connection, and reading a relation also loads both modules through Module.Find.
 */
using Mono.Data.Sqlite;
using System;
using System.Collections.Generic;

namespace Models
{
    [Serializable]
    public class RelationObject
    {
        public int id;
        public int moduleId;
        public ModuleObject moduleObject;
        public ModuleObject aimModuleObject;
        /// <summary>
        /// True when moduleId is the stored owner, false when the row was flipped for the target's
        /// view; Find leaves it false.
        /// </summary>
        public bool original;
        public int aimModuleId;
        public int projectId;
        public Relation.TypeEnum type = Relation.TypeEnum.BelongsTo;
        public Relation.BuildEnum build = Relation.BuildEnum.UnBuild;
        public DateTime createdAt;
        public DateTime updatedAt;
    }

    [Serializable]
    public class RelationCollection
    {
        public List<RelationObject> relationObjects;
    }

    public class Relation : Model
    {
        public enum TypeEnum
        {
            BelongsTo,
            HasMany,
            BelongsToMany,
            HasOne,
            HasOneThrough,
            HasManyThrough
        }

        public enum BuildEnum
        {
            UnBuild,
            BuildOver
        }

        /// <summary>
        /// Maps a type to how it looks from the other end. BelongsTo and HasMany swap, HasOne gives
        /// BelongsTo, BelongsToMany and HasOneThrough map to themselves, and HasManyThrough gives
        /// HasOneThrough. The mapping is not one-to-one, so inverting twice does not always give
        /// back the value: HasOne becomes BelongsTo and then HasMany.
        /// </summary>
        public static TypeEnum InversionTypeEnum(TypeEnum typeEnum)
        {
            switch (typeEnum) {
                case TypeEnum.BelongsTo:
                    return TypeEnum.HasMany;
                case TypeEnum.HasMany:
                    return TypeEnum.BelongsTo;
                case TypeEnum.BelongsToMany:
                    return TypeEnum.BelongsToMany;
                case TypeEnum.HasOne:
                    return TypeEnum.BelongsTo;
                case TypeEnum.HasOneThrough:
                    return TypeEnum.HasOneThrough;
                case TypeEnum.HasManyThrough:
                    return TypeEnum.HasOneThrough;
            }
            // Reached only by a value outside the named members, such as a cast integer.
            return TypeEnum.BelongsTo;
        }

        public static List<RelationObject> GetListFromSqLiteDataReader(SqliteDataReader sqliteDataReader, int moduleId)
        {
            List<RelationObject> relationObjects = new List<RelationObject>();
            while (sqliteDataReader.Read()) {
                Dictionary<string, string> dictionary = new Dictionary<string, string>();
                for (int i = 0; i < sqliteDataReader.FieldCount; i++) {
                    dictionary.Add(sqliteDataReader.GetName(i), sqliteDataReader[i].ToString());
                }
                RelationObject relationObject;
                // With moduleId 0, every row is kept as stored. Otherwise a row owned by another
                // module is flipped: row module_id 3, aim_module_id 5, type BelongsTo, read for
                // module 5, gives moduleId 5, aimModuleId 3, type HasMany and original false.
                if (moduleId == 0 || moduleId == Int32.Parse(dictionary["module_id"])) {
                    // Each row triggers two Module.Find calls, and each opens its own connection
                    // while the outer reader is still being read.
                    relationObject = new RelationObject
                    {
                        id = Int32.Parse(dictionary["id"]),
                        moduleId = Int32.Parse(dictionary["module_id"]),
                        moduleObject = Module.Find(Int32.Parse(dictionary["module_id"])),
                        aimModuleId = Int32.Parse(dictionary["aim_module_id"]),
                        aimModuleObject = Module.Find(Int32.Parse(dictionary["aim_module_id"])),
                        original = true,
                        projectId = Int32.Parse(dictionary["project_id"]),
                        build = (Relation.BuildEnum)Enum.Parse(typeof(Relation.BuildEnum), dictionary["build"]),
                        type = (TypeEnum)Enum.Parse(typeof(TypeEnum), dictionary["type"]),
                        createdAt = DateTime.Parse(dictionary["created_at"]),
                        updatedAt = DateTime.Parse(dictionary["updated_at"])
                    };
                } else {
                    relationObject = new RelationObject
                    {
                        id = Int32.Parse(dictionary["id"]),
                        moduleId = Int32.Parse(dictionary["aim_module_id"]),
                        moduleObject = Module.Find(Int32.Parse(dictionary["aim_module_id"])),
                        aimModuleId = Int32.Parse(dictionary["module_id"]),
                        aimModuleObject = Module.Find(Int32.Parse(dictionary["module_id"])),
                        original = false,
                        projectId = Int32.Parse(dictionary["project_id"]),
                        build = (Relation.BuildEnum)Enum.Parse(typeof(Relation.BuildEnum), dictionary["build"]),
                        type = InversionTypeEnum((TypeEnum)Enum.Parse(typeof(TypeEnum), dictionary["type"])),
                        createdAt = DateTime.Parse(dictionary["created_at"]),
                        updatedAt = DateTime.Parse(dictionary["updated_at"])
                    };
                }
                relationObjects.Add(relationObject);
            }
            return relationObjects;
        }

        /// <summary>
        /// The relation starts with target 0 and type BelongsTo. Module.Find treats 0 as an empty
        /// module, so the new row can be read before a target is chosen.
        /// </summary>
        public static RelationObject New(int moduleId, int projectId)
        {
            RelationObject relationObject = new RelationObject
            {
                moduleId = moduleId,
                aimModuleId = 0,
                projectId = projectId,
                type = TypeEnum.BelongsTo,
                build = BuildEnum.UnBuild
            };
            SqLiteHelp connect = new SqLiteHelp();
            SqliteDataReader reader = connect.Insert("relations", new Dictionary<string, string>{
                {"module_id", relationObject.moduleId.ToString()},
                {"aim_module_id", relationObject.aimModuleId.ToString()},
                {"project_id", projectId.ToString()},
                {"type", relationObject.type.ToString()},
                {"build", relationObject.build.ToString()}
            });
            // Read positions the reader returned by Insert on the new row so its id can be taken.
            reader.Read();
            relationObject.id = Int32.Parse(reader["id"].ToString());
            connect.CloseSqlConnection();
            return relationObject;
        }

        /// <summary>
        /// Returns the row in stored orientation, without inversion and with original left false.
        /// </summary>
        public static RelationObject Find(int relationId)
        {
            SqLiteHelp connect = new SqLiteHelp();
            SqliteDataReader reader = connect.ReadSpecificData("relations", "id", relationId.ToString());
            var dictionary = Model.GetDictionaryFromSqLiteDataReader(reader);
            // The connection is closed once the row is in the dictionary, so the two Module.Find
            // calls in the initializer open their own.
            connect.CloseSqlConnection();
            return new RelationObject
            {
                id = Int32.Parse(dictionary["id"]),
                moduleId = Int32.Parse(dictionary["module_id"]),
                moduleObject = Module.Find(Int32.Parse(dictionary["module_id"])),
                aimModuleId = Int32.Parse(dictionary["aim_module_id"]),
                aimModuleObject = Module.Find(Int32.Parse(dictionary["aim_module_id"])),
                projectId = Int32.Parse(dictionary["project_id"]),
                build = (BuildEnum)Enum.Parse(typeof(BuildEnum), dictionary["build"]),
                type = (TypeEnum)Enum.Parse(typeof(TypeEnum), dictionary["type"]),
                createdAt = DateTime.Parse(dictionary["created_at"]),
                updatedAt = DateTime.Parse(dictionary["updated_at"])
            };
        }

        /// <summary>
        /// Writes both ends, project, type, build and a fresh updated_at from the object. A flipped
        /// object from GetListFromSqLiteDataReader is therefore stored with its flipped ends and
        /// type.
        /// </summary>
        public static void Save(RelationObject relationObject)
        {
            relationObject.updatedAt = DateTime.Now;
            SqLiteHelp connect = new SqLiteHelp();
            connect.UpdateInto("relations", new string[]{
                "module_id",
                "aim_module_id",
                "project_id",
                "type",
                "build",
                "updated_at"
            }, new string[]{
                relationObject.moduleId.ToString(),
                relationObject.aimModuleId.ToString(),
                relationObject.projectId.ToString(),
                relationObject.type.ToString(),
                relationObject.build.ToString(),
                relationObject.updatedAt.ToString("yyyy-MM-dd HH:mm:ss")
            }, "id", relationObject.id.ToString());
            connect.CloseSqlConnection();
        }

        /// <summary>
        /// Soft delete: only deleted_at is set, to the current local time.
        /// </summary>
        public static void Delete(RelationObject relationObject)
        {
            SqLiteHelp connect = new SqLiteHelp();
            connect.UpdateInto("relations", new string[]{
                "deleted_at"
            }, new string[]{
                DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")
            }, "id", relationObject.id.ToString());
            connect.CloseSqlConnection();
        }
    }
}
