/*
 * Creates the SQLite schema when a Unity scene starts. A single SqLiteHelp instance builds the
 * projects, modules, fields, relations and settings tables in turn, then closes its connection.
 * Each table has an id primary column. Every table but settings has a build column whose default
 * is the UnBuild member name of the matching model's BuildEnum. The settings table is also seeded
 * with one row that holds the author, language, relation mode and a JSON list of default fields.
 */
using System.Collections.Generic;
using Models;
using UnityEngine;

namespace Bootstraps
{
    public class InitDatabase : MonoBehaviour
    {
        /// <summary>
        /// ORM操作模块
        /// </summary>
        private SqLiteHelp _sqLiteHelp;
        
        /// <summary>
        /// Runs once through Unity's Start. Every Create* method works through the same
        /// _sqLiteHelp, so CloseSqlConnection is kept after all of them.
        /// </summary>
        private void Start()
        {
            this._sqLiteHelp = new SqLiteHelp();
            CreateProjectsTable();
            CreateModulesTable();
            CreateFieldsTable();
            CreateRelationsTable();
            
            // 设置初始化数据
            CreateSettingsTable();
            
            this._sqLiteHelp.CloseSqlConnection();
        }

        private void CreateProjectsTable()
        {
            var fields = new Dictionary<string, SqLiteHelp.FieldTypeEnum>
            {
                {"id", SqLiteHelp.FieldTypeEnum.Primary},
                {"name", SqLiteHelp.FieldTypeEnum.String},
                {"build", SqLiteHelp.FieldTypeEnum.String},
                {"src", SqLiteHelp.FieldTypeEnum.String},
            };

            // Defaults are keyed by column name and cover only build and src. The build default is
            // the enum member's name produced by ToString, so the column holds that name as text
            // rather than a number.
            var defaultValues = new Dictionary<string, string>
            {
                {"build", Project.BuildEnum.UnBuild.ToString()},
                {"src", ""},
            };

            // The CreateTable result is discarded here; unlike in CreateSettingsTable, nothing
            // that follows depends on it.
            _ = this._sqLiteHelp.CreateTable("projects", fields, defaultValues);
        }

        private void CreateModulesTable()
        {
            // project_id is a plain Integer column. The link to projects exists only in the column
            // name, since no constraint is passed to CreateTable here.
            var fields = new Dictionary<string, SqLiteHelp.FieldTypeEnum>
            {
                {"id", SqLiteHelp.FieldTypeEnum.Primary},
                {"name", SqLiteHelp.FieldTypeEnum.String},
                {"description", SqLiteHelp.FieldTypeEnum.Text},
                {"project_id", SqLiteHelp.FieldTypeEnum.Integer},
                {"build", SqLiteHelp.FieldTypeEnum.String},
            };

            var defaultValues = new Dictionary<string, string>
            {
                {"build", Module.BuildEnum.UnBuild.ToString()},
            };

            this._sqLiteHelp.CreateTable("modules", fields, defaultValues);
        }

        private void CreateFieldsTable()
        {
            var fields = new Dictionary<string, SqLiteHelp.FieldTypeEnum>
            {
                {"id", SqLiteHelp.FieldTypeEnum.Primary},
                {"name", SqLiteHelp.FieldTypeEnum.String},
                {"description", SqLiteHelp.FieldTypeEnum.Text},
                {"module_id", SqLiteHelp.FieldTypeEnum.Integer},
                {"type", SqLiteHelp.FieldTypeEnum.String},
                {"build", SqLiteHelp.FieldTypeEnum.String},
            };
            var defaultValues = new Dictionary<string, string>
            {
                {"build", Field.BuildEnum.UnBuild.ToString()},
            };

            _ = this._sqLiteHelp.CreateTable("fields", fields, defaultValues);
        }

        private void CreateRelationsTable()
        {
            // Each row pairs module_id with aim_module_id under a project_id. The relation kind
            // goes into type, a String column.
            var fields = new Dictionary<string, SqLiteHelp.FieldTypeEnum>
            {
                {"id", SqLiteHelp.FieldTypeEnum.Primary},
                {"project_id", SqLiteHelp.FieldTypeEnum.Integer},
                {"module_id", SqLiteHelp.FieldTypeEnum.Integer},
                {"aim_module_id", SqLiteHelp.FieldTypeEnum.Integer},
                {"type", SqLiteHelp.FieldTypeEnum.String},
                {"build", SqLiteHelp.FieldTypeEnum.String},
            };
            var defaultValues = new Dictionary<string, string>
            {
                {"build", Relation.BuildEnum.UnBuild.ToString()},
            };

            this._sqLiteHelp.CreateTable("relations", fields, defaultValues);
        }

        private void CreateSettingsTable()
        {
            // default_fields is declared with the Array field type, but the value inserted below
            // is a single JSON string.
            var fields = new Dictionary<string, SqLiteHelp.FieldTypeEnum>
            {
                {"id", SqLiteHelp.FieldTypeEnum.Primary},
                {"author_name", SqLiteHelp.FieldTypeEnum.String},
                {"program_language", SqLiteHelp.FieldTypeEnum.String},
                {"module_relation_type", SqLiteHelp.FieldTypeEnum.String},
                {"default_fields", SqLiteHelp.FieldTypeEnum.Array},
            };

            // Left empty: settings columns get no defaults, and all their values come from the
            // seed insert below.
            var defaultValues = new Dictionary<string, string>
            {
            };

            var tableCreateResult = this._sqLiteHelp.CreateTable("settings", fields, defaultValues);

            // The seed row is written only when CreateTable returns a non-null result; a null
            // result skips the whole seeding block.
            if (tableCreateResult != null)
            {
                // These are the five built-in field definitions stored as the default set, with
                // ids 1 to 5 running from the primary key to the soft-delete field.
                var defaultFields = new[]
                {
                    new FieldObject
                    {
                        id = 1,
                        name = "id",
                        description = "主键",
                        type = Field.TypeEnum.Primary,
                    },

                    new FieldObject
                    {
                        id = 2,
                        name = "status",
                        description = "状态",
                        type = Field.TypeEnum.TinyInteger,
                    },

                    new FieldObject
                    {
                        id = 3,
                        name = "admin_remark",
                        description = "管理员备注",
                        type = Field.TypeEnum.Text,
                    },

                    new FieldObject
                    {
                        id = 4,
                        name = "timestamps",
                        description = "创建日期 & 更新日期",
                        type = Field.TypeEnum.Timestamps,
                    },

                    new FieldObject
                    {
                        id = 5,
                        name = "deleted_at",
                        description = "软删除",
                        type = Field.TypeEnum.SoftDelete,
                    },
                };


                // JsonUtility cannot serialize a bare array as the top-level value, so the array
                // is wrapped in FieldsObject. The stored JSON is therefore an object whose
                // fieldObjects member holds the five entries.
                var defaultFieldsJson = JsonUtility.ToJson(new FieldsObject {fieldObjects = defaultFields});

                // Enum values are stored by name through ToString (for example Laravel and
                // AllForMiddle), in the same way the build defaults are stored.
                var insertData = new Dictionary<string, string>
                {
                    {"author_name", "please edit at ggt setting"},
                    {"program_language", Setting.ProgramLanguageEnum.Laravel.ToString()},
                    {"module_relation_type", Setting.ModuleRelationTypeEnum.AllForMiddle.ToString()},
                    {"default_fields", defaultFieldsJson},
                };
                // This inserts the single seed row; no id is supplied, so the primary column is
                // left to the table.
                this._sqLiteHelp.Insert("settings", insertData);
            }
        }
    }
}
