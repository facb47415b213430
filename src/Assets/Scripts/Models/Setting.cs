/*
 * Reads application settings from the settings table. Get and GetDefaultFields both use the row
 * returned by Last("settings"). Get parses the author name, two enum columns stored by name and
 * the default_fields JSON. GetDefaultFields parses only the JSON and returns it as a list, which
 * Module.New uses to seed each new module's fields.
 */
using Mono.Data.Sqlite;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Models
{
    public class Setting : Model
    {
        public enum ProgramLanguageEnum
        {
            Laravel,
            Gorm
        }
        public enum ModuleRelationTypeEnum
        {
            AllForMiddle,
            RealRelation,
        }

        public string authorName;
        public ProgramLanguageEnum programLanguage;
        public ModuleRelationTypeEnum moduleRelationType;
        /// <summary>
        /// Filled from the default_fields column, a JSON object that JsonUtility reads into
        /// FieldsObject, whose fieldObjects array is kept here.
        /// </summary>
        public FieldObject[] defaultFields;

        public static Setting Get()
        {
            SqLiteHelp connect = new SqLiteHelp();
            SqliteDataReader reader = connect.Last("settings");
            Setting setting = GetFromSqLite(reader);
            connect.CloseSqlConnection();
            return setting;
        }

        /// <summary>
        /// Enum.Parse throws when a stored name matches no member, so the enum columns must hold
        /// names such as Laravel or AllForMiddle.
        /// </summary>
        private static Setting GetFromSqLite(SqliteDataReader sqliteDataReader)
        {
            var dictionary = Model.GetDictionaryFromSqLiteDataReader(sqliteDataReader);
            return new Setting
            {
                authorName = dictionary["author_name"],
                programLanguage =  (ProgramLanguageEnum)Enum.Parse(typeof(ProgramLanguageEnum), dictionary["program_language"]),
                moduleRelationType = (ModuleRelationTypeEnum)Enum.Parse(typeof(ModuleRelationTypeEnum), dictionary["module_relation_type"]),
                defaultFields = JsonUtility.FromJson<FieldsObject>(dictionary["default_fields"]).fieldObjects
            };
        }

        public static List<FieldObject> GetDefaultFields()
        {
            SqLiteHelp connect = new SqLiteHelp();
            FieldObject[] fieldObjects = JsonUtility.FromJson<FieldsObject>(Model.GetDictionaryFromSqLiteDataReader(connect.Last("settings"))["default_fields"]).fieldObjects;
            connect.CloseSqlConnection();
            return fieldObjects.ToList();
        }
    }
}
