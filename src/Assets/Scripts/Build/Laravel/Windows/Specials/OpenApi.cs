/*
 * Generates Swagger 2.0-style YAML for one module and splices it into docs\project_api.yaml under
 * the project root. The YAML uses definitions, parameters and formData. Build assembles four
 * strings: a tag entry, the CRUD paths, reusable tiny-integer parameters, and the module's schema
 * definitions. It passes them to FileHelper.InsertContentToFile, keyed by marker comments that
 * must already be in the YAML file. GetPaths chains five per-operation builders. Every field loop
 * branches on Field.TypeEnum, taking schema types from GetFieldType and random example values from
 * GetFieldExample. Generated names point at each other through $ref, so each name must be built
 * the same way wherever it appears.
 */
using System.Collections.Generic;
using Models;
using Build.OS.Windows;

namespace Build.Laravel.Windows
{
    using Helper = global::Build.Helper;

    /// <summary>
    /// Holds no state. Each call works only from the module collection passed in, so modules can be
    /// processed one after another against the same YAML file.
    /// </summary>
    public static class OpenApi
    {
        /// <summary>
        /// Each section string is a run of entries that begin with a newline and then the
        /// indentation their YAML level needs. Two spaces marks a top-level key under tags,
        /// parameters or definitions, and deeper levels add more. So the pieces can be concatenated
        /// and inserted without any extra separator.
        /// </summary>
        public static void Build(ModuleCollection moduleCollection, string projectSrc)
        {
            // tags
            string tagsString = "\n  - name: " + moduleCollection.moduleObject.name + "\n    description: " + moduleCollection.moduleObject.description;

            // paths
            string pathsString = GetPaths(moduleCollection);

            // parameters
            string parametersString = "";
            // Each tiny-integer field gets a shared formData parameter keyed by module name plus
            // Helper.MakeBigHump(field name). GetPathsStore and GetPathsUpdate point to it as
            // "#/parameters/<same key>", so the key text must match in all three places. The
            // description is a YAML block scalar (|) that lists codes 1 and 9 under the module and
            // field description.
            moduleCollection.fieldObjects.ForEach(fo =>
            {
                // tinyInteger
                if (fo.type == Field.TypeEnum.TinyInteger)
                {
                    parametersString += "\n  " +
                                        moduleCollection.moduleObject.name +
                                        Helper.MakeBigHump(fo.name) + ":\n" +
                                        "    name: " + fo.name + "\n" +
                                        "    in: formData\n" +
                                        "    type: integer\n" +
                                        "    description: |\n" +
                                        "      " + moduleCollection.moduleObject.description + fo.description + "\n" +
                                        "      - 1: 正常\n" +
                                        "      - 9: 取消";
                }
            });

            // definitions
            string definitionsString = "\n  " +
                                       moduleCollection.moduleObject.name + ":\n" +
                                       "    description: " + moduleCollection.moduleObject.description + "\n" +
                                       "    type: object\n" +
                                       "    properties:";

            // definitions relation
            moduleCollection.relationObjects.ForEach(ro =>
            {
                // HasMany, BelongsToMany and HasManyThrough relations become arrays of the target
                // definition, and every other relation type becomes a single $ref. The two spaces
                // after "items:\n" add to the eight-space indent of the $ref line. That gives ten
                // spaces, which puts $ref under items rather than beside it.
                bool many = ro.type == Relation.TypeEnum.HasMany || ro.type == Relation.TypeEnum.BelongsToMany || ro.type == Relation.TypeEnum.HasManyThrough;
                definitionsString += "\n      " + GetRelationName(ro.type, ro.aimModuleObject.name) + ":\n" +
                                     (many ? "        type: array\n        items:\n  " : "") +
                                     "        $ref: \"#/definitions/" + ro.aimModuleObject.name + "\"";
            });

            // definitions fields
            moduleCollection.fieldObjects.ForEach(fo =>
            {
                // Builds the properties map of the module definition. These lines use six-space
                // keys and eight-space attributes, so they must stay inside the properties block
                // opened above.
                switch (fo.type)
                {
                    case Field.TypeEnum.Storage:
                        // A storage field produces two properties: the field itself, typed by
                        // GetFieldType (string), and a companion <name>_format string property.
                        definitionsString += "\n      " + fo.name + ":\n" +
                                             "        description: " + fo.description + "\n" +
                                             "        type: " + GetFieldType(fo.type) + "\n" +
                                             "      " + fo.name + "_format:\n" +
                                             "        description: " + fo.description + " 格式\n" +
                                             "        type: string\n";
                        break;
                    case Field.TypeEnum.Timestamps:
                        // The field's own name is not used here. A timestamps field always expands
                        // to the fixed created_at and updated_at string properties.
                        definitionsString +=
                            "\n      created_at:\n        description: 创建日期\n        type: string\n      updated_at:\n        description: 更新日期\n        type: string"
                            ;
                        break;
                    case Field.TypeEnum.TinyInteger:
                        // Points to the enum definition that the next loop appends. The key
                        // "<Module><BigHump field>Enum" has to be built the same way in both
                        // places.
                        definitionsString += "\n      " + fo.name + ":\n" +
                                             "        $ref: \"#/definitions/" + moduleCollection.moduleObject.name + Helper.MakeBigHump(fo.name) + "Enum\"";
                        break;
                    // Soft-delete columns get no property in the schema.
                    case Field.TypeEnum.SoftDelete: break;
                    default:
                        // Every other type becomes a plain property with its description and the
                        // schema type from GetFieldType.
                        definitionsString += "\n      " + fo.name + ":\n" +
                                             "        description: " + fo.description + "\n" +
                                             "        type: " + GetFieldType(fo.type);
                        break;
                }
            });

            // definitions enum
            moduleCollection.fieldObjects.ForEach(fo =>
            {
                // tinyInteger
                if (fo.type == Field.TypeEnum.TinyInteger)
                {
                    // The enum definitions are added after the properties loop has finished. They
                    // are top-level definitions (two-space indent), and appending one earlier
                    // would cut off the module's properties map partway through. Here the codes
                    // are 1 and 9 again, but the label for 9 differs from the one in the parameter
                    // description at the top.
                    definitionsString += "\n  " +
                                        moduleCollection.moduleObject.name +
                                        Helper.MakeBigHump(fo.name) + "Enum:\n" +
                                        "    description: |\n" +
                                        "      " + moduleCollection.moduleObject.description + fo.description + "\n" +
                                        "      - 1: 正常\n" +
                                        "      - 9: 关闭\n" +
                                        "    type: integer";
                }
            });

            // 写入
            string yamlFileName = projectSrc + @"\docs\project_api.yaml";
            // Each entry pairs a section string with the exact marker text it belongs to in
            // project_api.yaml. If a marker is renamed on either side, the match fails.
            List<FileInsertContent> fileInsertContents = new List<FileInsertContent>();
            fileInsertContents.Add(new FileInsertContent { tagString = "#<------ tags↑", insertContent = tagsString });
            fileInsertContents.Add(new FileInsertContent { tagString = "#<------ paths↑", insertContent = pathsString });
            fileInsertContents.Add(new FileInsertContent { tagString = "#<------ parameters↑", insertContent = parametersString });
            fileInsertContents.Add(new FileInsertContent { tagString = "#<------ definitions↑", insertContent = definitionsString });
            FileHelper.InsertContentToFile(yamlFileName, fileInsertContents);
        }

        /// <summary>
        /// The order of the five builders is fixed by the YAML layout. Index writes the collection
        /// path key and Store adds only "post:" beneath it. Show writes the "/{id}" path key, and
        /// Update and Destroy add "put:" and "delete:" beneath that. Reordering them would attach
        /// operations to the wrong path.
        /// </summary>
        private static string GetPaths(ModuleCollection moduleCollection)
        {
            return GetPathsIndex(moduleCollection) +
                   GetPathsStore(moduleCollection) +
                   GetPathsShow(moduleCollection) +
                   GetPathsUpdate(moduleCollection) +
                   GetPathsDestroy(moduleCollection);
        }

        /// <summary>
        /// The path key is the plural snake-case module name from the Helper functions. It opens
        /// the list endpoint, and the response refers to the module definition plus the shared
        /// Links and Meta definitions, which must already exist in the YAML file.
        /// </summary>
        private static string GetPathsIndex(ModuleCollection moduleCollection)
        {
            string pathsIndexString = "\n  /" + Helper.MakePlural(Helper.MakeSnakelike(moduleCollection.moduleObject.name)) + ":\n" +
                                      "    get:\n" +
                                      "      tags:\n" +
                                      "        - " + moduleCollection.moduleObject.name + "\n" +
                                      "      summary: 获取" + moduleCollection.moduleObject.description + "列表\n" +
                                      "      description: 获取" + moduleCollection.moduleObject.description + "列表\n" +
                                      "      parameters:\n" +
                                      "        - $ref: '#/parameters/Accept'\n" +
                                      "        - $ref: '#/parameters/Authorization'\n" +
                                      "      responses:\n" +
                                      "        200:\n" +
                                      "          description: 请求成功后返回的信息\n" +
                                      "          schema:\n" +
                                      "            type: object\n" +
                                      "            properties:\n" +
                                      "              data:\n" +
                                      "                $ref: \"#/definitions/" + moduleCollection.moduleObject.name + "\"\n" +
                                      "              links:\n" +
                                      "                $ref: \"#/definitions/Links\"\n" +
                                      "              meta:\n" +
                                      "                $ref: \"#/definitions/Meta\"\n" +
                                      "            example:\n" +
                                      "              data:";

            // The example data is a YAML list. The Primary field opens the item with "- ", and
            // every other field is indented two more spaces so it belongs to that same item. The
            // example is therefore one well-formed item only when the Primary field comes before
            // the others in fieldObjects. Storage fields get a URL with a random number and a
            // fixed png format.
            moduleCollection.fieldObjects.ForEach(fo =>
            {
                switch (fo.type)
                {
                    case Field.TypeEnum.Storage:
                        pathsIndexString += "\n" +
                                            "                  " + fo.name + ": http://hangzhou.oss.aliyun.com/" + Helper.RandomNumber() + "\n" +
                                            "                  " + fo.name + "_format: png";
                        break;
                    case Field.TypeEnum.Timestamps:
                        pathsIndexString += "\n" +
                                            "                  created_at: " + GetFieldExample(fo.type) + "\n" +
                                            "                  updated_at: " + GetFieldExample(fo.type);
                        break;
                    case Field.TypeEnum.Primary:
                        pathsIndexString += "\n" +
                                            "                - " + fo.name + ": " + GetFieldExample(fo.type);
                        break;
                    case Field.TypeEnum.SoftDelete: break;
                    default:
                        pathsIndexString += "\n" +
                                            "                  " + fo.name + ": " + GetFieldExample(fo.type);
                        break;
                }
            });

            return pathsIndexString;
        }

        /// <summary>
        /// Has no path key of its own. It starts directly with the four-space "post:" operation, so
        /// it is valid only right after GetPathsIndex.
        /// </summary>
        private static string GetPathsStore(ModuleCollection moduleCollection)
        {
            string pathsStoreString = "\n" +
                                      "    post:\n" +
                                      "      tags:\n" +
                                      "        - " + moduleCollection.moduleObject.name + "\n" +
                                      "      summary: 创建" + moduleCollection.moduleObject.description + "\n" +
                                      "      description: 创建" + moduleCollection.moduleObject.description + "\n" +
                                      "      parameters:\n" +
                                      "        - $ref: '#/parameters/Accept'\n" +
                                      "        - $ref: '#/parameters/Authorization'";

            // Builds the request parameters. A storage field is sent as an integer <name>_id plus
            // a string <name>_format. Tiny-integer fields reuse the shared parameter through $ref.
            // Primary, Timestamps and SoftDelete fields are left out of the request but still
            // appear in the response example.
            moduleCollection.fieldObjects.ForEach(fo =>
            {
                switch (fo.type)
                {
                    case Field.TypeEnum.Storage:
                        pathsStoreString += "\n" +
                                            "        - name: " + fo.name + "_id\n" +
                                            "          in: formData\n" +
                                            "          type: integer\n" +
                                            "          description: " + fo.description + "\n" +
                                            "        - name: " + fo.name + "_format\n" +
                                            "          in: formData\n" +
                                            "          type: string\n" +
                                            "          description: " + fo.description + " 格式";
                        break;
                    case Field.TypeEnum.TinyInteger:
                        pathsStoreString += "\n" +
                                            "        - $ref: \"#/parameters/" + moduleCollection.moduleObject.name + Helper.MakeBigHump(fo.name) + "\"";
                        break;
                    case Field.TypeEnum.Primary: break;
                    case Field.TypeEnum.Timestamps: break;
                    case Field.TypeEnum.SoftDelete: break;
                    default:
                        pathsStoreString += "\n" +
                                            "        - name: " + fo.name + "\n" +
                                            "          in: formData\n" +
                                            "          type: " + GetFieldType(fo.type) + "\n" +
                                            "          description: " + fo.description;
                        break;
                }
            });

            // The example is written as a flat map at a fourteen-space indent, so its keys sit
            // directly under example and not under a data key.
            pathsStoreString += "\n" +
                                "      responses:\n" +
                                "        200:\n" +
                                "          description: 请求成功后返回的信息\n" +
                                "          schema:\n" +
                                "            type: object\n" +
                                "            properties:\n" +
                                "              data:\n" +
                                "                $ref: \"#/definitions/" + moduleCollection.moduleObject.name + "\"\n" +
                                "            example:";

            // Same per-type example rules as the list endpoint, without the list marker. Each
            // field type yields one or two example keys.
            moduleCollection.fieldObjects.ForEach(fo =>
            {
                switch (fo.type)
                {
                    case Field.TypeEnum.Storage:
                        pathsStoreString += "\n              " + fo.name + ": http://hangzhou.oss.aliyun.com/" + Helper.RandomNumber() + "\n" +
                                            "              " + fo.name + "_format: png";
                        break;
                    case Field.TypeEnum.Timestamps:
                        pathsStoreString += "\n              created_at: " + GetFieldExample(fo.type) + "\n" + "              updated_at: " + GetFieldExample(fo.type);
                        break;
                    case Field.TypeEnum.Primary:
                        pathsStoreString += "\n              " + fo.name + ": " + GetFieldExample(fo.type);
                        break;
                    case Field.TypeEnum.SoftDelete: break;
                    default:
                        pathsStoreString += "\n              " + fo.name + ": " + GetFieldExample(fo.type);
                        break;
                }
            });

            return pathsStoreString;
        }

        /// <summary>
        /// Opens the "/{plural}/{id}" path with a path-level id parameter (integer, required).
        /// Swagger applies that parameter to the get written here and to the put and delete that
        /// GetPaths appends after it.
        /// </summary>
        private static string GetPathsShow(ModuleCollection moduleCollection)
        {
            string pathsShowString = "\n  /" + Helper.MakePlural(Helper.MakeSnakelike(moduleCollection.moduleObject.name)) + "/{id}:\n" +
                                     "    parameters:\n" +
                                     "      - name: id\n" +
                                     "        in: path\n" +
                                     "        type: integer\n" +
                                     "        required: true\n" +
                                     "    get:\n" +
                                     "      tags:\n" +
                                     "        - " + moduleCollection.moduleObject.name + "\n" +
                                     "      summary: 获取" + moduleCollection.moduleObject.description + "数据\n" +
                                     "      description: 获取" + moduleCollection.moduleObject.description + "数据\n" +
                                     "      parameters:\n" +
                                     "        - $ref: '#/parameters/Accept'\n" +
                                     "        - $ref: '#/parameters/Authorization'\n" +
                                     "      responses:\n" +
                                     "        200:\n" +
                                     "          description: 请求成功后返回的信息\n" +
                                     "          schema:\n" +
                                     "            type: object\n" +
                                     "            properties:\n" +
                                     "              data:\n" +
                                     "                $ref: \"#/definitions/" + moduleCollection.moduleObject.name + "\"\n" +
                                     "            example:";

            // Builds the single-record example. Each field contributes the same keys and random
            // values as in the store response.
            moduleCollection.fieldObjects.ForEach(fo =>
            {
                switch (fo.type)
                {
                    case Field.TypeEnum.Storage:
                        pathsShowString += "\n" +
                                            "              " + fo.name + ": http://hangzhou.oss.aliyun.com/" + Helper.RandomNumber() + "\n" +
                                            "              " + fo.name + "_format: png";
                        break;
                    case Field.TypeEnum.Timestamps:
                        pathsShowString += "\n" +
                                            "              created_at: " + GetFieldExample(fo.type) + "\n" +
                                            "              updated_at: " + GetFieldExample(fo.type);
                        break;
                    case Field.TypeEnum.Primary:
                        pathsShowString += "\n" +
                                            "              " + fo.name + ": " + GetFieldExample(fo.type);
                        break;
                    case Field.TypeEnum.SoftDelete: break;
                    default:
                        pathsShowString += "\n" +
                                            "              " + fo.name + ": " + GetFieldExample(fo.type);
                        break;
                }
            });

            return pathsShowString;
        }

        /// <summary>
        /// Mirrors GetPathsStore except for the put verb and the summary text. It must directly
        /// follow GetPathsShow so that it falls under the {id} path.
        /// </summary>
        private static string GetPathsUpdate(ModuleCollection moduleCollection)
        {
            string pathsUpdateString = "\n" +
                                      "    put:\n" +
                                      "      tags:\n" +
                                      "        - " + moduleCollection.moduleObject.name + "\n" +
                                      "      summary: 修改" + moduleCollection.moduleObject.description + "\n" +
                                      "      description: 修改" + moduleCollection.moduleObject.description + "\n" +
                                      "      parameters:\n" +
                                      "        - $ref: '#/parameters/Accept'\n" +
                                      "        - $ref: '#/parameters/Authorization'";

            // Uses the same parameter rules as store, so the two parameter loops need to be
            // changed together.
            moduleCollection.fieldObjects.ForEach(fo =>
            {
                switch (fo.type)
                {
                    case Field.TypeEnum.Storage:
                        pathsUpdateString += "\n" +
                                            "        - name: " + fo.name + "_id\n" +
                                            "          in: formData\n" +
                                            "          type: integer\n" +
                                            "          description: " + fo.description + "\n" +
                                            "        - name: " + fo.name + "_format\n" +
                                            "          in: formData\n" +
                                            "          type: string\n" +
                                            "          description: " + fo.description + " 格式";
                        break;
                    case Field.TypeEnum.TinyInteger:
                        pathsUpdateString += "\n" +
                                            "        - $ref: \"#/parameters/" + moduleCollection.moduleObject.name + Helper.MakeBigHump(fo.name) + "\"";
                        break;
                    case Field.TypeEnum.Primary: break;
                    case Field.TypeEnum.Timestamps: break;
                    case Field.TypeEnum.SoftDelete: break;
                    default:
                        pathsUpdateString += "\n" +
                                            "        - name: " + fo.name + "\n" +
                                            "          in: formData\n" +
                                            "          type: " + GetFieldType(fo.type) + "\n" +
                                            "          description: " + fo.description;
                        break;
                }
            });

            pathsUpdateString += "\n" +
                                "      responses:\n" +
                                "        200:\n" +
                                "          description: 请求成功后返回的信息\n" +
                                "          schema:\n" +
                                "            type: object\n" +
                                "            properties:\n" +
                                "              data:\n" +
                                "                $ref: \"#/definitions/" + moduleCollection.moduleObject.name + "\"\n" +
                                "            example:";

            // Builds the update response example with the same key and value rules as the store
            // and show examples.
            moduleCollection.fieldObjects.ForEach(fo =>
            {
                switch (fo.type)
                {
                    case Field.TypeEnum.Storage:
                        pathsUpdateString += "\n              " + fo.name + ": http://hangzhou.oss.aliyun.com/" + Helper.RandomNumber() + "\n" +
                                            "              " + fo.name + "_format: png";
                        break;
                    case Field.TypeEnum.Timestamps:
                        pathsUpdateString += "\n              created_at: " + GetFieldExample(fo.type) + "\n" + "              updated_at: " + GetFieldExample(fo.type);
                        break;
                    case Field.TypeEnum.Primary:
                        pathsUpdateString += "\n              " + fo.name + ": " + GetFieldExample(fo.type);
                        break;
                    case Field.TypeEnum.SoftDelete: break;
                    default:
                        pathsUpdateString += "\n              " + fo.name + ": " + GetFieldExample(fo.type);
                        break;
                }
            });

            return pathsUpdateString;
        }

        /// <summary>
        /// The delete response has no per-field content. It refers to the Res and Mes definitions,
        /// which this class never generates, and its example values 0 and 1 are fixed literals.
        /// </summary>
        private static string GetPathsDestroy(ModuleCollection moduleCollection)
        {
            return "\n" +
                   "    delete:\n" +
                   "      tags:\n" +
                   "        - " + moduleCollection.moduleObject.name + "\n" +
                   "      summary: 删除" + moduleCollection.moduleObject.description + "\n" +
                   "      description: 删除" + moduleCollection.moduleObject.description + "\n" +
                   "      parameters:\n" +
                   "        - $ref: '#/parameters/Accept'\n" +
                   "        - $ref: '#/parameters/Authorization'\n" +
                   "      responses:\n" +
                   "        200:\n" +
                   "          description: 请求成功后返回的信息\n" +
                   "          schema:\n" +
                   "            type: object\n" +
                   "            properties:\n" +
                   "              res:\n" +
                   "                $ref: \"#/definitions/Res\"\n" +
                   "              mes:\n" +
                   "                $ref: \"#/definitions/Mes\"\n" +
                   "            example:\n" +
                   "              res: 0\n" +
                   "              mes: 1";
        }

        /// <summary>
        /// Returns a fresh random value on every call. The two Timestamps calls made by each caller
        /// therefore usually give created_at and updated_at different values. TinyInteger always
        /// returns "1", the first enum code. Datetime values use "yyyy-M-d HH:mm:ss", so month and
        /// day are not zero-padded. Array and any type not listed return "-".
        /// </summary>
        private static string GetFieldExample(Field.TypeEnum typeEnum)
        {
            switch (typeEnum)
            {
                case Field.TypeEnum.Integer: return Helper.RandomNumber().ToString();
                case Field.TypeEnum.IntegerIndex: return Helper.RandomNumber().ToString();
                case Field.TypeEnum.String: return Helper.RandomString(16);
                case Field.TypeEnum.StringIndex: return Helper.RandomString(5);
                case Field.TypeEnum.TinyInteger: return "1";
                case Field.TypeEnum.Text: return Helper.RandomString(36);
                case Field.TypeEnum.Decimal: return Helper.RandomNumber().ToString();
                case Field.TypeEnum.Datetime: return Helper.RandomDate().ToString("yyyy-M-d HH:mm:ss");
                case Field.TypeEnum.Array: return "-";
                case Field.TypeEnum.Primary: return Helper.RandomNumber().ToString();
                case Field.TypeEnum.Timestamps: return Helper.RandomDate().ToString("yyyy-M-d HH:mm:ss");
                default: return "-";
            }
        }

        /// <summary>
        /// Maps field types to Swagger primitive type names. The integer-like types give integer,
        /// Decimal gives number, Array gives array, and the text, date and storage types give
        /// string. Any other type gives "-".
        /// </summary>
        private static string GetFieldType(Field.TypeEnum typeEnum)
        {
            switch (typeEnum)
            {
                case Field.TypeEnum.Integer: return "integer";
                case Field.TypeEnum.IntegerIndex: return "integer";
                case Field.TypeEnum.String: return "string";
                case Field.TypeEnum.StringIndex: return "string";
                case Field.TypeEnum.TinyInteger: return "integer";
                case Field.TypeEnum.Text: return "string";
                case Field.TypeEnum.Storage: return "string";
                case Field.TypeEnum.Decimal: return "number";
                case Field.TypeEnum.Datetime: return "string";
                case Field.TypeEnum.Array: return "array";
                case Field.TypeEnum.Primary: return "integer";
                case Field.TypeEnum.Timestamps: return "string";
                default: return "-";
            }
        }

        /// <summary>
        /// To-one relations (BelongsTo, HasOne, HasOneThrough) are named with the singular
        /// snake-case form of the target module, and all other types with its plural. This matches
        /// the single-versus-array choice made in Build.
        /// </summary>
        private static string GetRelationName(Relation.TypeEnum typeEnum, string name)
        {
            switch (typeEnum)
            {
                case Relation.TypeEnum.BelongsTo: return Helper.MakeSnakelike(name);
                case Relation.TypeEnum.HasOne: return Helper.MakeSnakelike(name);
                case Relation.TypeEnum.HasOneThrough: return Helper.MakeSnakelike(name);
                default: return Helper.MakePlural(Helper.MakeSnakelike(name));
            }
        }
    }
}
