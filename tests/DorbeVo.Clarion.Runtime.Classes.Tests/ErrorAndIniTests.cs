/*
 * xunit tests for the runtime's error state and INI file access. The ErrData tests check that
 * codes carry their messages, that InvalidClarionOperationException formats plain and file errors,
 * and that PushErrors and PopErrors restore the error on threads other than the one that first
 * used ErrData. Each INI test works in a fresh temporary directory that is deleted in finally.
 * Together they cover case-insensitive lookups, accented text, missing sections and entries, and
 * what a write does while another handle blocks reading or writing.
 */
using System;
using System.IO;
using System.Threading;
using Clarion;
using Clarion.RTL;
using Xunit;

// Mono on this machine can crash when test classes load assemblies on several threads at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DorbeVo.Clarion.Runtime.Classes.Tests
{
    public class ErrDataTests
    {
        [Fact]
        public void CodesCarryTheirMessages()
        {
            // noRecord is code 33, and the code brings its message with it.
            ErrData.SetError(ErrData.noRecord);
            Assert.Equal(33, ErrData.CurrentErrorCode);
            Assert.Equal("No record is available", ErrData.CurrentError);
            // A code with no message falls back to naming the number.
            ErrData.SetError(999);
            Assert.Equal("Unknown error code 999", ErrData.CurrentError);
            ErrData.ClearError();
            Assert.Equal(0, ErrData.CurrentErrorCode);

            // A bare code gives "Error N: text", and adding a file error code and text appends
            // them in parentheses. For code 90 the message is the file error alone.
            Assert.Equal("Error 2: File not found", new InvalidClarionOperationException(2).Message);
            Assert.Equal("Error 5: Access denied (file error 13: locked)",
                new InvalidClarionOperationException(5, "13", "locked").Message);
            Assert.Equal("File error 13: disk full", new InvalidClarionOperationException(90, "13", "disk full").Message);
        }

        [Fact]
        public void PushAndPopWorkOnEveryThread()
        {
            // The worker reports back through these captured locals, and Join below makes its
            // writes visible before the asserts.
            Exception failure = null;
            int restored = -1;
            // The first thread to touch ErrData may be any; two fresh threads make sure at least
            // one is not it.
            for (int i = 0; i < 2; i++)
            {
                Thread t = new Thread(() =>
                {
                    // Caught here because an exception on another thread does not show up in xunit
                    // as a failure of this test; the assertion on failure does that job instead.
                    try
                    {
                        // recordNotFound is code 35, the value PopErrors must bring back after
                        // fileNotFound has replaced it.
                        ErrData.SetFileError(ErrData.recordNotFound, "people.dat");
                        ErrData.PushErrors();
                        ErrData.SetError(ErrData.fileNotFound);
                        ErrData.PopErrors();
                        restored = ErrData.CurrentErrorCode;
                    }
                    catch (Exception e)
                    {
                        failure = e;
                    }
                });
                t.Start();
                t.Join();
                Assert.Null(failure);
                Assert.Equal(35, restored);
            }
        }
    }

    public class IniTests
    {
        [Fact]
        public void WriteThenReadBack()
        {
            // A unique directory per run keeps tests from sharing an INI file or finding one left
            // behind.
            string dir = Path.Combine(Path.GetTempPath(), "claini-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string file = Path.Combine(dir, "app.ini");
            // Written with ClaString's encoding so that the accented character comes back
            // unchanged through the reader.
            File.WriteAllText(file, "; settings\r\n[Main]\r\nName=First\r\nCity=M\u00e1laga", ClaString.GetEncoding());
            try
            {
                IniFileReader reader = new IniFileReader(file);
                // Section and key are matched without regard to case.
                Assert.Equal("First", reader.Entry("main", "NAME"));
                Assert.Equal("M\u00e1laga", reader.Entry("Main", "City"));
                // Closing a writer that changed nothing leaves the file as it is.
                new IniFileWriter(file, false).Close();
                Assert.Equal("; settings\r\n[Main]\r\nName=First\r\nCity=M\u00e1laga", File.ReadAllText(file, ClaString.GetEncoding()));

                IniFileWriter writer = new IniFileWriter(file, true);
                writer.Write("Main", "Name", "Second");
                // Writing to a section that does not exist yet adds it.
                writer.Write("Window", "Width", "640");
                string text = File.ReadAllText(file, ClaString.GetEncoding());
                Assert.Contains("Name=Second", text);
                // Accented text is written back as it was read.
                Assert.Contains("City=M\u00e1laga", text);
                Assert.Contains("[Window]", text);
                Assert.Contains("; settings", text);

                // The reader was created before these writes and still returns the entry the
                // writer added.
                Assert.Equal("640", reader.Entry("Window", "Width"));
                Assert.True(reader.Exists("Window", "Width"));
                writer.Delete("Window", "Width");
                Assert.False(reader.Exists("Window", "Width"));

                // A missing section and a missing key in an existing section raise different
                // exceptions.
                NoSectionException ns = Assert.Throws<NoSectionException>(() => reader.Entry("Missing", "Name"));
                Assert.Contains("Missing", ns.Message);
                Assert.Throws<NoEntryException>(() => reader.Entry("Main", "Missing"));

                // A file that cannot be created reports why, on reading and on writing.
                string lost = Path.Combine(dir, "missing", "app.ini");
                // Each lambda covers both construction and the call, so the IOException may come
                // from either.
                Assert.ThrowsAny<IOException>(() => new IniFileReader(lost).Entry("Main", "Name"));
                Assert.ThrowsAny<IOException>(() => new IniFileWriter(lost, true).Write("Main", "Name", "First"));
            }
            finally
            {
                // Removes the directory and everything in it, even when an assertion failed.
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void WriteWhileTheFileCannotBeReadKeepsItsEntries()
        {
            string dir = Path.Combine(Path.GetTempPath(), "claini-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string file = Path.Combine(dir, "app.ini");
            File.WriteAllText(file, "[Main]\r\nName=First\r\n");
            try
            {
                IniFileWriter writer = new IniFileWriter(file, true);
                // Another holder lets the file be written but not read.
                using (new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.Write))
                {
                    try
                    {
                        // Whether or not this throws, the file must still hold Name=First
                        // afterwards.
                        writer.Write("Window", "Width", "640");
                    }
                    catch (Exception)
                    {
                        // PUTINI drops a failed write the same way.
                    }
                }
                Assert.Contains("Name=First", File.ReadAllText(file));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void AFailedWriteStillSeesLaterOutsideChanges()
        {
            string dir = Path.Combine(Path.GetTempPath(), "claini-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string file = Path.Combine(dir, "app.ini");
            File.WriteAllText(file, "[Main]\r\nName=First\r\n");
            try
            {
                IniFileReader reader = new IniFileReader(file);
                IniFileWriter writer = new IniFileWriter(file, true);
                // Another holder lets the file be read but not written.
                using (new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    // The open handle shares only reading, so the writer cannot open the file and
                    // has to fail with an IOException.
                    Assert.ThrowsAny<IOException>(() => writer.Write("Main", "Name", "Second"));
                }
                // Written from outside the reader and writer, after the blocking handle is closed.
                File.WriteAllText(file, "[Main]\r\nName=Outside\r\n");
                string seen = null;
                // Polls up to 50 times, 100 ms apart (about five seconds), and stops once the
                // value appears, so a reader that picks up outside changes with some delay still
                // passes.
                for (int i = 0; i < 50 && seen != "Outside"; i++)
                {
                    Thread.Sleep(100);
                    seen = reader.Entry("Main", "Name");
                }
                Assert.Equal("Outside", seen);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
