/*
 * Checks through a subclass that counts saves that the settings form's apply and OK buttons save
 * only pending changes. Apply saves and then disables itself. OK saves only when something
 * changed, then sets an OK result and hides the form.
 */
using System.Windows.Forms;
using Xunit;

namespace i4ClientCore.Tests
{
    /// <summary>
    /// Shares the Forms collection, so xUnit runs these tests one after another and never alongside
    /// other form tests.
    /// </summary>
    [Collection("Forms")]
    public class SettingsFormTests
    {
        private class CountingSettingsForm : SettingsForm
        {
            public int Saves;

            /// <summary>
            /// Replaces the real save with a counter, so tests see how often a save ran and nothing
            /// is written.
            /// </summary>
            protected override void SaveSettings()
            {
                Saves++;
            }

            public void Change()
            {
                IsDirty = true;
            }

            public Button Save { get { return buttonApply; } }

            public Button SaveAndClose { get { return buttonOK; } }
        }

        [Fact]
        public void SaveThenSaveAndCloseSaveEachChange()
        {
            CountingSettingsForm form = new CountingSettingsForm();
            form.Show();
            Assert.Equal(16, form.Icon.Width);

            form.Change();
            Assert.True(form.Save.Enabled);
            form.Save.PerformClick();
            Assert.Equal(1, form.Saves);
            Assert.False(form.Save.Enabled);

            form.Change();
            form.SaveAndClose.PerformClick();
            Assert.Equal(2, form.Saves);
            Assert.Equal(DialogResult.OK, form.DialogResult);
            Assert.False(form.Visible);
        }

        [Fact]
        public void SaveAndCloseWithoutChangeDoesNotSave()
        {
            CountingSettingsForm form = new CountingSettingsForm();
            form.Show();
            form.SaveAndClose.PerformClick();
            Assert.Equal(0, form.Saves);
            Assert.Equal(DialogResult.OK, form.DialogResult);
        }
    }
}
