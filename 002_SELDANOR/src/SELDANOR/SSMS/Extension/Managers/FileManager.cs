using SELDANOR.Common.Extensions;
using System;
using System.IO;
using System.Windows.Forms;

namespace SELDANOR.SSMS.Extension.Managers
{
    /// <summary>
    /// Every method catches its own exceptions, shows a message box, logs, and returns a neutral
    /// value instead of throwing.
    /// </summary>
    public class FileManager
    {
        public string BaseFolder { get; set; }
        public FileManager(string basefolder = null)
        {
            if (!string.IsNullOrWhiteSpace(basefolder))
            {
                BaseFolder = basefolder;
            }

        }

        #region File Functions 
        /// <summary>
        /// Paths from the scripts list are already full, so useBaseFolder stays false; true with no
        /// base folder makes Path.Combine throw.
        /// </summary>
        public string ReadAllFile(string filepath, bool useBaseFolder = false)
        {
            try
            {
                //dont need the base folder as it will already contain the base folder 

                if (string.IsNullOrWhiteSpace(filepath))
                {
                    throw new SELDANOR.Common.HandledException("Filepath is empty");
                }

                // With useBaseFolder, a rooted filepath still wins: Path.Combine(@"C:\a",
                // @"D:\b.sql") gives @"D:\b.sql".
                var tempfilepath = useBaseFolder ?  Path.Combine(BaseFolder, filepath) : filepath;

                if (!File.Exists(tempfilepath))
                {
                    throw new ArgumentNullException("File does not exits");
                }

                // Returns null, not empty, on any failure.
                return File.ReadAllText(tempfilepath);

            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.GetAllMessages());
                SELDANOR.SSMS.Extension.Logger.Error(ex);
                return null;
            }

        }

        /// <summary>
        /// An empty path counts as an error and shows a message, unlike a missing file, which
        /// simply returns false.
        /// </summary>
        public bool DoesFileExist(string filepath, bool useBaseFolder = false)
        {

            try
            {
                //dont need the base folder as it will already contain the base folder 

                if (string.IsNullOrWhiteSpace(filepath))
                {
                    throw new SELDANOR.Common.HandledException("Filepath is empty");
                }

                var tempfilepath = useBaseFolder ? Path.Combine(BaseFolder, filepath) : filepath;

                return File.Exists(tempfilepath);

            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.GetAllMessages());
                SELDANOR.SSMS.Extension.Logger.Error(ex);
                return false ;
            }


        }

        /// <summary>
        /// Null content writes an empty file; an existing file is overwritten.
        /// </summary>
        public bool SaveContentToFile(string filepath, string content, bool useBaseFolder = false)
        {
            try
            {
                //dont need the base folder as it will already contain the base folder 
                if (string.IsNullOrWhiteSpace(filepath))
                {
                    throw new SELDANOR.Common.HandledException("Filepath is empty");
                }

                var tempfilepath = useBaseFolder ? Path.Combine(BaseFolder, filepath) : filepath;

                //allow empty content as the file could already exist

                File.WriteAllText(tempfilepath, content == null ? string.Empty : content);
                return true;

            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.GetAllMessages());
                SELDANOR.SSMS.Extension.Logger.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// Only the new path is checked for blank; a blank old path fails inside Path.Combine or
        /// Path.GetFullPath and returns false.
        /// </summary>
        public bool SaveContenToFileAs(string oldfilepath, string newfilepath, string content, bool deleteOldFile, bool useBaseFolder = false)
        {

            try
            {

                //dont need the base folder as it will already contain the base folder 

                if (string.IsNullOrWhiteSpace(newfilepath))
                {
                    throw new SELDANOR.Common.HandledException("Filepath is empty");
                }

                var tempnewfilepath = useBaseFolder ? Path.Combine(BaseFolder, newfilepath) : newfilepath;
                var tempoldfilepath = useBaseFolder ? Path.Combine(BaseFolder, oldfilepath) : oldfilepath;

                // The new file is written before the old one is deleted, so a failed write keeps
                // the old file.
                File.WriteAllText(tempnewfilepath, content);

                if (deleteOldFile && !string.Equals(Path.GetFullPath(tempoldfilepath), Path.GetFullPath(tempnewfilepath), StringComparison.OrdinalIgnoreCase))
                {
                    //delete erwrite new file 
                    File.Delete(tempoldfilepath);
                }
                return true;

            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.GetAllMessages());
                SELDANOR.SSMS.Extension.Logger.Error(ex);
                return false;
            }


        }

        /// <summary>
        /// Returns false both for a missing file and for an error, so callers cannot tell them
        /// apart.
        /// </summary>
        public bool DeleteFile(string filepath, bool useBaseFolder = false)
        {
            try
            {
                //dont need the base folder as it will already contain the base folder 
                if (string.IsNullOrWhiteSpace(filepath))
                {
                    throw new SELDANOR.Common.HandledException("Filepath is empty");
                }

                var tempfilepath = useBaseFolder ? Path.Combine(BaseFolder, filepath) : filepath;

                if (File.Exists(tempfilepath))
                {
                    File.Delete(tempfilepath);
                    return true;
                }

                return false;

            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.GetAllMessages());
                SELDANOR.SSMS.Extension.Logger.Error(ex);
                return false;
            }

        }

        #endregion
    }
}
