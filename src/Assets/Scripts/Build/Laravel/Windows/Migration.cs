/*
 * Writes Laravel migration files for one module. Depending on the build state, this is either a
 * create-table migration or an add-columns migration. After that it writes extra two-key tables
 * for certain relations and for storage fields. Every file name starts with today's date and a
 * six-digit counter held in one static field. The counter is seeded once from the clock and goes
 * up by one after each file, so files written in a single run sort, and therefore run, in the
 * order they were created. The column lists come from shared string builders, which keeps the up
 * and down parts and the factory in step.
 */
using System;
using System.Collections.Generic;
using Build.OS.Windows;
using Models;
using UnityEngine;

namespace Build.Laravel.Windows
{
    using Helper = global::Build.Helper;

    public static class Migration
    {
        /// <summary>
        /// A shared sequence number for migration file names. It is zero until the first Build call
        /// seeds it, and then every file writer increments it. Because it is static, it keeps
        /// counting across all modules built during the process's lifetime.
        /// </summary>
        private static int _localSecond;
        
        public static void Build(ModuleCollection moduleCollection, Setting setting, bool fullBuild, string projectSrc)
        {
            #region 纠结的版本，不得不采用的文件排序

            // The counter is seeded only while it is still zero. The seed packs the time of day
            // into a number that grows through the day, with ten slots per second. For example, at
            // 14:05:30 the seed is 14*36000 + 5*600 + 30*10 = 507300, so the first file gets
            // "507300", the next "507301", and so on.
            if (_localSecond == 0)
            {
                DateTime st = DateTime.Now;
                int hour = int.Parse(st.ToString("HH"));
                int min = int.Parse(st.ToString("mm"));
                int second = int.Parse(st.ToString("ss"));
                _localSecond = hour * 36000 + min * 600 + second * 10;
            }

            #endregion
            
            // Uses the same rule as the factory builder: an explicit full build, or a module that
            // was never built, gets a create-table migration. Anything else gets an add-columns
            // migration.
            if (fullBuild || moduleCollection.moduleObject.build == Module.BuildEnum.UnBuild)
            {
                FullBuild(moduleCollection, projectSrc, setting);
            }
            else
            {
                IncrementBuild(moduleCollection, projectSrc, setting);
            }

            // The extra tables are written after the main migration and consume later counter
            // values. Their file names therefore sort after the main migration, which runs first.
            CreateRelationFile(setting, moduleCollection.relationObjects, projectSrc);
            CreateFieldFile(moduleCollection.moduleObject, moduleCollection.fieldObjects, projectSrc);
        }
        
        /// <summary>
        /// Writes a create-table migration containing every relation column (in RealRelation mode)
        /// and every field column. No UnBuild filter is applied here, so all of the module's fields
        /// are included whatever their build status.
        /// </summary>
        private static void FullBuild(ModuleCollection moduleCollection, string projectSrc, Setting setting)
        {
            string smallHumpName = Helper.MakeSmallHump(moduleCollection.moduleObject.name);
            string plurName = Helper.MakePlural(moduleCollection.moduleObject.name);
            // The table name is the plural of the snake-cased small-hump name. Both the
            // Schema::create call in up and the dropIfExists call in down use it, and so does the
            // file name.
            string snakeName = Helper.MakePlural(Helper.MakeSnakelike(smallHumpName));
            
            string migrationContent = "<?php" +
                                      "\r\n" +
                                      $"use App\\Models\\{moduleCollection.moduleObject.name};" +
                                      "\r\n" +
                                      "use Illuminate\\Database\\Migrations\\Migration;\r\n" +
                                      "use Illuminate\\Database\\Schema\\Blueprint;\r\n" +
                                      "use Illuminate\\Support\\Facades\\Schema;" +
                                      "\r\n\r\n" +
                                      $"class Create{plurName}Table extends Migration" +
                                      "\r\n" +
                                      "{\r\n" +
                                      "    /**\r\n" +
                                      "     * Run the migrations.\r\n" +
                                      "     *\r\n" +
                                      "     * @return void\r\n" +
                                      "     */\r\n" +
                                      "    public function up()\r\n    {\r\n" +
                                      "        Schema::create('" + snakeName + "', function (Blueprint $table) {\r\n" + 
                                      "            ";

            // Relation columns come before field columns, and only in RealRelation mode.
            // GetMigrationRelationString adds a column for BelongsTo relations only.
            if (setting.moduleRelationType == Setting.ModuleRelationTypeEnum.RealRelation)
            {
                moduleCollection.relationObjects.ForEach(ro =>
                {
                    migrationContent += GetMigrationRelationString(ro);
                });
            }
            
            // Field columns keep the order of the field list, so the generated table keeps that
            // column order.
            moduleCollection.fieldObjects.ForEach(fo =>
            {
                migrationContent += GetMigrationFieldString(fo.type, fo, moduleCollection.moduleObject);
            });

            // Puts the marker line right after the last column definition, before the closing of
            // the Schema callback. The down method drops the whole table.
            migrationContent += "\r\n//<------ migration↑" +
                                "\r\n        });\r\n" +
                                "    }\r\n\r\n" +
                                "    /**\r\n" +
                                "     * Reverse the migrations.\r\n" +
                                "     *\r\n" +
                                "     * @return void\r\n" +
                                "     */\r\n" +
                                "    public function down()\r\n    {\r\n" +
                                "        Schema::dropIfExists('" + snakeName + "');" +
                                "\r\n" +
                                "    }\r\n" +
                                "}\r\n";

            // The file name has four parts: the date, the six-digit counter, "create_", and the
            // snake-case table name. Laravel orders migrations by file name, so the counter
            // decides where this file runs among files written on the same day.
            FileHelper.CreateNewFile(projectSrc + "\\database\\migrations\\" + DateTime.Today.ToString("yyyy_MM_dd_") + $"{_localSecond:D6}_create_" + snakeName + "_table.php", migrationContent);

            // Advances the counter so that the next file written in this run sorts after this one.
            _localSecond++;
        }
        
        /// <summary>
        /// Writes a separate migration that adds only the unbuilt columns to the existing table.
        /// Its down method drops exactly those columns. Relations are filtered to UnBuild BelongsTo
        /// (in RealRelation mode) and fields are filtered to UnBuild before any text is built. The
        /// first column found names the class and the file.
        /// </summary>
        private static void IncrementBuild(ModuleCollection moduleCollection, string projectSrc, Setting setting)
        {
            Debug.Log("2212");
            string smallHumpName = Helper.MakeSmallHump(moduleCollection.moduleObject.name);
            string plurName = Helper.MakePlural(moduleCollection.moduleObject.name);
            string snakeName = Helper.MakePlural(Helper.MakeSnakelike(smallHumpName));
            string rfs = "";
            string firstField = "";
            List<string> fnList = new List<string>();
            if (setting.moduleRelationType == Setting.ModuleRelationTypeEnum.RealRelation)
            {
                moduleCollection.relationObjects.ForEach(ro =>
                {
                    // These are the same conditions that make GetMigrationRelationString return
                    // text, so each name added to fnList matches a column actually added in up.
                    if (ro.build == Relation.BuildEnum.UnBuild && ro.type == Relation.TypeEnum.BelongsTo)
                    {
                        // The first unbuilt relation or field sets firstField, and relations are
                        // scanned first, so a relation wins over a field. A relation uses the
                        // target module name as it stands, while a field name is turned into
                        // big-hump form.
                        if (firstField.Length == 0)
                        {
                            firstField = ro.aimModuleObject.name;
                        }
                        rfs += GetMigrationRelationString(ro);
                        fnList.Add(Helper.MakeSnakelike(ro.aimModuleObject.name) + "_id");
                    }
                });
            }
            
            moduleCollection.fieldObjects.ForEach(fo =>
            {
                if (fo.build == Field.BuildEnum.UnBuild)
                {
                    if (firstField.Length == 0)
                    {
                        firstField = Helper.MakeBigHump(fo.name);
                    }
                    rfs += GetMigrationFieldString(fo.type, fo, moduleCollection.moduleObject);
                }
            });

            // This list is built by a separate pass with its own UnBuild filter, and it only
            // covers types that GetMigrationFieldString knows. It supplies the field names for
            // dropColumn, after the relation foreign keys already added.
            GetMigrationFieldNameList(moduleCollection.fieldObjects).ForEach(s =>
            {
                fnList.Add(s);
            });

            // When nothing is unbuilt, no file is written and the counter is not advanced. This
            // avoids an empty migration with an empty class-name part.
            if (firstField.Length == 0)
            {
                return;
            }
            
            // The class is named Add{firstField}To{plurName}Table. Two increments whose first new
            // column has the same name would give the same class name, which is why the file name
            // also carries the counter.
            string migrationContent = "<?php" +
                                      "\r\n" +
                                      $"use App\\Models\\{moduleCollection.moduleObject.name};" +
                                      "\r\n" +
                                      "use Illuminate\\Database\\Migrations\\Migration;\r\n" +
                                      "use Illuminate\\Database\\Schema\\Blueprint;\r\n" +
                                      "use Illuminate\\Support\\Facades\\Schema;" +
                                      "\r\n\r\n" +
                                      $"class Add{firstField}To{plurName}Table extends Migration" +
                                      "\r\n" +
                                      "{\r\n" +
                                      "    /**\r\n" +
                                      "     * Run the migrations.\r\n" +
                                      "     *\r\n" +
                                      "     * @return void\r\n" +
                                      "     */\r\n" +
                                      "    public function up()\r\n    {\r\n" +
                                      "        Schema::table('" + snakeName + "', function (Blueprint $table) {\r\n" + 
                                      "            ";

            migrationContent += rfs;
            
            migrationContent += "\r\n//<------ migration↑" +
                                "\r\n        });\r\n" +
                                "    }\r\n\r\n" +
                                "    /**\r\n" +
                                "     * Reverse the migrations.\r\n" +
                                "     *\r\n" +
                                "     * @return void\r\n" +
                                "     */\r\n" +
                                "    public function down()\r\n    {\r\n" +
                                "        Schema::table('" + snakeName + "', function (Blueprint $table) {\r\n" +
                                "            $table->dropColumn([";
            
            // Joins the column names into a quoted PHP array list. For example, the list
            // ["user_id", "title"] becomes 'user_id', 'title', followed by a trailing comma that
            // PHP accepts.
            migrationContent += "'" + string.Join("', '", fnList) + "', ";
            
            migrationContent += "]);" +
                                "\r\n" +
                                "        });\r\n" +
                                "    }\r\n" +
                                "}\r\n";
            
            // The file name uses the snake-cased firstField together with the table name, after
            // the same date-and-counter prefix as the other migrations.
            FileHelper.CreateNewFile(projectSrc + "\\database\\migrations\\" + DateTime.Today.ToString("yyyy_MM_dd_") + $"{_localSecond:D6}_add_" + Helper.MakeSnakelike(firstField) + "_to_" + snakeName + "_table.php", migrationContent);
        
            _localSecond++;
        }

        /// <summary>
        /// Decides which relations get a two-key table. In RealRelation mode, only original,
        /// unbuilt BelongsToMany, HasOneThrough and HasManyThrough relations get one, because
        /// BelongsTo is stored as a column instead. In the other mode, every original, unbuilt
        /// relation gets one, whatever its type.
        /// </summary>
        private static void CreateRelationFile(Setting setting, List<RelationObject> relationObjects, string projectSrc)
        {
            if (setting.moduleRelationType == Setting.ModuleRelationTypeEnum.RealRelation)
            {
                relationObjects.ForEach(ro =>
                {
                    if (ro.original && ro.build == Relation.BuildEnum.UnBuild)
                    {
                        switch (ro.type)
                        {
                            case Relation.TypeEnum.BelongsToMany:
                                CreateRelationMiddleFile(ro, projectSrc);
                                break;
                            case Relation.TypeEnum.HasOneThrough:
                                CreateRelationMiddleFile(ro, projectSrc);
                                break;
                            case Relation.TypeEnum.HasManyThrough:
                                CreateRelationMiddleFile(ro, projectSrc);
                                break;
                        }
                    }
                });
            }
            else
            {
                relationObjects.ForEach(ro =>
                {
                    if (ro.original && ro.build == Relation.BuildEnum.UnBuild)
                    {
                        CreateRelationMiddleFile(ro, projectSrc);
                    }
                });
            }
        }

        /// <summary>
        /// Each unbuilt Storage field also gets a two-key table. This table links the module (its
        /// name plus the big-hump field name) to ResourceStorage, with a description built from the
        /// module and field descriptions.
        /// </summary>
        private static void CreateFieldFile(ModuleObject moduleObject, List<FieldObject> fieldObjects, string projectSrc)
        {
            fieldObjects.ForEach(fo =>
            {
                if (fo.build == Field.BuildEnum.UnBuild)
                {
                    switch (fo.type)
                    {
                        case Field.TypeEnum.Storage:
                            CreateMiddleFile(moduleObject.name + Helper.MakeBigHump(fo.name), "ResourceStorage", moduleObject.description + " " + fo.description, "资源", projectSrc);
                            break;
                    }
                }
            });
        }

        /// <summary>
        /// Uses the source and target module names and descriptions as the two sides of the table.
        /// </summary>
        private static void CreateRelationMiddleFile(RelationObject relationObject, string projectSrc)
        {
            CreateMiddleFile(relationObject.moduleObject.name, relationObject.aimModuleObject.name, relationObject.moduleObject.description, relationObject.aimModuleObject.description, projectSrc);
        }

        /// <summary>
        /// Writes a create-table migration with an id, one indexed bigInteger key column for each
        /// side, timestamps and soft deletes. The class, table and file names all come from
        /// Helper.SortName on the two names. Each key's index name comes from
        /// Helper.MakeAbbreviation on that side's name.
        /// </summary>
        private static void CreateMiddleFile(string name, string aimName, string description, string aimDescription, string projectSrc)
        {
            string moduleName = Helper.SortName(name, aimName);
            string contentString = "<?php\r\n" +
                                   "\r\n" +
                                   "use Illuminate\\Database\\Migrations\\Migration;\r\n" +
                                   "use Illuminate\\Database\\Schema\\Blueprint;\r\n" +
                                   "use Illuminate\\Support\\Facades\\Schema;\r\n" +
                                   "\r\n" +
                                   "class Create" + moduleName + "Table extends Migration\r\n" +
                                   "{\r\n" +
                                   "    /**\r\n" +
                                   "     * Run the migrations.\r\n" +
                                   "     *\r\n" +
                                   "     * @return void\r\n" +
                                   "     */\r\n" +
                                   "    public function up()\r\n    {\r\n" +
                                   "        Schema::create('" + Helper.MakeSnakelike(moduleName) + "', function (Blueprint $table) {\r\n" +
                                   "            $table->id();\r\n" +
                                   "            $table->bigInteger('" + Helper.MakeSnakelike(name) + "_id')->index('" + Helper.MakeAbbreviation(name) + "_index')->comment('" + description + " ID');\r\n" +
                                   "            $table->bigInteger('" + Helper.MakeSnakelike(aimName) + "_id')->index('" + Helper.MakeAbbreviation(aimName) + "_index')->comment('" + aimDescription + " ID');\r\n" +
                                   "            $table->timestamps();\r\n" +
                                   "            $table->softDeletes();\r\n" +
                                   "        });\r\n" +
                                   "    }\r\n" +
                                   "\r\n" +
                                   "    /**\r\n" +
                                   "     * Reverse the migrations.\r\n" +
                                   "     *\r\n" +
                                   "     * @return void\r\n" +
                                   "     */\r\n" +
                                   "    public function down()\r\n    {\r\n" +
                                   "        Schema::dropIfExists('" + Helper.MakeSnakelike(moduleName) + "');\r\n" +
                                   "    }\r\n" +
                                   "}\r\n";
            // The file name is built from the same date-and-counter prefix as the other
            // migrations. The counter is then advanced, so several of these tables written in one
            // run get distinct names in a fixed order.
            FileHelper.CreateNewFile(projectSrc + "\\database\\migrations\\" + DateTime.Today.ToString("yyyy_MM_dd_") + $"{_localSecond:D6}_create_" + Helper.MakeSnakelike(moduleName) + "_table.php", contentString);

            _localSecond++;
        }

        /// <summary>
        /// Only BelongsTo yields a column: an indexed bigInteger foreign key that defaults to 0 and
        /// is named after the snake-cased target module plus "_id". This function does not check
        /// build status, so the callers decide which relations reach it.
        /// </summary>
        private static string GetMigrationRelationString(RelationObject relationObject)
        {
            switch (relationObject.type)
            {
                case Relation.TypeEnum.BelongsTo:
                    return "\r\n            $table->bigInteger('" + Helper.MakeSnakelike(relationObject.aimModuleObject.name) + "_id')->index()->default(0)->comment('" + relationObject.aimModuleObject.description + " ID');";
            }
            return "";
        }

        /// <summary>
        /// Turns one field into one or more column definitions. The type is passed separately from
        /// the field object but comes from fo.type at every call site. Types without a case produce
        /// nothing.
        /// </summary>
        private static string GetMigrationFieldString(Field.TypeEnum typeEnum, FieldObject fieldObject, ModuleObject moduleObject)
        {
            switch (typeEnum)
            {
                case Field.TypeEnum.Integer:
                    return "\r\n            $table->integer('" + fieldObject.name + "')->default(0)->comment('" + fieldObject.description + "');";
                case Field.TypeEnum.IntegerIndex:
                    return "\r\n            $table->integer('" + fieldObject.name + "')->default(0)->index()->comment('" + fieldObject.description + "');";
                case Field.TypeEnum.String:
                    return "\r\n            $table->string('" + fieldObject.name + "')->default('')->comment('" + fieldObject.description + "');";
                case Field.TypeEnum.StringIndex:
                    return "\r\n            $table->string('" + fieldObject.name + "')->default('')->index()->comment('" + fieldObject.description + "');";
                case Field.TypeEnum.TinyInteger:
                    // The default value refers to a class constant on the model. For a field named
                    // "status" on module "Order", the default becomes Order::STATUS_CODE_NORMAL.
                    // This is why both migration headers import the model class.
                    return "\r\n            $table->tinyInteger('" + fieldObject.name + "')->default(" + moduleObject.name + "::" + fieldObject.name.ToUpper() + "_CODE_NORMAL)->index()->comment('" + fieldObject.description + "');";
                case Field.TypeEnum.Text:
                    return "\r\n            $table->text('" + fieldObject.name + "')->nullable()->comment('" + fieldObject.description + "');";
                case Field.TypeEnum.Storage:
                    // A Storage field produces two columns, the name with "_id" and the name with
                    // "_format". This is the same pair the factory fills and that the drop list
                    // removes.
                    return "\r\n            $table->bigInteger('" + fieldObject.name + "_id')->default(0)->comment('" + fieldObject.description + "');\r\n" +
                           "            $table->string('" + fieldObject.name + "_format')->nullable()->comment('" + fieldObject.description + " 格式');";
                case Field.TypeEnum.Decimal:
                    return "\r\n            $table->decimal('" + fieldObject.name + "', 20, 8)->default(0)->comment('" + fieldObject.description + "');";
                case Field.TypeEnum.Datetime:
                    return "\r\n            $table->timestamp('" + fieldObject.name + "')->nullable()->comment('" + fieldObject.description + "');";
                // Array becomes a JSON column, and Primary becomes an id column under the field's
                // own name.
                case Field.TypeEnum.Array:
                    return "\r\n            $table->json('" + fieldObject.name + "')->default('{}')->comment('" + fieldObject.description + "');";
                case Field.TypeEnum.Primary:
                    return "\r\n            $table->id('" + fieldObject.name + "')->comment('" + fieldObject.description + "');";
                // Timestamps and SoftDelete ignore the field name and use Laravel's standard
                // helpers.
                case Field.TypeEnum.Timestamps:
                    return "\r\n            $table->timestamps();";
                case Field.TypeEnum.SoftDelete:
                    return "\r\n            $table->softDeletes();";
            }
            return "";
        }

        /// <summary>
        /// Lists the column names that each unbuilt field creates, for the dropColumn call in an
        /// incremental migration's down method. It expands the multi-column types the same way
        /// GetMigrationFieldString does, so a rollback removes the same columns that up added.
        /// </summary>
        private static List<string> GetMigrationFieldNameList(List<FieldObject> fieldObjects)
        {
            List<string> fnList = new List<string>();
            fieldObjects.ForEach(fieldObject =>
            {
                if (fieldObject.build == Field.BuildEnum.UnBuild)
                {
                    switch (fieldObject.type)
                    {
                        case Field.TypeEnum.Integer:
                            fnList.Add(fieldObject.name);
                            break;
                        case Field.TypeEnum.IntegerIndex:
                            fnList.Add(fieldObject.name);
                            break;
                        case Field.TypeEnum.String:
                            fnList.Add(fieldObject.name);
                            break;
                        case Field.TypeEnum.StringIndex:
                            fnList.Add(fieldObject.name);
                            break;
                        case Field.TypeEnum.TinyInteger:
                            fnList.Add(fieldObject.name);
                            break;
                        case Field.TypeEnum.Text:
                            fnList.Add(fieldObject.name);
                            break;
                        // Storage contributes both of its columns, so that dropping it leaves no
                        // orphaned format column behind.
                        case Field.TypeEnum.Storage:
                            fnList.Add(fieldObject.name + "_id");
                            fnList.Add(fieldObject.name + "_format");
                            break;
                        case Field.TypeEnum.Decimal:
                            fnList.Add(fieldObject.name);
                            break;
                        case Field.TypeEnum.Datetime:
                            fnList.Add(fieldObject.name);
                            break;
                        case Field.TypeEnum.Array:
                            fnList.Add(fieldObject.name);
                            break;
                        case Field.TypeEnum.Primary:
                            fnList.Add(fieldObject.name);
                            break;
                        // Timestamps and SoftDelete list Laravel's fixed column names, not the
                        // field's own name.
                        case Field.TypeEnum.Timestamps:
                            fnList.Add("created_at");
                            fnList.Add("updated_at");
                            break;
                        case Field.TypeEnum.SoftDelete:
                            fnList.Add("deleted_at");
                            break;
                    }
                }
            });

            return fnList;
        }
    }
}
