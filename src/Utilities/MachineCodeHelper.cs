/*
 * Gives each machine a lasting code, kept in a hidden system folder at the root of the drive the
 * application started from. The first call writes a random GUID to a record file there, and later
 * calls read that file back, so the code stays the same across runs.
 */
using K12SmartLessonForPad.ScreenDevice.Managers;
using System;
using System.IO;
using System.Windows.Forms;

namespace K12SmartLessonForPad.ScreenDevice.Utilities
{
    /// <summary>
    ///机器码帮助类，用于支持离线播放 
    /// </summary>
    public class MachineCodeHelper
    {
        private const string rootFolder = ".SmartLessonConfig";
        private const string MachineCodeFolder = "MachineCode.record";
        private static MachineCodeHelper instance;
        private MachineCodeHelper()
        {

        }
        /// <summary>
        /// Created lazily on first access; later accesses return the same object.
        /// </summary>
        public static MachineCodeHelper Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MachineCodeHelper();
                }
                return instance;
            }
        }

        private string MachineCodeFullFilePath
        {
            get
            {
                // For a startup path such as C:\Apps\Lesson, GetPathRoot gives C:\, so the file is
                // C:\.SmartLessonConfig\MachineCode.record.
                return Path.Combine(Path.GetPathRoot(System.Windows.Forms.Application.StartupPath), rootFolder, MachineCodeFolder);
            }

        }

        /// <summary>
        /// 获取机器码
        /// <remarks>机器码需要每台机器保持一致，否则离线课程目录不能匹配</remarks>
        /// </summary>
        /// <returns></returns>
        public string GetMachineCode()
        {
            return CreateOrGetLocalMachineCode();
        }

        /// <summary>
        /// 如果本机没有有记录机器码文件，生成一个Guid随机码
        /// 如果存在读取本机MachineCode.record文件的机器码
        /// </summary>
        /// <returns></returns>
        private string CreateOrGetLocalMachineCode()
        {
            try
            {
                // The folder must exist before WriteAllText, which does not create missing
                // directories.
                CheckConfigFloder();
                if (!File.Exists(MachineCodeFullFilePath))
                {
                    string machineCode = Guid.NewGuid().ToString();
                    File.WriteAllText(MachineCodeFullFilePath, machineCode);
                }
                // Returns the file text as stored, so a hand-edited file changes the code.
                return File.ReadAllText(MachineCodeFullFilePath);

            }
            catch (Exception ex)
            {
                LoggerManager.LogInstance.Error(ex);
            }
            // Any failure is logged and an empty string comes back, so callers must handle an
            // empty code.
            return string.Empty;

        }

        /// <summary>
        /// 检测机器码文件夹
        /// </summary>
        private void CheckConfigFloder()
        {
            string folderPath = Path.Combine(Path.GetPathRoot(System.Windows.Forms.Application.StartupPath), rootFolder);
            if (!Directory.Exists(folderPath))
            {
                Directory.CreateDirectory(folderPath);
            }
            FileAttributes att = System.IO.File.GetAttributes(folderPath);
            // OR keeps the folder's existing attributes and adds System and Hidden, on every call.
            File.SetAttributes(folderPath, att | FileAttributes.System | FileAttributes.Hidden);

        }
    }
}
