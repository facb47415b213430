/*
 * Copies Laravel template files from Unity's StreamingAssets folder into the project, and writes
 * or edits generated files. Paths are joined by plain concatenation, so the relative parts passed
 * in start with a backslash, as "\\Laravel" and "\\.gitignore" do.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Build.OS.Windows
{
    public static class FileHelper
    {
        private static bool SetInitFile(string baseFilePath, string src, string filePath)
        {
            string srcUrl = Application.streamingAssetsPath + baseFilePath + filePath;
            string newUrl = src + filePath;

            // A missing template file is skipped silently and the method still returns true; an
            // existing target is overwritten.
            if (File.Exists(srcUrl))
            {
                File.Copy(srcUrl, newUrl, true);
            }

            return true;
        }

        public static bool SetLaravelInitFile(string src, string filePath)
        {
            return SetInitFile("\\Laravel", src, filePath);
        }


        private static bool CopyAllFiles(string baseFilePath, string src)
        {
            //原始目录
            string templatePath = Application.streamingAssetsPath + baseFilePath;
            int templatePathLength = templatePath.Length;


            //原始目录的所有次级目录下的文件（包括次级目录）
            foreach (var dir in Directory.GetDirectories(templatePath, "*", SearchOption.AllDirectories))
            {
                string dirRoot = dir.Remove(0, templatePathLength);
                Directory.CreateDirectory(src + dirRoot);
            }

            //对原始目录的指定级目录的文件进行扫描并复制
            foreach (string newPath in Directory.GetFiles(templatePath, "*", SearchOption.AllDirectories))
            {
                string pathRoot = newPath.Remove(0, templatePathLength);
                File.Copy(newPath, src + pathRoot, true);
            }

            return true;
        }

        public static bool CopyLaravelAllFiles(string src)
        {
            return CopyAllFiles("\\Laravel\\CodeTemplate", src);
        }


        public static void CreateNewFile(string path, string fileContent)
        {
            File.WriteAllText(path, fileContent);
        }

        public static void InsertContentToFile(string path, List<FileInsertContent> fileInsertContents)
        {
            string fileContent = File.ReadAllText(path);
            fileInsertContents.ForEach(fc =>
            {
                // The content goes directly before every occurrence of the tag, and the tag is
                // kept, so later entries and later runs can insert at the same place. A missing
                // tag leaves the file unchanged.
                fileContent = fileContent.Replace(fc.tagString, fc.insertContent + fc.tagString);
            });
            File.WriteAllText(path, fileContent);
        }
    }

    public class FileInsertContent
    {
        public string tagString;
        public string insertContent;
    }
}
