// Stand-in for the COM backup component behind LorreTiaBackupControl. The component is a COM
// server that cannot be had here, and Mono has no COM; this managed class implements the interop
// interface and does the file work on this machine. SetLicense always refuses: no key exists or
// is accepted.
namespace AlneNor
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Text;

    /// <summary>
    /// Managed stand-in for the backup control. Every call returns 0 on success and a non-zero
    /// code on failure, and is written to the log.
    /// </summary>
    public class LorreTiaBackupControlStandIn : LorreTiaBackupControl
    {
        private const int Refused = 1;
        private const int NotFound = 2;
        private const int Failed = 3;

        private readonly List<string> folders = new List<string>();
        private readonly Dictionary<string, string> snapshotFolders = new Dictionary<string, string>();
        private readonly StringBuilder log = new StringBuilder();
        private string snapshotFolder;
        private string lockName;

        /// <summary>
        /// Always refused: the stand-in knows no licence key.
        /// </summary>
        public int SetLicense(string license)
        {
            return this.Log(Refused, "SetLicense", license);
        }

        /// <summary>
        /// Remembers an existing folder, without a trailing separator, for the next snapshot.
        /// </summary>
        public int AddFolderToSnapshot(string folder)
        {
            if (!Directory.Exists(folder))
            {
                return this.Log(NotFound, "AddFolderToSnapshot", folder);
            }

            this.folders.Add(Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar));
            return this.Log(0, "AddFolderToSnapshot", folder);
        }

        /// <summary>
        /// Copies the remembered folders' files, as they are now, into a snapshot folder under the
        /// temp directory. Files held open by another handle are read through FileShare.ReadWrite.
        /// </summary>
        public int CreateSnapshot(int timeout)
        {
            if (this.folders.Count == 0)
            {
                return this.Log(NotFound, "CreateSnapshot", timeout);
            }

            this.snapshotFolder = Path.Combine(Path.GetTempPath(), "LorreTiaSnapshot-" + Guid.NewGuid().ToString("N"));
            try
            {
                for (int i = 0; i < this.folders.Count; i++)
                {
                    string target = Path.Combine(this.snapshotFolder, i.ToString());
                    foreach (string file in Directory.GetFiles(this.folders[i], "*", SearchOption.AllDirectories))
                    {
                        string copy = Path.Combine(target, file.Substring(this.folders[i].Length).TrimStart(Path.DirectorySeparatorChar));
                        Directory.CreateDirectory(Path.GetDirectoryName(copy));
                        CopyShared(file, copy);
                    }

                    this.snapshotFolders[this.folders[i]] = target;
                }
            }
            catch (IOException)
            {
                return this.Log(Failed, "CreateSnapshot", timeout);
            }

            return this.Log(0, "CreateSnapshot", timeout);
        }

        /// <summary>
        /// Sets fileNameOut to the path of fileIn inside the snapshot.
        /// </summary>
        public int GetFileName(string fileIn, ref string fileNameOut)
        {
            string fullName = Path.GetFullPath(fileIn);
            foreach (KeyValuePair<string, string> pair in this.snapshotFolders)
            {
                if (fullName.StartsWith(pair.Key + Path.DirectorySeparatorChar, StringComparison.Ordinal))
                {
                    fileNameOut = pair.Value + fullName.Substring(pair.Key.Length);
                    return this.Log(0, "GetFileName", fileIn, fileNameOut);
                }
            }

            return this.Log(NotFound, "GetFileName", fileIn, fileNameOut);
        }

        /// <summary>
        /// Copies a file that another handle may hold open.
        /// </summary>
        public int CopyLockedFile(string fromFile, string toFile)
        {
            try
            {
                CopyShared(fromFile, toFile);
            }
            catch (IOException)
            {
                return this.Log(Failed, "CopyLockedFile", fromFile, toFile);
            }
            catch (UnauthorizedAccessException)
            {
                return this.Log(Failed, "CopyLockedFile", fromFile, toFile);
            }

            return this.Log(0, "CopyLockedFile", fromFile, toFile);
        }

        public void SetLock(string name)
        {
            this.lockName = name;
            this.Log(0, "SetLock", name);
        }

        /// <summary>
        /// The stand-in knows no procedure, so every call is refused.
        /// </summary>
        public int InvokeProcedure(int id, string parameters)
        {
            return this.Log(Refused, "InvokeProcedure", id, parameters);
        }

        public string GetLog()
        {
            return this.log.ToString();
        }

        /// <summary>
        /// Deletes the snapshot folder.
        /// </summary>
        public int CleanUp()
        {
            if (this.snapshotFolder != null && Directory.Exists(this.snapshotFolder))
            {
                Directory.Delete(this.snapshotFolder, true);
            }

            this.snapshotFolder = null;
            this.snapshotFolders.Clear();
            return this.Log(0, "CleanUp");
        }

        private static void CopyShared(string fromFile, string toFile)
        {
            using (FileStream source = new FileStream(fromFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
            using (FileStream target = new FileStream(toFile, FileMode.Create, FileAccess.Write))
            {
                source.CopyTo(target);
            }
        }

        private int Log(int result, string call, params object[] args)
        {
            this.log.AppendFormat("{0}({1}) = {2}", call, string.Join(", ", args), result).AppendLine();
            return result;
        }
    }
}
