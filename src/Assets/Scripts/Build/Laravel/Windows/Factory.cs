/*
 * Generates the PHP model-factory class for one module and writes it to the project's factories
 * folder. Build picks one of two paths: a full build writes a complete new file, and an
 * incremental build inserts only the new array entries into the existing file. Both paths build
 * the entries the same way, from the module's relations (only when real relations are enabled) and
 * then its fields. An incremental build finds its insertion point through a marker line that only
 * the full build writes, so the module must have been fully built once before any increment can
 * succeed.
 */
using System.Collections.Generic;
using Build.OS.Windows;
using Models;

namespace Build.Laravel.Windows
{
    using Helper = global::Build.Helper;

    public static class Factory
    {
        /// <summary>
        /// Takes the full path when the caller asks for it or when the module itself has never been
        /// built, because an unbuilt module has no factory file yet. Every other case takes the
        /// incremental path, which edits the existing file.
        /// </summary>
        public static void Build(ModuleCollection moduleCollection, Setting setting, bool fullBuild, string projectSrc)
        {
            if (fullBuild || moduleCollection.moduleObject.build == Module.BuildEnum.UnBuild)
            {
                FullBuild(moduleCollection, setting, projectSrc);
            }
            else
            {
                IncrementBuild(moduleCollection, setting, projectSrc);
            }
        }
        
        /// <summary>
        /// Assembles the whole class text in order: the header with the model import and $model
        /// binding, then the relation entries, then the field entries, then the marker and the
        /// closing brackets. Only relations and fields still marked UnBuild produce entries,
        /// because the helpers return an empty string for anything else.
        /// </summary>
        private static void FullBuild(ModuleCollection moduleCollection, Setting setting, string projectSrc)
        {
            string factoryContent = "<?php\r\n" +
                                    "\r\n" +
                                    "namespace Database\\Factories;\r\n" +
                                    "\r\n" +
                                    $"use App\\Models\\{moduleCollection.moduleObject.name};\r\n" +
                                    "use Illuminate\\Database\\Eloquent\\Factories\\Factory;\r\n" +
                                    "\r\n" +
                                    $"class {moduleCollection.moduleObject.name}Factory extends Factory\r\n" +
                                    "{\r\n" +
                                    "    /**\r\n" +
                                    "     * The name of the factory's corresponding model.\r\n" +
                                    "     *\r\n" +
                                    "     * @var string\r\n" +
                                    "     */\r\n" +
                                    $"    protected $model = {moduleCollection.moduleObject.name}::class;\r\n" +
                                    "\r\n" +
                                    "    /**\r\n" +
                                    "     * Define the model's default state.\r\n" +
                                    "     *\r\n" +
                                    "     * @return array\r\n" +
                                    "     */\r\n" +
                                    "    public function definition(): array\r\n" +
                                    "    {\r\n" +
                                    "        return [";
            
            // Relation entries are emitted only in the RealRelation mode, so other relation modes
            // produce factory arrays with field entries only.
            if (setting.moduleRelationType == Setting.ModuleRelationTypeEnum.RealRelation)
            {
                moduleCollection.relationObjects.ForEach(ro =>
                {
                    factoryContent += GetRelationString(ro);
                });
            }

            moduleCollection.fieldObjects.ForEach(fo =>
            {
                factoryContent += GetFieldString(fo);
            });
            
            // This marker must stay byte-for-byte identical to the tagString in IncrementBuild. It
            // sits after the last array entry and before the closing "];", which is where later
            // incremental builds put their new entries.
            factoryContent +=
                "\r\n//<------ databaseSeeder↑";
            factoryContent += "\r\n" +
                              "        ];\r\n" +
                              "    }\r\n" +
                              "}\r\n";
            
            // Writes the file at the path from GetFilePath, the same path IncrementBuild later
            // edits.
            FileHelper.CreateNewFile(GetFilePath(projectSrc, moduleCollection), factoryContent);
        }
        
        /// <summary>
        /// Builds only the new entries, using the same relation-then-field order and the same
        /// UnBuild filtering as FullBuild. It hands them to FileHelper with the marker line as the
        /// anchor, so the existing file is edited in place rather than rewritten. If nothing is
        /// unbuilt, the inserted content is an empty string.
        /// </summary>
        private static void IncrementBuild(ModuleCollection moduleCollection, Setting setting, string projectSrc)
        {
            string rfs = "";
            if (setting.moduleRelationType == Setting.ModuleRelationTypeEnum.RealRelation)
            {
                moduleCollection.relationObjects.ForEach(ro =>
                {
                    rfs += GetRelationString(ro);
                });
            }
            moduleCollection.fieldObjects.ForEach(fo =>
            {
                rfs += GetFieldString(fo);
            });
            FileInsertContent fic = new FileInsertContent
            {
                insertContent = rfs,
                tagString = "\r\n//<------ databaseSeeder↑"
            }; 
            FileHelper.InsertContentToFile(GetFilePath(projectSrc, moduleCollection), new List<FileInsertContent> { fic });
        }
        
        /// <summary>
        /// Only an unbuilt BelongsTo relation produces an entry. That entry is a foreign-key column
        /// (the target module name in snake case, plus "_id") whose value is a closure that creates
        /// a target model through its own factory and returns its id. Every other type or status
        /// yields an empty string.
        /// </summary>
        private static string GetRelationString(RelationObject relationObject)
        {
            if (relationObject.build == Relation.BuildEnum.UnBuild)
            {
                switch (relationObject.type)
                {
                    case Relation.TypeEnum.BelongsTo:
                        return "\r\n            '" + Helper.MakeSnakelike(relationObject.aimModuleObject.name) + "_id' => function () {\r\n" +
                               "                return \\App\\Models\\" + relationObject.aimModuleObject.name + "::factory()->create()->id;\r\n            },";
                }
            }
            return "";
        }
        
        /// <summary>
        /// Maps each unbuilt field type to a fake-value expression. Types without a case here, and
        /// fields that are already built, add nothing to the array.
        /// </summary>
        private static string GetFieldString(FieldObject fo)
        {
            if (fo.build == Field.BuildEnum.UnBuild)
            {
                switch (fo.type)
                {
                    case Field.TypeEnum.Integer:
                        return "\r\n            '" + fo.name + "' => rand(1, 999),";
                    case Field.TypeEnum.IntegerIndex:
                        return "\r\n            '" + fo.name + "' => rand(1, 50),";
                    case Field.TypeEnum.String:
                        return "\r\n            '" + fo.name + "' => $this->faker->text(16),";
                    case Field.TypeEnum.StringIndex:
                        return "\r\n            '" + fo.name + "' => rand(13200000000, 19999999999),";
                    case Field.TypeEnum.TinyInteger:
                        return "\r\n            '" + fo.name + "' => 1,";
                    case Field.TypeEnum.Text:
                        return "\r\n            '" + fo.name + "' => $this->faker->sentence(),";
                    // A Storage field produces two keys, the name with "_id" and the name with
                    // "_format". These match the two columns the migration creates for this type.
                    case Field.TypeEnum.Storage:
                        return "\r\n            '" + fo.name + "_id' => rand(1, 50),\r\n            '" + fo.name + "_format' => 'png',";
                    case Field.TypeEnum.Decimal:
                        return "\r\n            '" + fo.name + "' => rand(1, 50),";
                    case Field.TypeEnum.Datetime:
                        return "\r\n            '" + fo.name + "' => $this->faker->dateTime(),";
                    // Timestamps ignores the field's own name and always fills both standard
                    // timestamp columns.
                    case Field.TypeEnum.Timestamps:
                        return "\r\n            'created_at' => $this->faker->dateTime(),\r\n            'updated_at' => $this->faker->dateTime(),";
                }
            }
            return "";
        }

        /// <summary>
        /// The file name is the module name followed by "Factory.php", which matches the class name
        /// written by FullBuild.
        /// </summary>
        private static string GetFilePath(string projectSrc, ModuleCollection moduleCollection)
        {
            return projectSrc + "\\database\\factories\\" + moduleCollection.moduleObject.name + "Factory.php";
        }
    }
}
