/*
 * Produces a Laravel form-request class, App\Http\Requests\Api\<Module>Request, holding validation
 * rules and attribute labels for a module. Build chooses between regenerating the whole file and
 * inserting entries only for relations and fields not yet built. FullBuild writes marker comments
 * after the relation rules, the field rules and the attribute labels. IncrementBuild finds those
 * same markers, including the CRLF and indentation before each one, and inserts new text there.
 * The marker text in the two methods therefore has to match exactly. GetStoreFieldRule supplies
 * per-type rule expressions, and GetFilePath gives both paths the same target file.
 */
using System.Collections.Generic;
using Models;
using Build.OS.Windows;

namespace Build.Laravel.Windows
{
    using Helper = global::Build.Helper;

    public static class Request
    {
        /// <summary>
        /// Does a full build when forced or when the module is still UnBuild. Otherwise it takes
        /// the incremental path, which expects the file written by an earlier full build, markers
        /// included, to exist at GetFilePath.
        /// </summary>
        public static void Build(ModuleCollection moduleCollection, Setting setting, bool fullBuild, string projectSrc)
        {
            if (fullBuild || moduleCollection.moduleObject.build == Module.BuildEnum.UnBuild)
            {
                FullBuild(moduleCollection, projectSrc);
            }
            else
            {
                IncrementBuild(moduleCollection, projectSrc);
            }
        }

        /// <summary>
        /// The generated rules() method switches on the route's action method. store gets required
        /// relation keys plus per-field rules, show requires the id to exist, and every other
        /// action gets an empty rule set. All lines end with "\r\n", and the incremental markers
        /// depend on those endings.
        /// </summary>
        private static void FullBuild(ModuleCollection moduleCollection, string projectSrc)
        {
            string requestContent = "<?php\r\n" +
                                    "\r\n" +
                                    "namespace App\\Http\\Requests\\Api;\r\n" +
                                    "\r\n" +
                                    "use App\\Models\\" + moduleCollection.moduleObject.name + ";\r\n" +
                                    "use Illuminate\\Validation\\Rule;\r\n" +
                                    "\r\n" +
                                    "class " + moduleCollection.moduleObject.name + "Request extends FormRequest\r\n" +
                                    "{\r\n" +
                                    "    public function rules(): array\r\n" +
                                    "    {\r\n" +
                                    "\r\n" +
                                    "        // required\r\n" +
                                    "        switch (request()->route()->getActionMethod()) {\r\n" +
                                    "            case 'store':\r\n" +
                                    "                return [";

            // relations
            moduleCollection.relationObjects.ForEach(ro =>
            {
                // Each relation adds a required integer "<snake target>_id" rule, checked with
                // exists against the target's table name and its id column. For this table name
                // the helpers are applied as plural first, then snake case.
                requestContent += "\r\n" +
                                  "                    '" + Helper.MakeSnakelike(ro.aimModuleObject.name) + "_id' => ['required', 'integer', 'exists:" +
                                  Helper.MakeSnakelike(Helper.MakePlural(ro.aimModuleObject.name)) + ",id'],"
                    ;
            });
            // The relations marker that IncrementBuild looks for. Its indentation and the CRLF
            // before it must stay as they are.
            requestContent += "\r\n" +
                              "                    //<------ relations↑";

            // fields
            moduleCollection.fieldObjects.ForEach(fo =>
            {
                switch (fo.type)
                {
                    // The field's name is ignored. A timestamps field always yields optional
                    // nullable date rules for created_at and updated_at.
                    case Field.TypeEnum.Timestamps:
                        requestContent += "\r\n" +
                                          "                    'created_at' => 'sometimes|nullable|date',\r\n" +
                                          "                    'updated_at' => 'sometimes|nullable|date',"
                            ;
                        break;
                    case Field.TypeEnum.Storage:
                        // A storage field is validated as "<name>_id", which must exist in the id
                        // column of the resource_storages table.
                        requestContent += "\r\n" +
                                          "                    '" + fo.name + "_id' => 'sometimes|nullable|integer|exists:resource_storages,id',\r\n"
                            ;
                        break;
                    // Primary and soft-delete fields get no store rule.
                    case Field.TypeEnum.Primary: break;
                    case Field.TypeEnum.SoftDelete: break;
                    default:
                        // Every other type takes its rule expression from GetStoreFieldRule, and a
                        // trailing comma keeps the PHP array valid whatever comes next.
                        requestContent += "\r\n" +
                                          "                    '" + fo.name + "' => " + GetStoreFieldRule(fo.type, moduleCollection.moduleObject, fo) + ",";
                        break;
                }
            });

            // Closes the store rules with the fields marker. The show rule checks id against the
            // plural snake-case module table, with the helpers applied in the opposite order to
            // the relation rules. After that come a messages() placeholder and the opening of
            // attributes().
            requestContent += "\r\n" +
                              "                    //<------ fields↑\r\n" +
                              "                ];\r\n" +
                              "            case 'show':\r\n" +
                              "                return [\r\n" +
                              "                    'id' => 'required|integer|exists:" + Helper.MakePlural(Helper.MakeSnakelike(moduleCollection.moduleObject.name)) +
                              ",id',\r\n" +
                              "                ];\r\n" +
                              "            default:\r\n" +
                              "                return [];\r\n" +
                              "        }\r\n" +
                              "    }\r\n" +
                              "\r\n" +
                              "    public function messages(): array\r\n" +
                              "    {\r\n" +
                              "        return [\r\n" +
                              "            'example.demo' => '自定义返回信息示例',\r\n" +
                              "        ];\r\n" +
                              "    }\r\n" +
                              "\r\n" +
                              "    public function attributes(): array\r\n" +
                              "    {\r\n" +
                              "        return [";
            // Each relation key gets a label made from the target module's description followed by
            // " ID".
            moduleCollection.relationObjects.ForEach(ro =>
            {
                requestContent += "\r\n" +
                                  "            '" + Helper.MakeSnakelike(ro.aimModuleObject.name) + "_id' => '" + ro.aimModuleObject.description + " ID',";
            });
            // Unlike the rule list, the labels cover every field, Primary, Timestamps and
            // SoftDelete included, and each is keyed by the field's own name.
            moduleCollection.fieldObjects.ForEach(fo =>
            {
                requestContent += "\r\n" +
                                  "            '" + fo.name + "' => '" + fo.description + "',";
            });
            requestContent += "\r\n" +
                              "            //<------ attributes↑\r\n" +
                              "        ];\r\n" +
                              "    }\r\n" +
                              "}\r\n";

            FileHelper.CreateNewFile(GetFilePath(projectSrc, moduleCollection), requestContent);
        }

        /// <summary>
        /// Builds three insertion strings: relation rules (rs), field rules (fs) and attribute
        /// labels (ats). Each one contains only entries whose build state is UnBuild, in the same
        /// formats FullBuild uses. When nothing is new, all three stay empty.
        /// </summary>
        private static void IncrementBuild(ModuleCollection moduleCollection, string projectSrc)
        {
            string rs = "";
            moduleCollection.relationObjects.ForEach(ro =>
            {
                if (ro.build == Relation.BuildEnum.UnBuild)
                {
                    rs += "\r\n" +
                          "                    '" + Helper.MakeSnakelike(ro.aimModuleObject.name) + "_id' => ['required', 'integer', 'exists:" +
                          Helper.MakeSnakelike(Helper.MakePlural(ro.aimModuleObject.name)) + ",id'],";
                }
            });

            string fs = "";
            // Follows the same type switch as FullBuild, applied only to fields not yet built. A
            // change to the rule format there has to be repeated here.
            moduleCollection.fieldObjects.ForEach(fo =>
            {
                if (fo.build == Field.BuildEnum.UnBuild)
                {
                    switch (fo.type)
                    {
                        case Field.TypeEnum.Primary: break;
                        case Field.TypeEnum.SoftDelete: break;
                        case Field.TypeEnum.Timestamps:
                            fs +=
                                "\r\n                    'created_at' => 'sometimes|nullable|date',\r\n                    'updated_at' => 'sometimes|nullable|date',";
                            break;
                        case Field.TypeEnum.Storage:
                            fs += "\r\n                    '" + fo.name + "_id' => 'sometimes|nullable|integer|exists:resource_storages,id',\r\n";
                            break;
                        default:
                            fs += "\r\n" +
                                  "                    '" + fo.name + "' => " + GetStoreFieldRule(fo.type, moduleCollection.moduleObject, fo) + ",";
                            break;
                    }
                }
            });

            string ats = "";
            moduleCollection.relationObjects.ForEach(ro =>
            {
                if (ro.build == Relation.BuildEnum.UnBuild)
                {
                    ats += "\r\n" +
                           "            '" + Helper.MakeSnakelike(ro.aimModuleObject.name) + "_id' => '" + ro.aimModuleObject.description + " ID',";
                }
            });
            // Adds labels only for unbuilt fields. Like FullBuild's label loop, it labels every
            // field type.
            moduleCollection.fieldObjects.ForEach(fo =>
            {
                if (fo.build == Field.BuildEnum.UnBuild)
                {
                    ats += "\r\n" +
                           "            '" + fo.name + "' => '" + fo.description + "',";
                }
            });

            string fileName = GetFilePath(projectSrc, moduleCollection);
            List<FileInsertContent> fileInsertContents = new List<FileInsertContent>();
            // Each tag is the marker exactly as FullBuild wrote it, including the CRLF and
            // indentation before it. Changing the indentation on either side stops the insertion
            // from finding its place.
            fileInsertContents.Add(new FileInsertContent { insertContent = rs, tagString = "\r\n                    //<------ relations↑" });
            fileInsertContents.Add(new FileInsertContent { insertContent = fs, tagString = "\r\n                    //<------ fields↑" });
            fileInsertContents.Add(new FileInsertContent { insertContent = ats, tagString = "\r\n            //<------ attributes↑" });
            FileHelper.InsertContentToFile(fileName, fileInsertContents);
        }

        /// <summary>
        /// Returns a PHP expression, not plain text. Most types give a quoted pipe-separated rule
        /// string. TinyInteger gives an array ending in Rule::in over two model constants, built
        /// from the upper-cased field name. For module Order and field status that is
        /// Order::STATUS_CODE_NORMAL and Order::STATUS_CODE_CLOSE, which the model class must
        /// define. Any type not listed gives the empty PHP string ''.
        /// </summary>
        private static string GetStoreFieldRule(Field.TypeEnum typeEnum, ModuleObject moduleObject, FieldObject fieldObject)
        {
            switch (typeEnum)
            {
                case Field.TypeEnum.Integer: return "'sometimes|nullable|integer'";
                case Field.TypeEnum.IntegerIndex: return "'sometimes|nullable|integer'";
                case Field.TypeEnum.String: return "'sometimes|nullable|string'";
                case Field.TypeEnum.StringIndex: return "'sometimes|nullable|string'";
                case Field.TypeEnum.TinyInteger: return "['sometimes', 'nullable', 'integer', Rule::in(" + moduleObject.name + "::" +
                                                        fieldObject.name.ToUpper() + "_CODE_NORMAL, " + moduleObject.name + "::" +
                                                        fieldObject.name.ToUpper() + "_CODE_CLOSE, )]";
                case Field.TypeEnum.Text: return "'sometimes|nullable|string'";
                case Field.TypeEnum.Decimal: return "'sometimes|nullable|numeric'";
                case Field.TypeEnum.Datetime: return "'sometimes|nullable|date'";
                case Field.TypeEnum.Array: return "'sometimes|nullable|array'";
                case Field.TypeEnum.Timestamps: return "'sometimes|nullable|date'";
                default: return "''";
            }
        }

        /// <summary>
        /// Both FullBuild and IncrementBuild use this path, so the written file and the file that
        /// is patched later are always the same one. The backslash separators assume a Windows
        /// path.
        /// </summary>
        private static string GetFilePath(string projectSrc, ModuleCollection moduleCollection)
        {
            return projectSrc + @"\app\Http\Requests\Api\" + moduleCollection.moduleObject.name + "Request.php";
        }
    }
}
