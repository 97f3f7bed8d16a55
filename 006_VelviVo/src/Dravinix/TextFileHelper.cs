/*
 * Wraps System.IO file access with Unity logging so that callers get a true/false flag or a string
 * back instead of an exception. Each method opens its own FileStream, wraps it in a StreamWriter
 * or StreamReader, and closes both on success and in the catch block. The methods share no state
 * except the read-only ConfigFileExt candidate list. That list lets the two IgnoreSuffix methods
 * resolve a path given without an extension.
 */
using System.IO;
using UnityEngine;

namespace Dravinix
{
    public class TextFileHelper
    {
        /// <summary>
        /// Candidates are tried in array order, so the first existing file wins. The final entry
        /// leaves the path unchanged. For example, if both "cfg/level.json" and "cfg/level.lua"
        /// exist, "cfg/level" resolves to the .json file.
        /// </summary>
        private static readonly string[] ConfigFileExt = new[] { ".txt", ".xml", ".json", ".lua", "" };

        /// <summary>
        /// 写入文本到指定文件中
        /// </summary>
        /// <param name="_filePath"></param>
        /// <param name="_text"></param>
        /// <returns></returns>
        public static bool SaveTextToFile(string _filePath, string _text)
        {
            var ret = false;
            FileStream fileStream = null;
            TextWriter textWriter = null;

            // Missing parent folders are created before opening, so a path such as "save/a/b.txt"
            // works on a fresh install. A bare file name has no directory and skips this step.
            var dirName = Path.GetDirectoryName(_filePath);
            if (!string.IsNullOrEmpty(dirName) && !Directory.Exists(dirName))
            {
                Directory.CreateDirectory(dirName);
                Debug.LogFormat("文件夹({0})不存在, 创建了文件夹!!", dirName);
            }

            try
            {
                fileStream = File.Open(_filePath, FileMode.OpenOrCreate);
                // Truncation is required because OpenOrCreate keeps the old bytes. If a
                // 10-character file is overwritten with 4 characters and this step is skipped, the
                // last 6 old characters would remain after the new text.
                fileStream.SetLength(0);
                textWriter = new StreamWriter(fileStream);
                textWriter.Write(_text);
                // Closing the writer flushes its buffered text to the stream; without it the file
                // could stay empty.
                textWriter?.Close();
                fileStream?.Close();
                ret = true;
            }
            catch (System.Exception e)
            {
                // Any failure, such as a locked file or a bad path, is logged together with the
                // path, and the method returns false instead of throwing.
                Debug.Log(e);
                Debug.LogError("SaveTextToFile ERROR:" + _filePath);
                textWriter?.Close();
                fileStream?.Close();
            }

            return ret;
        }

        /// <summary>
        /// 添加文本到指定文件中
        /// </summary>
        /// <returns></returns>
        public static bool AppendTextToFile(string _filePath, string _text)
        {
            var ret = false;
            FileStream fileStream = null;
            TextWriter textWriter = null;

            try
            {
                // Unlike SaveTextToFile, no folder is created here, so the parent directory must
                // already exist or the open throws and false is returned.
                fileStream = File.Open(_filePath, FileMode.OpenOrCreate);
                // Moving to the end makes the write add after the existing content; a new file
                // starts at length 0.
                fileStream.Position = fileStream.Length;
                textWriter = new StreamWriter(fileStream);
                textWriter.Write(_text);
                textWriter?.Close();
                fileStream?.Close();
                ret = true;
            }
            catch (System.Exception e)
            {
                Debug.Log(e);
                Debug.LogError("SaveTextToFile ERROR:" + _filePath);
                textWriter?.Close();
                fileStream?.Close();
            }

            return ret;
        }


        /// <summary>
        /// 从指定的文件中读出文本
        /// </summary>
        /// <param name="_filePath"></param>
        /// <returns></returns>
        public static string ReadTextFromFile(string _filePath)
        {
            // Stays null when opening or reading throws, so null signals failure to the caller.
            string ret = null;
            FileStream fileStream = null;
            TextReader textReader = null;

            try
            {
                fileStream = File.Open(_filePath, FileMode.OpenOrCreate);
                textReader = new StreamReader(fileStream);
                ret = textReader.ReadToEnd();
                textReader?.Close();
                fileStream?.Close();
            }
            catch (System.Exception e)
            {
                Debug.Log(e);
                Debug.LogError("ReadTextToFile ERROR:" + _filePath);
                textReader?.Close();
                fileStream?.Close();
            }

            return ret;
        }

        /// <summary>
        /// 依次尝试各后缀来读取文件
        /// </summary>
        /// <param name="_filePath"></param>
        /// <returns></returns>
        public static string ReadTextFromFileIgnoreSuffix(string _filePath)
        {
            string ret = null;
            FileStream fileStream = null;
            TextReader textReader = null;

            try
            {
                foreach (var fileSuffix in ConfigFileExt)
                {
                    var tmpPath = _filePath + fileSuffix;
                    if (File.Exists(tmpPath))
                    {
                        fileStream = File.Open(tmpPath, FileMode.OpenOrCreate);
                        // Stopping at the first match keeps the earliest suffix and opens only one
                        // stream.
                        break;
                    }
                }

                // With no candidate found, the method returns null without raising an error.
                if (fileStream != null)
                {
                    textReader = new StreamReader(fileStream);
                    ret = textReader.ReadToEnd();
                }

                textReader?.Close();
                fileStream?.Close();
            }
            catch (System.Exception e)
            {
                Debug.LogException(e);
                textReader?.Close();
                fileStream?.Close();
            }
            return ret;
        }

        /// <summary>
        /// 确定指定的文件是否存在。
        /// </summary>
        public static bool IsFileExist(string filePath)
        {
            return File.Exists(filePath);
        }

        /// <summary>
        /// 确定指定的文件是否存在(带后缀)。
        /// </summary>
        public static bool IsFileExistIgnoreSuffix(string filePath)
        {
            // Uses the same suffix order as ReadTextFromFileIgnoreSuffix, so true here means that
            // method would find a file.
            var isExist = false;
            foreach (var fileSuffix in ConfigFileExt)
            {
                if (File.Exists(filePath + fileSuffix))
                {
                    isExist = true;
                    break;
                }
            }
            return isExist;
        }
    }
}
