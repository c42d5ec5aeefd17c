/*
 * Runs the backup control through a fixed chain: add the folder, create a snapshot, map the file
 * into it, then copy it out. Each step runs only while the previous one returned zero, so the
 * first nonzero code becomes the process exit code.
 */
namespace AlneNor.Example
{
    using System;

    /// <summary>
    /// Backs up one file through the backup control: AlneNor.Example folder file destination.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 3)
            {
                Console.Error.WriteLine("usage: AlneNor.Example.exe <folder> <file in that folder> <destination>");
                return 2;
            }

            LorreTiaBackupControl control = new LorreTiaBackupControlStandIn();
            Console.WriteLine("SetLicense: {0}", control.SetLicense(string.Empty));

            string snapshotName = null;
            int result = control.AddFolderToSnapshot(args[0]);
            if (result == 0)
            {
                result = control.CreateSnapshot(30000);
            }

            if (result == 0)
            {
                // snapshotName starts null and is filled through ref, and CopyLockedFile reads it
                // only after this call has returned zero.
                result = control.GetFileName(args[1], ref snapshotName);
            }

            if (result == 0)
            {
                result = control.CopyLockedFile(snapshotName, args[2]);
            }

            // The log is printed and CleanUp is called whether or not a step failed.
            Console.Write(control.GetLog());
            control.CleanUp();
            return result;
        }
    }
}
