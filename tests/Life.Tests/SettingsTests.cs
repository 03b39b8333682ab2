/*
 * Checks that Config values survive Save and Load, that MainForm shows the stored settings and
 * stores its own menu choices, and that starting play takes a snapshot when the setting asks for
 * one. Keeping wraps every test. It first loads the current stored settings into a separate
 * Config. Afterwards it saves those values back and reloads the shared global Config, so a test's
 * changes reach neither the user's settings nor later tests.
 */
using Life;
using Xunit;

namespace Life.Tests
{
    // The settings live in the registry (emulated by Mono under ~/.mono/registry); the user's own
    // values are put back after each test.
    public class SettingsTests
    {
        static void Keeping(System.Action test)
        {
            var keep = new Config();
            keep.Load();
            // The finally block restores the kept values even when an assertion throws. The reload
            // matters because PlayTakesASnapshotWhenSetTo changes the shared GlobalConfig instance
            // directly.
            try { test(); }
            finally { keep.Save(); GlobalConfig.__CLA_CVar_Config.Load(); }
        }

        [Fact]
        public void SettingsAreSavedAndLoadedBack()
        {
            Keeping(() =>
            {
                var c = new Config();
                c.StepSpeed.AssignString("ms250");
                c.UseBlur = 0;
                c.ShapshotOnPlay = 0;
                c.HiglightOldCells = 0;
                c.Save();

                var d = new Config();
                // Before Load, a new Config holds "ms50", so finding "ms250" after Load shows the
                // saved value was read; CLIP drops trailing spaces before comparing.
                Assert.Equal("ms50", Clarion.RTLProcs.CLIP((string) d.StepSpeed));
                d.Load();
                Assert.Equal("ms250", Clarion.RTLProcs.CLIP((string) d.StepSpeed));
                Assert.Equal(0, d.UseBlur);
                Assert.Equal(0, d.ShapshotOnPlay);
                Assert.Equal(0, d.HiglightOldCells);
            });
        }

        [Fact]
        public void MainWindowShowsTheLoadedSettingsAndSavesItsOwn()
        {
            Keeping(() =>
            {
                var c = new Config();
                c.StepSpeed.AssignString("ms250");
                c.UseBlur = 0;
                c.Save();

                var form = new MainForm();
                try
                {
                    // The stored "ms250" must reach the form when it is constructed: as the timer
                    // interval and as the checked menu item.
                    Assert.Equal(250, form.stepTimer.Interval);
                    Assert.True(form.ms250.Checked);
                    Assert.False(form.useBlurItem.Checked);

                    // The clicks pick "ms1000" and turn blur back on; showing and then closing the
                    // form is what the later Load expects to have saved them.
                    form.ms1000.PerformClick();
                    form.useBlurItem.PerformClick();
                    form.Show();
                    form.Close();
                }
                finally { form.Dispose(); }

                var d = new Config();
                d.Load();
                Assert.Equal("ms1000", Clarion.RTLProcs.CLIP((string) d.StepSpeed));
                Assert.Equal(1, d.UseBlur);
            });
        }

        [Fact]
        public void PlayTakesASnapshotWhenSetTo()
        {
            Keeping(() =>
            {
                var form = new MainForm();
                try
                {
                    GlobalConfig.__CLA_CVar_Config.ShapshotOnPlay = 0;
                    // With snapshots off, starting and stopping play must leave no snapshot.
                    form.Play(1);
                    form.Play(0);
                    Assert.Equal(0, form.LifeEngine.HasSnapshot());

                    GlobalConfig.__CLA_CVar_Config.ShapshotOnPlay = 1;
                    form.LifeEngine.SetCell(3, 3, 1);
                    form.Play(1);
                    form.Play(0);
                    Assert.Equal(1, form.LifeEngine.HasSnapshot());
                    Assert.True(form.restoreItem.Enabled);
                    // One step kills the lone cell at (3,3); it returns only if the restore item
                    // brings back the snapshot taken when play started.
                    form.LifeEngine.Step();
                    form.restoreItem.PerformClick();
                    Assert.Equal(1, form.LifeEngine.GetCell(3, 3));
                }
                finally { form.Dispose(); }
            });
        }
    }
}
