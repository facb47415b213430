/*
 * Generates the Laravel JSON resource PHP class for one module. It either writes the whole file or
 * adds only the relations and fields that are still unbuilt. Build chooses between the two paths.
 * FullBuild writes the class header, one array entry per relation, the entries for each field, and
 * then the closing text. IncrementBuild collects only entries whose build flag is UnBuild. It
 * passes them to FileHelper.InsertContentToFile, using as tag strings the two marker comments that
 * FullBuild writes after each block. Both paths build entries with GetRelationString and
 * GetFieldString, so an entry is the same text whichever path added it.
 */
using System.Collections.Generic;
using Models;
using Build.OS.Windows;
using UnityEngine;

/// <summary>
/// 构建 laravel 的 resource 类
/// </summary>
namespace Build.Laravel.Windows
{
    using Helper = global::Build.Helper;

    public static class Resource
    {
        /// <summary>
        /// 构建资源文件
        /// </summary>
        /// <param name="moduleCollection">模型集合</param>
        /// <param name="fullBuild">是否完全构建</param>
        /// <param name="projectSrc">项目目录</param>
        public static void Build(ModuleCollection moduleCollection, bool fullBuild, string projectSrc)
        {
            // A module whose own build flag is still UnBuild takes the full path even when
            // fullBuild is false. The incremental path only adds to the file that a full build has
            // written.
            switch (fullBuild || moduleCollection.moduleObject.build == Module.BuildEnum.UnBuild)
            {
                case true:
                    FullBuild(moduleCollection, projectSrc);
                    break;
                default:
                    IncrementBuild(moduleCollection, projectSrc);
                    break;
            }
        }

        /// <summary>
        /// 完全构建
        /// </summary>
        /// <param name="moduleCollection"></param>
        /// <param name="projectSrc"></param>
        private static void FullBuild(ModuleCollection moduleCollection, string projectSrc)
        {
            // The array literal is left open here so that relation and field entries can be
            // appended. All of this file's generated text uses \r\n line endings.
            string resourceContent = "<?php\r\n\r\n" +
                                    "namespace App\\Http\\Resources;\r\n\r\n" +
                                    "use App\\Models\\" + moduleCollection.moduleObject.name + ";\r\n\r\n" +
                                    "class " + moduleCollection.moduleObject.name + "Resource extends JsonResource\r\n" +
                                    "{\r\n" +
                                    "    /**\r\n" +
                                    "     * Transform the resource into an array.\r\n" +
                                    "     *\r\n" +
                                    "     * @param  \\Illuminate\\Http\\Request  $request\r\n" +
                                    "     * @return array\r\n" +
                                    "     */\r\n" +
                                    "    public function toArray($request): array\r\n" +
                                    "    {\r\n" +
                                    "        return [";

            // Every relation is written, whatever its build flag. Each returned entry starts with
            // its own \r\n and 12-space indent, so entries can be joined directly.
            moduleCollection.relationObjects.ForEach(ro =>
            {
                resourceContent += GetRelationString(ro.type, ro.aimModuleObject.name);
            });
            // This exact text, including its leading \r\n and indent, is the tagString that
            // IncrementBuild later passes for relations. The two must stay identical.
            resourceContent += "\r\n            //<------ relations↑";

            // Fields follow the relations marker. A field can add zero, one, two or four entries,
            // depending on its type.
            moduleCollection.fieldObjects.ForEach(fo =>
            {
                resourceContent += GetFieldString(fo.type, fo.name, moduleCollection.moduleObject.name);
            });
            // The mergeWhen block is written inside a PHP comment, so it has no effect in the
            // generated class. After it come the closing array, method and class.
            resourceContent += "\r\n            //<------ fields↑" +
                               "\r\n            /*$this->mergeWhen(Account::isPlatform(), [" +
                               "\r\n            ]),*/" +
                               "\r\n        ];" +
                               "\r\n    }" +
                               "\r\n}\r\n";
            FileHelper.CreateNewFile(GetFilePath(projectSrc, moduleCollection), resourceContent);
        }

        /// <summary>
        /// 增量构建
        /// </summary>
        /// <param name="moduleCollection"></param>
        /// <param name="projectSrc"></param>
        private static void IncrementBuild(ModuleCollection moduleCollection, string projectSrc)
        {
            // If no relation is UnBuild, relationString stays empty and is still passed as an
            // insert.
            string relationString = "";
            moduleCollection.relationObjects.ForEach(ro =>
            {
                if (ro.build == Relation.BuildEnum.UnBuild)
                {
                    relationString += GetRelationString(ro.type, ro.aimModuleObject.name);
                }
            });

            string fieldString = "";
            // Same filter for fields. A SoftDelete field adds nothing even when it is unbuilt,
            // because GetFieldString returns an empty string for it.
            moduleCollection.fieldObjects.ForEach(fo =>
            {
                if (fo.build == Field.BuildEnum.UnBuild)
                {
                    fieldString += GetFieldString(fo.type, fo.name, moduleCollection.moduleObject.name);
                }
            });

            string filePath = GetFilePath(projectSrc, moduleCollection);

            List<FileInsertContent> fileInsertContents = new List<FileInsertContent>();
            // Each tagString repeats, character for character, the marker text that FullBuild
            // wrote after that block.
            fileInsertContents.Add(new FileInsertContent() {insertContent = relationString, tagString = "\r\n            //<------ relations↑"});
            fileInsertContents.Add(new FileInsertContent() {insertContent = fieldString, tagString = "\r\n            //<------ fields↑"});
            FileHelper.InsertContentToFile(filePath, fileInsertContents);
        }

        /// <summary>
        /// 获取边界字符串
        /// </summary>
        /// <param name="typeEnum"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        private static string GetRelationString(Relation.TypeEnum typeEnum, string name)
        {
            // BelongsTo, HasOne and HasOneThrough give one nested resource, keyed and loaded by
            // MakeSnakelike(name). For a name N the value is new
            // NResource($this->whenLoaded(key)).
            switch (typeEnum)
            {
                case Relation.TypeEnum.BelongsTo:
                    return "\r\n            '" + Helper.MakeSnakelike(name) + "' => new " + name + "Resource($this->whenLoaded('" + Helper.MakeSnakelike(name) + "')),";
                case Relation.TypeEnum.HasOne:
                    return "\r\n            '" + Helper.MakeSnakelike(name) + "' => new " + name + "Resource($this->whenLoaded('" + Helper.MakeSnakelike(name) + "')),";
                case Relation.TypeEnum.HasOneThrough:
                    return "\r\n            '" + Helper.MakeSnakelike(name) + "' => new " + name + "Resource($this->whenLoaded('" + Helper.MakeSnakelike(name) + "')),";
                default:
                    // Every other relation type is treated as a collection: the key is the plural
                    // made snake-like, and the value uses NResource::collection. Here MakePlural
                    // runs before MakeSnakelike.
                    return "\r\n            '" + Helper.MakeSnakelike(Helper.MakePlural(name)) + "' => " + name + "Resource::collection($this->whenLoaded('" + Helper.MakeSnakelike(Helper.MakePlural(name)) + "')),";
            }
        }

        /// <summary>
        /// Returns the PHP array entries for one field, with name as both the output key and the
        /// model attribute, except for Timestamps.
        /// </summary>
        private static string GetFieldString(Field.TypeEnum typeEnum, string name, string moduleName)
        {
            switch (typeEnum)
            {
                // TinyInteger also emits a <name>_name label. The label is read from the model's
                // static get<MakeBigHump(name)>Name() array, indexed by the raw value.
                case Field.TypeEnum.TinyInteger:
                    return "\r\n            '" + name + "' => $this->" + name + "," +
                           "\r\n            '" + name + "_name' => " + moduleName + "::get" + Helper.MakeBigHump(name) + "Name()[$this->" + name + "],";
                // Storage also exposes the model's <name>_format attribute next to the raw value.
                case Field.TypeEnum.Storage:
                    return "\r\n            '" + name + "' => $this->" + name + "," +
                           "\r\n            '" + name + "_format' => $this->" + name + "_format,";
                // Timestamps ignores name and always emits created_at and updated_at. Each gets a
                // datetime string and a diffForHumans value, and both are '' when the attribute is
                // null.
                case Field.TypeEnum.Timestamps:
                    return "\r\n            'created_at' => $this->created_at ? $this->created_at->toDatetimeString() : ''," +
                           "\r\n            'created_at_diff' => $this->created_at ? $this->created_at->diffForHumans() : ''," +
                           "\r\n            'updated_at' => $this->updated_at ? $this->updated_at->toDatetimeString() : ''," +
                           "\r\n            'updated_at_diff' => $this->updated_at ? $this->updated_at->diffForHumans() : '',";
                // Datetime follows the same pattern as Timestamps, but for the named field and its
                // <name>_diff key.
                case Field.TypeEnum.Datetime:
                    return "\r\n            '" + name + "' => $this->" + name + " ? $this->" + name + "->toDatetimeString() : ''," +
                           "\r\n            '" + name + "_diff' => $this->" + name + " ? $this->" + name + "->diffForHumans() : '',";
                case Field.TypeEnum.Decimal:
                    // Decimal values are passed through format_decimal instead of being returned
                    // raw.
                    return "\r\n            '" + name + "'   => format_decimal($this->" + name + "),";
                case Field.TypeEnum.SoftDelete:
                    // SoftDelete adds no key to the resource.
                    return "";
                default:
                    // Any other type copies the attribute unchanged.
                    return "\r\n            '" + name + "' => $this->" + name + ",";
            }
        }

        /// <summary>
        /// 获取 资源文件 目录
        /// </summary>
        /// <returns></returns>
        private static string GetFilePath(string projectSrc, ModuleCollection moduleCollection)
        {
            // Builds a Windows-style path. For example, projectSrc C:\proj and module Order give
            // C:\proj\app\Http\Resources\OrderResource.php.
            return projectSrc + "\\app\\Http\\Resources\\" + moduleCollection.moduleObject.name + "Resource.php";
        }
    }
}
