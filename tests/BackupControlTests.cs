/*
 * Tests a backup control's snapshot workflow and its COM surface. The first test keeps a file open
 * for writing, then calls SetLicense, AddFolderToSnapshot, CreateSnapshot, GetFileName and
 * CopyLockedFile in that order, and checks the bytes of the copy. Zero counts as success for every
 * step except SetLicense. The second test compares DispId values member by member between the
 * dispatch interface and the class.
 */
namespace Tests
{
    using System.IO;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using AlneNor;
    using Xunit;

    public class BackupControlTests
    {
        [Fact]
        public void FileHeldOpenForWritingIsCopiedThroughTheSnapshot()
        {
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            string file = Path.Combine(folder, "held.log");
            string destination = Path.Combine(folder, "..", Path.GetRandomFileName());
            LorreTiaBackupControl control = new LorreTiaBackupControlStandIn();
            // FileShare.Read lets the control read the file while this handle still holds it open
            // for writing throughout the copy.
            using (FileStream writer = new FileStream(file, FileMode.Create, FileAccess.Write, FileShare.Read))
            {
                writer.Write(new byte[] { 1, 2, 3 }, 0, 3);
                writer.Flush();

                Assert.NotEqual(0, control.SetLicense("any key"));
                Assert.Equal(0, control.AddFolderToSnapshot(folder));
                Assert.Equal(0, control.CreateSnapshot(1000));
                string snapshotName = null;
                Assert.Equal(0, control.GetFileName(file, ref snapshotName));
                Assert.NotEqual(file, snapshotName);
                Assert.Equal(0, control.CopyLockedFile(snapshotName, destination));
            }

            // Checked after the writer is closed: the copy must hold exactly the three bytes
            // flushed before the snapshot was taken.
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(destination));
            Assert.Contains("SetLicense(any key) = 1", control.GetLog());
            Assert.Equal(0, control.CleanUp());
        }

        [Fact]
        public void EachMemberHasTheSameDispIdOnTheInterfaceAndTheClass()
        {
            foreach (MethodInfo method in typeof(_DLorreTiaBackupControl).GetMethods())
            {
                // GetMethod by name throws on an overloaded name, and returns null for a name the
                // class lacks, which then fails the test on the next line.
                MethodInfo classMethod = typeof(LorreTiaBackupControlClass).GetMethod(method.Name);
                Assert.Equal(method.GetCustomAttribute<DispIdAttribute>().Value, classMethod.GetCustomAttribute<DispIdAttribute>().Value);
            }
        }
    }
}
