/*
 * Generates the PHP source of a Laravel Eloquent model for one module collection and writes it
 * under the project's app\Models folder, plus empty Pivot classes under app\Models\Pivots. Build
 * chooses between FullBuild, which writes the whole file from scratch with marker comments such as
 * "//<------ fillable↑", and IncrementBuild, which builds only the fragments for items still
 * marked UnBuild and hands them to the file helper together with those markers. Both paths share
 * the same builders for casts, field methods, relation methods, eager-load names and search
 * clauses, and each builder emits output only for objects whose build state is UnBuild. Relation
 * methods take one of two shapes, set by the module relation type setting: direct Eloquent
 * relations, or relations read through a pivot model. The marker text written by FullBuild has to
 * stay in step with the tag strings in IncrementBuild, or later incremental runs cannot find where
 * their fragments go.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Models;
using Relation = Models.Relation;

namespace Build.Laravel.Windows
{
    using Helper = global::Build.Helper;

    /// <summary>
    /// Stateless generator: every method works only on the collection, setting and project path it
    /// is given, and all output goes through OS.Windows.FileHelper.
    /// </summary>
    public static class Model
    {
        /// <summary>
        /// Writes or updates the model file first, then writes pivot class files: for relations
        /// that are new, or for all relations when fullBuild is true, and for every Storage field
        /// whatever its build state. The two bool-driven branches share no state, so the order only
        /// matters in that all three steps run on every call.
        /// </summary>
        public static void Build(ModuleCollection moduleCollection, Setting setting, bool fullBuild,
            string projectSrc)
        {
            // A module still marked UnBuild has no model file yet, so even a non-full build must
            // write the whole file; an incremental insert needs the markers of a file that already
            // exists.
            if (fullBuild || moduleCollection.moduleObject.build == Module.BuildEnum.UnBuild)
            {
                FullBuild(moduleCollection, setting, projectSrc);
            }
            else
            {
                IncrementBuild(moduleCollection, setting, projectSrc);
            }

            //双向关系，以实际存储位置为准，另一个在Model关系中体现

            moduleCollection.relationObjects.ForEach(ro =>
            {
                //创建pivot
                if (fullBuild || ro.build == Relation.BuildEnum.UnBuild)
                {
                    //真实关联
                    if (setting.moduleRelationType == Setting.ModuleRelationTypeEnum.RealRelation)
                    {
                        // With direct relations, BelongsTo, HasMany and HasOne need no
                        // intermediate model, so only the three through-style types listed here
                        // get a pivot file; any other type falls through the switch and nothing is
                        // written.
                        switch (ro.type)
                        {
                            case Relation.TypeEnum.BelongsToMany:
                                CreatePivotFile(ro, projectSrc);
                                break;
                            case Relation.TypeEnum.HasOneThrough:
                                CreatePivotFile(ro, projectSrc);
                                break;
                            case Relation.TypeEnum.HasManyThrough:
                                CreatePivotFile(ro, projectSrc);
                                break;
                        }
                    }
                    else //独立中间表
                    {
                        // Here GetMiddleRelationString reads every relation type, including
                        // BelongsTo and HasMany, through a Pivots class, so each relation needs
                        // its own pivot file.
                        CreatePivotFile(ro, projectSrc);
                    }
                }
            });

            // Storage fields reach ResourceStorage through a pivot class, so one pivot file is
            // requested per Storage field on every call, including incremental ones, with no check
            // of the field's build state.
            moduleCollection.fieldObjects.ForEach(fo =>
            {
                if (fo.type == Field.TypeEnum.Storage)
                {
                    CreateImagePivotFile(fo, moduleCollection.moduleObject, projectSrc);
                }
            });
        }

        /// <summary>
        /// Assembles the whole model in one string in a fixed section order: fillable, casts, field
        /// methods, relation methods, getList, then scopeWithWhere, and writes it with
        /// CreateNewFile. Each section closes with a marker comment that IncrementBuild later uses
        /// as an insertion tag, so the marker text here and the tags there must match character for
        /// character.
        /// </summary>
        private static void FullBuild(ModuleCollection moduleCollection, Setting setting, string projectSrc)
        {
            // Lines end in \r\n throughout; the tag strings in IncrementBuild include these same
            // \r\n sequences, so changing the line endings here would stop incremental inserts
            // from matching.
            var fileContent = "<?php\r\n\r\nnamespace App\\Models;\r\n\r\nuse App\\Models\\Traits\\ScopeCoderSearch;\r\nuse Illuminate\\Database\\Eloquent\\Factories\\HasFactory;\r\n\r\nclass " +
                              moduleCollection.moduleObject.name + " extends Model\r\n{\r\n    use HasFactory;\r\n    use ScopeCoderSearch;\r\n\r\n    protected $fillable = [";
            //fillable
            var nameStrings = new List<string>();
            //如果走真实关联，需要加入关联字段
            if (setting.moduleRelationType == Setting.ModuleRelationTypeEnum.RealRelation)
            {
                // Under direct relations each BelongsTo stores a foreign key on this model, named
                // as Helper.MakeSnakelike of the target module name followed by "_id", and that
                // column must be mass assignable.
                moduleCollection.relationObjects.ForEach(ro =>
                {
                    if (ro.type == Relation.TypeEnum.BelongsTo)
                    {
                        nameStrings.Add(Helper.MakeSnakelike(ro.aimModuleObject.name) + "_id");
                    }
                });
            }

            moduleCollection.fieldObjects.ForEach(fo =>
            {
                // Primary, Timestamps and SoftDelete fields are left out of fillable; every other
                // field type, Storage included, is added under its own name.
                switch (fo.type)
                {
                    case Field.TypeEnum.Primary:
                    case Field.TypeEnum.Timestamps:
                    case Field.TypeEnum.SoftDelete:
                        break;
                    default:
                        nameStrings.Add(fo.name);
                        break;
                }
            });

            // ReSharper disable once RedundantStringFormatCall
            fileContent = fileContent +
                          (nameStrings.Count > 0 ? String.Format("'{0}', ", string.Join("', '", nameStrings)) : "") +
                          // ReSharper disable once RedundantStringFormatCall
                          "];//<------ fillable↑" +
                          "\r\n" +
                          "\r\n    public $casts = [" + GetCastsString(moduleCollection.fieldObjects) +
                          "\r\n    ];//<------ casts↑";

            //字段方法
            moduleCollection.fieldObjects.ForEach(fo =>
            {
                // GetFieldsString returns an empty string for built fields and for types other
                // than TinyInteger and Storage, so only those two types add methods here.
                fileContent += GetFieldsString(fo, moduleCollection.moduleObject);
            });

            // Closes the field-method section; the text contains "\r\n    //<------ Fields↑", the
            // tag IncrementBuild searches for.
            fileContent += "\r\n    //<------ Fields↑\r\n";

            //关系方法
            moduleCollection.relationObjects.ForEach(ro =>
            {
                // The relation type setting picks one generator for all relations, so one model
                // never mixes direct and pivot-based relation methods.
                if (setting.moduleRelationType == Setting.ModuleRelationTypeEnum.RealRelation)
                {
                    fileContent += GetRealRelationString(ro);
                }
                else
                {
                    fileContent += GetMiddleRelationString(ro);
                }
            });

            // getList eager-loads the relation names computed below; the "])->coderOrder(" text
            // that closes the with([...]) list doubles as IncrementBuild's tag for adding more
            // names to it.
            fileContent += "\r\n            \r\n    //<------ Relations↑\r\n" +
                           "\r\n    public function getList($request)" +
                           "\r\n    {" +
                           "\r\n        $this->searchRequest = $request;" +
                           "\r\n        return $this->withWhere()->with([";

            // GetRelationsFuncName joins the names with "', '", so only the outer quotes are added
            // here; for names user and tags the result is 'user', 'tags'.
            var funcName = GetRelationsFuncName(moduleCollection.relationObjects);
            // With no relation names the eager-load list stays empty, giving with([]).
            if (funcName.Length > 0)
            {
                fileContent = fileContent + "'" + funcName + "'";
            }

            // The doc block is stamped with the author name from the setting and the current date
            // at generation time; the $query chain is built by GetSearchString and ends just
            // before the search marker.
            fileContent = fileContent +
                          "])->coderOrder()->coderPaginate();" +
                          "\r\n    }" +
                          "\r\n" +
                          "\r\n    /**" +
                          "\r\n     * @description 查询条件" +
                          "\r\n     * @param $query" +
                          "\r\n     * @return mixed" +
                          "\r\n     * @author " + setting.authorName +
                          "\r\n     * @date " + DateTime.Now.ToString("yyyy-MM-dd") +
                          "\r\n     */" +
                          "\r\n    public function scopeWithWhere($query)" +
                          "\r\n    {" +
                          "\r\n        $query" +
                          GetSearchString(moduleCollection.fieldObjects) +
                          //search
                          ";//<------ search↑" +
                          "\r\n" +
                          "\r\n        return $query->coderWhenKeyword();" +
                          "\r\n    }" +
                          "\r\n" +
                          "\r\n}\r\n";

            // The path comes from GetFilePath, the same helper IncrementBuild uses, so both paths
            // address the same file.
            OS.Windows.FileHelper.CreateNewFile(GetFilePath(projectSrc, moduleCollection), fileContent);
        }

        /// <summary>
        /// Builds only the fragments for fields and relations still marked UnBuild and passes all
        /// of them, with their marker tags, to InsertContentToFile in one call; it never rewrites
        /// what the file already holds. Empty fragments are passed as well, one entry per section.
        /// </summary>
        private static void IncrementBuild(ModuleCollection moduleCollection, Setting setting, string projectSrc)
        {
            //fillable
            var nameStrings = new List<string>();
            if (setting.moduleRelationType == Setting.ModuleRelationTypeEnum.RealRelation)
            {
                moduleCollection.relationObjects.ForEach(ro =>
                {
                    // Only new BelongsTo relations add their key, so keys already in the fillable
                    // list are not listed again.
                    if (ro.build == Relation.BuildEnum.UnBuild && ro.type == Relation.TypeEnum.BelongsTo)
                    {
                        nameStrings.Add(Helper.MakeSnakelike(ro.aimModuleObject.name) + "_id");
                    }
                });
            }

            moduleCollection.fieldObjects.ForEach(fo =>
            {
                // The build-state check keeps fields that already appear in the file out of the
                // fillable fragment.
                if (fo.build == Field.BuildEnum.UnBuild)
                {
                    switch (fo.type)
                    {
                        case Field.TypeEnum.Primary:
                        case Field.TypeEnum.Timestamps:
                        case Field.TypeEnum.SoftDelete:
                            break;
                        default:
                            nameStrings.Add(fo.name);
                            break;
                    }
                }
            });

            string fillableString;
            if (nameStrings.Count > 0)
            {
                // Each name is quoted and followed by ", ", so the fragment continues whatever
                // list precedes the marker; for names title and user_id it is "'title', 'user_id',
                // ", and the file keeps a trailing comma before "]", which PHP accepts in arrays.
                fillableString = "'" + string.Join("', '", nameStrings) + "', ";
            }
            else
            {
                fillableString = "";
            }

            // GetCastsString filters to UnBuild fields itself, so the full field list is passed.
            string castsString = GetCastsString(moduleCollection.fieldObjects);

            //字段方法
            string fieldsString = "";
            // GetFieldsString returns an empty string for built fields, so looping over all fields
            // yields only the new methods.
            moduleCollection.fieldObjects.ForEach(fo =>
            {
                fieldsString += GetFieldsString(fo, moduleCollection.moduleObject);
            });


            moduleCollection.fieldObjects.ForEach(fo =>
            {
                if (fo.build == Field.BuildEnum.UnBuild)
                {
                    switch (fo.type)
                    {
                        case Field.TypeEnum.Primary:
                        case Field.TypeEnum.Timestamps:
                        case Field.TypeEnum.SoftDelete:
                            break;
                        default:
                            nameStrings.Add(fo.name);
                            break;
                    }
                }
            });

            //关系方法
            string relationString = "";
            // Both relation generators return an empty string for built relations, so only methods
            // for new relations are collected.
            moduleCollection.relationObjects.ForEach(ro =>
            {
                if (setting.moduleRelationType == Setting.ModuleRelationTypeEnum.RealRelation)
                {
                    relationString += GetRealRelationString(ro);
                }
                else
                {
                    relationString += GetMiddleRelationString(ro);
                }
            });


            string funcNameString;
            var funcName = GetRelationsFuncName(moduleCollection.relationObjects);
            if (funcName.Length > 0)
            {
                // When at least one relation is already built, the existing with([...]) list is
                // taken to be non-empty, so the new names need a leading ", "; existing 'user'
                // plus a new tags relation then reads 'user', 'tags'. When every relation is still
                // UnBuild, the list starts with a bare quote.
                funcNameString = (moduleCollection.relationObjects.Exists(ro => ro.build != Relation.BuildEnum.UnBuild) ? ", '" : "'") + funcName + "'";
            }
            else
            {
                funcNameString = "";
            }

            var filePath = GetFilePath(projectSrc, moduleCollection);

            // Each entry pairs a fragment with the exact marker text FullBuild wrote; the casts,
            // fields and relations tags include their leading \r\n, so they only match files
            // written with \r\n line endings.
            var inserts = new List<OS.Windows.FileInsertContent>();
            inserts.Add(new OS.Windows.FileInsertContent
                { insertContent = fillableString, tagString = "];//<------ fillable↑" });
            inserts.Add(new OS.Windows.FileInsertContent
                { insertContent = castsString, tagString = "\r\n    ];//<------ casts↑" });
            inserts.Add(new OS.Windows.FileInsertContent
                { insertContent = fieldsString, tagString = "\r\n    //<------ Fields↑" });
            inserts.Add(new OS.Windows.FileInsertContent
                { insertContent = relationString, tagString = "\r\n    //<------ Relations↑" });
            // This tag is the text right after the with([...]) list, so the relation names are
            // tied to the spot that closes the eager-load array.
            inserts.Add(new OS.Windows.FileInsertContent
                { insertContent = funcNameString, tagString = "])->coderOrder(" });
            // The search clauses are tied to the marker that follows the $query chain in
            // scopeWithWhere, so new coderWhen calls join that same chain.
            inserts.Add(new OS.Windows.FileInsertContent
                { insertContent = GetSearchString(moduleCollection.fieldObjects), tagString = ";//<------ search↑" });
            OS.Windows.FileHelper.InsertContentToFile(filePath, inserts);
        }

        /**
         * Laravel relations
         */
        private static void CreatePivotFile(RelationObject relationObject, string projectSrc)
        {
            //只有原始类才会构建中间表
            if (!relationObject.original)
            {
                // Only the relation object marked original writes the pivot, so each related pair
                // gets at most one pivot file from this method.
                return;
            }

            // The class name comes from Helper.SortRelationModuleName, the same name the relation
            // methods reference as Pivots\Name::class, so the file and those references agree.
            var content = "<?php" +
                          "\r\nnamespace App\\Models\\Pivots;" +
                          "\r\n" +
                          "\r\nclass " + Helper.SortRelationModuleName(relationObject) + " extends Pivot" +
                          "\r\n{" +
                          "\r\n" +
                          "\r\n}\r\n";

            // The file name equals the class name, which Laravel's PSR-4 autoloading needs in
            // order to find the Pivots class.
            OS.Windows.FileHelper.CreateNewFile(
                projectSrc + @"\app\Models\Pivots\" + Helper.SortRelationModuleName(relationObject) + ".php", content);
        }

        /// <summary>
        /// Writes an empty Pivot class that links one Storage field of a module to ResourceStorage;
        /// its name must match the sortName built in GetFieldsString's Storage case, which uses the
        /// same formula.
        /// </summary>
        private static void CreateImagePivotFile(FieldObject fieldObject, ModuleObject moduleObject,
            string projectSrc)
        {
            var content = "<?php" +
                          "\r\nnamespace App\\Models\\Pivots;" +
                          "\r\n" +
                          "\r\nclass " + Helper.SortName(moduleObject.name + Helper.MakeBigHump(fieldObject.name), "ResourceStorage") + " extends Pivot" +
                          "\r\n{" +
                          "\r\n" +
                          "\r\n}\r\n";

            // The file name uses the same SortName result as the class name inside the file.
            OS.Windows.FileHelper.CreateNewFile(
                projectSrc + @"\app\Models\Pivots\" + Helper.SortName(moduleObject.name + Helper.MakeBigHump(fieldObject.name), "ResourceStorage") + ".php",
                content);
        }

        /// <summary>
        /// Emits one cast line per UnBuild Datetime field ('datetime') and per UnBuild Array field
        /// ('json'); other types and built fields add nothing, and an empty string comes back when
        /// nothing matches. Each entry begins with a line break and ends with a comma, so a
        /// Datetime field published_at gives "'published_at'    =&gt; 'datetime',", and fragments
        /// from later runs can sit beside earlier ones.
        /// </summary>
        private static string GetCastsString(List<FieldObject> fieldObjects)
        {
            string castsString = "";
            fieldObjects.ForEach(fo =>
            {
                if (fo.build == Field.BuildEnum.UnBuild)
                {
                    switch (fo.type)
                    {
                        case Field.TypeEnum.Datetime:
                            //自动翻译到日期api格式
                            castsString +=
                                "\r\n        '" + fo.name + "'    => 'datetime',";
                            break;
                        case Field.TypeEnum.Array:
                            castsString +=
                                "\r\n        '" + fo.name + "'    => 'json',";
                            break;
                    }
                }
            });

            return castsString;
        }

        /// <summary>
        /// Returns the method text for one field when it is still UnBuild: TinyInteger fields get
        /// two status constants and a label lookup, Storage fields get a hasOneThrough to
        /// ResourceStorage; every other type and every built field gives an empty string.
        /// </summary>
        private static string GetFieldsString(FieldObject fieldObject, ModuleObject moduleObject)
        {
            if (fieldObject.build == Field.BuildEnum.UnBuild)
            {
                switch (fieldObject.type)
                {
                    case Field.TypeEnum.TinyInteger:
                        // For a field status the constants are STATUS_CODE_NORMAL = 1 and
                        // STATUS_CODE_CLOSE = 9, and the lookup method name is "get" plus
                        // Helper.MakeBigHump of the field name plus "Name", returning a map from
                        // each constant to its label.
                        return
                            "\r\n    // " + Helper.MakeBigHump(fieldObject.name) +
                            "\r\n    const " + fieldObject.name.ToUpper() + "_CODE_NORMAL = 1;" +
                            "\r\n    const " + fieldObject.name.ToUpper() + "_CODE_CLOSE = 9;" +
                            "\r\n    public static function get" + Helper.MakeBigHump(fieldObject.name) + "Name(): array" +
                            "\r\n    {" +
                            "\r\n        return [" +
                            "\r\n            self::" + fieldObject.name.ToUpper() + "_CODE_NORMAL => '正常'," +
                            "\r\n            self::" + fieldObject.name.ToUpper() + "_CODE_CLOSE => '关闭'," +
                            "\r\n        ];" +
                            "\r\n    }" +
                            "\r\n" +
                            "\r\n"
                            ;
                    case Field.TypeEnum.Storage:
                        // Same name formula as CreateImagePivotFile, so this method references the
                        // pivot class that Build writes for the field.
                        var sortName = Helper.SortName(moduleObject.name + Helper.MakeBigHump(fieldObject.name), "ResourceStorage");
                        // Following Laravel's hasOneThrough argument order, the pivot holds
                        // snake-case field name plus "_id" pointing at this model's id and
                        // resource_storage_id pointing at the ResourceStorage id.
                        return "\r\n    // " + fieldObject.description + " 资源" +
                               "\r\n    public function " + fieldObject.name + "(): \\Illuminate\\Database\\Eloquent\\Relations\\HasOneThrough" +
                               "\r\n    {" +
                               "\r\n        return $this->hasOneThrough(ResourceStorage::class," +
                               " Pivots\\" + sortName + "::class," +
                               "\r\n            '" + Helper.MakeSnakelike(fieldObject.name) + "_id', 'id', 'id', 'resource_storage_id');" +
                               "\r\n    }" +
                               "\r\n"
                               ;
                    default:
                        return "";
                }
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Builds a direct Eloquent relation method for one UnBuild relation and returns an empty
        /// string for a built one. BelongsTo and HasOne use the singular snake-case target name,
        /// HasMany and BelongsToMany the plural from Helper.MakePlural; these names must match what
        /// GetRelationsFuncName puts in getList's eager-load list.
        /// </summary>
        private static string GetRealRelationString(RelationObject relationObject)
        {
            if (relationObject.build == Relation.BuildEnum.UnBuild)
            {
                string sortName;
                string relationString =
                    "\r\n    // " + relationObject.aimModuleObject.description;
                switch (relationObject.type)
                {
                    case Relation.TypeEnum.BelongsTo:
                        return relationString +
                               "\r\n    public function " +
                               // ReSharper disable once StringLiteralTypo
                               Helper.MakeSnakelike(relationObject.aimModuleObject.name) + "(): \\Illuminate\\Database\\Eloquent\\Relations\\BelongsTo" +
                               "\r\n    {" +
                               "\r\n        return $this->belongsTo(" +
                               relationObject.aimModuleObject.name + "::class);" +
                               "\r\n    }" +
                               "\r\n";
                    case Relation.TypeEnum.HasMany:
                        return relationString +
                               "\r\n    public function " +
                               Helper.MakePlural(Helper.MakeSnakelike(relationObject.aimModuleObject.name)) + "(): \\Illuminate\\Database\\Eloquent\\Relations\\HasMany" +
                               "\r\n    {" +
                               "\r\n        return $this->hasMany(" +
                               relationObject.aimModuleObject.name + "::class);" +
                               "\r\n    }" +
                               "\r\n";
                    case Relation.TypeEnum.BelongsToMany:
                        return relationString +
                               "\r\n    public function " +
                               Helper.MakePlural(Helper.MakeSnakelike(relationObject.aimModuleObject.name)) + "(): \\Illuminate\\Database\\Eloquent\\Relations\\BelongsToMany" +
                               "\r\n    {" +
                               "\r\n        return $this->belongsToMany(" +
                               relationObject.aimModuleObject.name + "::class);" +
                               "\r\n    }" +
                               "\r\n";
                    case Relation.TypeEnum.HasOne:
                        return relationString +
                               "\r\n    public function " +
                               // ReSharper disable once StringLiteralTypo
                               Helper.MakeSnakelike(relationObject.aimModuleObject.name) + "(): \\Illuminate\\Database\\Eloquent\\Relations\\HasOne" +
                               "\r\n    {" +
                               "\r\n        return $this->hasOne(" + relationObject.aimModuleObject.name + "::class);" +
                               "\r\n    }" +
                               "\r\n";
                    case Relation.TypeEnum.HasOneThrough:
                        // Through relations name the pivot with Helper.SortRelationModuleName, the
                        // same class CreatePivotFile writes for the original side.
                        sortName = Helper.SortRelationModuleName(relationObject);
                        // The keys say the pivot holds this module's snake-case name plus "_id"
                        // and the target's snake-case name plus "_id", joined to the id columns of
                        // both models.
                        return relationString +
                               "\r\n    public function " +
                               Helper.MakeSnakelike(relationObject.aimModuleObject.name) + "(): \\Illuminate\\Database\\Eloquent\\Relations\\HasOneThrough" +
                               "\r\n    {" +
                               "\r\n        return $this->hasOneThrough(" +
                               relationObject.aimModuleObject.name + "::class, Pivots\\" + sortName + "::class," +
                               "\r\n            '" + Helper.MakeSnakelike(relationObject.moduleObject.name) +
                               "_id', 'id', 'id', '" + Helper.MakeSnakelike(relationObject.aimModuleObject.name) +
                               "_id');" +
                               "\r\n    }" +
                               "\r\n";
                    case Relation.TypeEnum.HasManyThrough:
                        sortName = Helper.SortRelationModuleName(relationObject);
                        return relationString +
                               "\r\n    public function " +
                               Helper.MakePlural(Helper.MakeSnakelike(relationObject.aimModuleObject.name)) + "(): \\Illuminate\\Database\\Eloquent\\Relations\\HasManyThrough" +
                               "\r\n    {" +
                               "\r\n        return $this->hasManyThrough(" +
                               relationObject.aimModuleObject.name + "::class, Pivots\\" + sortName + "::class," +
                               "\r\n            '" + Helper.MakeSnakelike(relationObject.moduleObject.name) +
                               "_id', 'id', 'id', '" + Helper.MakeSnakelike(relationObject.aimModuleObject.name) +
                               "_id');" +
                               "\r\n    }" +
                               "\r\n";
                    // An unknown relation type emits a PHP comment instead of a method, so the
                    // generated file still parses.
                    default:
                        return relationString +
                               "\r\n    // error relation for " + relationObject.aimModuleObject.name +
                               "\r\n";
                }
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Builds a relation method for one UnBuild relation that always goes through the pivot
        /// model: BelongsTo, HasOne and HasOneThrough become hasOneThrough, while HasMany,
        /// BelongsToMany and HasManyThrough become hasManyThrough, all with the same key layout of
        /// &lt;module&gt;_id and &lt;target&gt;_id on the pivot. Built relations give an empty
        /// string.
        /// </summary>
        private static string GetMiddleRelationString(RelationObject relationObject)
        {
            if (relationObject.build == Relation.BuildEnum.UnBuild)
            {
                // Worked out once before the switch because every case references the same Pivots
                // class.
                var sortName = Helper.SortRelationModuleName(relationObject);

                // The relation type's enum name is written into a second comment line, which shows
                // the original relation kind above a method whose Eloquent type may differ from
                // it.
                string relationString =
                    "\r\n    // " + relationObject.aimModuleObject.description + "\r\n    // " +
                    relationObject.type;
                switch (relationObject.type)
                {
                    case Relation.TypeEnum.BelongsTo:
                        return relationString +
                               "\r\n    public function " +
                               // ReSharper disable once StringLiteralTypo
                               Helper.MakeSnakelike(relationObject.aimModuleObject.name) + "(): \\Illuminate\\Database\\Eloquent\\Relations\\HasOneThrough" +
                               "\r\n    {" +
                               "\r\n        return $this->hasOneThrough(" +
                               relationObject.aimModuleObject.name + "::class, Pivots\\" + sortName + "::class," +
                               "\r\n            '" + Helper.MakeSnakelike(relationObject.moduleObject.name) +
                               "_id', 'id', 'id', '" + Helper.MakeSnakelike(relationObject.aimModuleObject.name) +
                               "_id');" +
                               "\r\n    }" +
                               "\r\n";
                    case Relation.TypeEnum.HasMany:
                        return relationString +
                               "\r\n    public function " +
                               Helper.MakePlural(Helper.MakeSnakelike(relationObject.aimModuleObject.name)) + "(): \\Illuminate\\Database\\Eloquent\\Relations\\HasManyThrough" +
                               "\r\n    {" +
                               "\r\n        return $this->hasManyThrough(" +
                               relationObject.aimModuleObject.name + "::class, Pivots\\" + sortName + "::class," +
                               "\r\n            '" + Helper.MakeSnakelike(relationObject.moduleObject.name) +
                               "_id', 'id', 'id', '" + Helper.MakeSnakelike(relationObject.aimModuleObject.name) +
                               "_id');" +
                               "\r\n    }" +
                               "\r\n";
                    case Relation.TypeEnum.BelongsToMany:
                        return relationString +
                               "\r\n    public function " +
                               Helper.MakePlural(Helper.MakeSnakelike(relationObject.aimModuleObject.name)) + "(): \\Illuminate\\Database\\Eloquent\\Relations\\HasManyThrough" +
                               "\r\n    {" +
                               "\r\n        return $this->hasManyThrough(" +
                               relationObject.aimModuleObject.name + "::class, Pivots\\" + sortName + "::class," +
                               "\r\n            '" + Helper.MakeSnakelike(relationObject.moduleObject.name) +
                               "_id', 'id', 'id', '" + Helper.MakeSnakelike(relationObject.aimModuleObject.name) +
                               "_id');" +
                               "\r\n    }" +
                               "\r\n";
                    case Relation.TypeEnum.HasOne:
                        return relationString +
                               "\r\n    public function " +
                               // ReSharper disable once StringLiteralTypo
                               Helper.MakeSnakelike(relationObject.aimModuleObject.name) + "(): \\Illuminate\\Database\\Eloquent\\Relations\\HasOneThrough" +
                               "\r\n    {" +
                               "\r\n        return $this->hasOneThrough(" +
                               relationObject.aimModuleObject.name + "::class, Pivots\\" + sortName + "::class," +
                               "\r\n            '" + Helper.MakeSnakelike(relationObject.moduleObject.name) +
                               "_id', 'id', 'id', '" + Helper.MakeSnakelike(relationObject.aimModuleObject.name) +
                               "_id');" +
                               "\r\n    }" +
                               "\r\n";
                    case Relation.TypeEnum.HasOneThrough:
                        return relationString +
                               "\r\n    public function " +
                               Helper.MakeSnakelike(relationObject.aimModuleObject.name) + "(): \\Illuminate\\Database\\Eloquent\\Relations\\HasOneThrough" +
                               "\r\n    {" +
                               "\r\n        return $this->hasOneThrough(" +
                               relationObject.aimModuleObject.name + "::class, Pivots\\" + sortName + "::class," +
                               "\r\n            '" + Helper.MakeSnakelike(relationObject.moduleObject.name) +
                               "_id', 'id', 'id', '" + Helper.MakeSnakelike(relationObject.aimModuleObject.name) +
                               "_id');" +
                               "\r\n    }" +
                               "\r\n";
                    case Relation.TypeEnum.HasManyThrough:
                        return relationString +
                               "\r\n    public function " +
                               Helper.MakePlural(Helper.MakeSnakelike(relationObject.aimModuleObject.name)) + "(): \\Illuminate\\Database\\Eloquent\\Relations\\HasManyThrough" +
                               "\r\n    {" +
                               "\r\n        return $this->hasManyThrough(" +
                               relationObject.aimModuleObject.name + "::class, Pivots\\" + sortName + "::class," +
                               "\r\n            '" + Helper.MakeSnakelike(relationObject.moduleObject.name) +
                               "_id', 'id', 'id', '" + Helper.MakeSnakelike(relationObject.aimModuleObject.name) +
                               "_id');" +
                               "\r\n    }" +
                               "\r\n";
                    default:
                        return relationString +
                               "\r\n    // error relation for " + relationObject.aimModuleObject.name +
                               "\r\n";
                }
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Chains one coderWhen clause per UnBuild field of a searchable type: Integer,
        /// IntegerIndex and TinyInteger match exactly, String and StringIndex use LIKE with
        /// wildcards on both sides, Storage matches on the name plus "_id" column, and Datetime
        /// hands off to coderWhereDate. Other types and built fields add nothing, so an empty
        /// string means the chain goes straight to the marker.
        /// </summary>
        private static string GetSearchString(List<FieldObject> fieldObjects)
        {
            string searchString = "";
            fieldObjects.ForEach(fo =>
            {
                if (fo.build == Field.BuildEnum.UnBuild)
                {
                    switch (fo.type)
                    {
                        case Field.TypeEnum.Integer:
                            searchString = searchString + "->coderWhen('" + fo.name + "', function ($query, $value){" +
                                           "\r\n            $query->where('" + fo.name + "', $value);" +
                                           "\r\n        })";
                            break;
                        case Field.TypeEnum.IntegerIndex:
                            searchString = searchString + "->coderWhen('" + fo.name + "', function ($query, $value){" +
                                           "\r\n            $query->where('" + fo.name + "', $value);" +
                                           "\r\n        })";
                            break;
                        // For a field title this adds ->coderWhen('title', function ($query,
                        // $value){ $query->where('title', 'like', '%' . $value . '%'); }).
                        case Field.TypeEnum.String:
                            searchString = searchString + "->coderWhen('" + fo.name + "', function ($query, $value){" +
                                           "\r\n            $query->where('" + fo.name + "', 'like', '%' . $value . '%');" +
                                           "\r\n        })";
                            break;
                        case Field.TypeEnum.StringIndex:
                            searchString = searchString + "->coderWhen('" + fo.name + "', function ($query, $value){" +
                                           "\r\n            $query->where('" + fo.name + "', 'like', '%' . $value . '%');" +
                                           "\r\n        })";
                            break;
                        case Field.TypeEnum.TinyInteger:
                            searchString = searchString + "->coderWhen('" + fo.name + "', function ($query, $value){" +
                                           "\r\n            $query->where('" + fo.name + "', $value);" +
                                           "\r\n        })";
                            break;
                        // The request key is the field name, while the column matched is that name
                        // plus "_id".
                        case Field.TypeEnum.Storage:
                            searchString = searchString + "->coderWhen('" + fo.name + "', function ($query, $value){" +
                                           "\r\n            $query->where('" + fo.name + "_id', $value);" +
                                           "\r\n        })";
                            break;
                        // The Datetime closure takes no $value; coderWhereDate receives only the
                        // column name.
                        case Field.TypeEnum.Datetime:
                            searchString = searchString + "->coderWhen('" + fo.name + "', function ($query){" +
                                           "\r\n            $query->coderWhereDate('" + fo.name + "');" +
                                           "\r\n        })";
                            break;
                    }
                }
            });

            return searchString;
        }


        /// <summary>
        /// Collects the relation method names of UnBuild relations, using the same singular or
        /// plural rules as the method generators, and joins them with "', '" so the caller supplies
        /// only the outer quotes: user and tags give user', 'tags. An empty string comes back when
        /// no relation applies.
        /// </summary>
        private static string GetRelationsFuncName(List<RelationObject> relationObjects)
        {
            var funcNames = new List<string>();
            relationObjects.ForEach(ro =>
            {
                if (ro.build == Relation.BuildEnum.UnBuild)
                {
                    switch (ro.type)
                    {
                        case Relation.TypeEnum.BelongsTo:
                            funcNames.Add(Helper.MakeSnakelike(ro.aimModuleObject.name));
                            break;
                        case Relation.TypeEnum.HasMany:
                            funcNames.Add(Helper.MakePlural(Helper.MakeSnakelike(ro.aimModuleObject.name)));
                            break;
                        case Relation.TypeEnum.BelongsToMany:
                            funcNames.Add(Helper.MakePlural(Helper.MakeSnakelike(ro.aimModuleObject.name)));
                            break;
                        case Relation.TypeEnum.HasOne:
                            funcNames.Add(Helper.MakeSnakelike(ro.aimModuleObject.name));
                            break;
                        case Relation.TypeEnum.HasOneThrough:
                            funcNames.Add(Helper.MakeSnakelike(ro.aimModuleObject.name));
                            break;
                        case Relation.TypeEnum.HasManyThrough:
                            funcNames.Add(Helper.MakePlural(Helper.MakeSnakelike(ro.aimModuleObject.name)));
                            break;
                    }
                }
            });

            // string.Join on an empty list gives an empty string, which callers test through
            // Length.
            return string.Join("', '", funcNames.ToList());
        }

        /// <summary>
        /// The model file is named after the module name exactly as given, so the file name matches
        /// the generated class name.
        /// </summary>
        private static string GetFilePath(string projectSrc, ModuleCollection moduleCollection)
        {
            return projectSrc + @"\app\Models\" + moduleCollection.moduleObject.name + ".php";
        }
    }
}
