/*
 * Checks the wizard as it first opens: the trial title; Office 365 chosen at index 5 with the
 * login page showing and both the source list and the IMAP group hidden; the saving-type drop-down
 * listing 32 options that end in IMAP; and the icon column of both lists giving each row its own
 * index.
 */
using System;
using System.Windows.Forms;
using BrightIdeasSoftware;
using Xunit;

namespace QuadeRio.Tests
{
    public class StartTests
    {
        [Fact]
        public void OpensInTheTrialUnderTheProductTitle()
        {
            using (WizardHarness harness = WizardHarness.Start())
                Assert.Equal("Calromex Office 365 Backup v4.0 (Trial)", harness.Ui(() => harness.Wizard.Text));
        }

        [Fact]
        public void OpensOnTheOffice365LoginPageAndDropsDownTheSavingOptions()
        {
            using (WizardHarness harness = WizardHarness.Start())
            {
                ObjectListView sources = harness.Get<ObjectListView>("objectListViewSource");
                Assert.Equal(5, harness.Get<int>("iListViewSelectedIndex"));
                Assert.Equal("Office 365", harness.Ui(() => sources.Items[sources.SelectedIndex].Text));
                Assert.Equal(0, harness.Ui(() => harness.Get<TabControl>("tabControlMsg").SelectedIndex));
                Assert.True(harness.Ui(() => harness.Get<TextBox>("textBoxEmailId").Visible && harness.Get<CheckBox>("checkBoxOffice365Impersonation").Visible));
                Assert.False(harness.Ui(() => sources.Visible || harness.Get<GroupBox>("groupBoxSourceIMAP").Visible));

                ObjectListView savingOptions = harness.Get<ObjectListView>("objectListViewSavingOptions");
                harness.Ui(() => harness.Get<TabControl>("tabControlMsg").SelectedIndex = 1);
                // The drop-down handler is invoked by name through reflection with an empty
                // EventArgs, as the control's event would call it.
                harness.Call("comboBoxSavingType_DropDown", harness.Get<ComboBox>("comboBoxSavingType"), EventArgs.Empty);
                Assert.True(harness.Ui(() => savingOptions.Visible));
                Assert.Equal(32, harness.Ui(() => savingOptions.Items.Count));
                // Index 31 is the last of the 32 rows.
                Assert.Equal("IMAP", harness.Ui(() => savingOptions.Items[31].Text));
            }
        }

        [Fact]
        public void EveryRowOfTheSourceAndSavingListsAsksForItsOwnIcon()
        {
            using (WizardHarness harness = WizardHarness.Start())
            {
                // The list asks a column for a row's icon whenever it draws the row, as often as
                // it draws it: each ask must give that row's position in the icon list.
                foreach (string list in new[] { "objectListViewSource", "objectListViewSavingOptions" })
                {
                    ObjectListView view = harness.Get<ObjectListView>(list);
                    OLVColumn column = harness.Ui(() => view.GetColumn(0));
                    // Two passes check that asking again gives the same answer. Rows 0 and 5 and
                    // the last row cover both ends and a middle position.
                    for (int pass = 0; pass < 2; pass++)
                        foreach (int row in new[] { 0, 5, harness.Ui(() => view.Items.Count) - 1 })
                            Assert.Equal(row, harness.Ui(() => column.ImageGetter(view.Items[row].Tag)));
                }
            }
        }
    }
}
