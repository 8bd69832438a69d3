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
    }
}
