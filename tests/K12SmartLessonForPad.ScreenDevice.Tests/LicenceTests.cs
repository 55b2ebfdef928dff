using K12SmartLessonForPad.ScreenDevice.Managers;
using K12SmartLessonForPad.ScreenDevice.Models;
using K12SmartLessonForPad.ScreenDevice.Models.Constants;
using K12SmartLessonForPad.ScreenDevice.ViewModels.Activate;
using LicenceServer;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace K12SmartLessonForPad.ScreenDevice.Tests
{
    /// <summary>
    /// The licence check against the refusing stand-in. No test writes an activation record;
    /// the machine code and server records the program makes are removed again.
    /// </summary>
    [Collection("Licence")]
    public class LicenceTests : IDisposable
    {
        private static readonly string ConfigFolder = Path.Combine(Path.GetPathRoot(System.Windows.Forms.Application.StartupPath), ".SmartLessonConfig");
        private readonly bool _folderExisted = Directory.Exists(ConfigFolder);
        private readonly RefusingLicenceServer _server = new RefusingLicenceServer(new Uri(GlobalConfigConstant.SoftwareBindUrl).Port);

        public LicenceTests()
        {
            Assert.Null(ActivateManager.Instance.GetActivateInfo());
            _server.Start();
        }

        public void Dispose()
        {
            _server.Stop();
            if (!_folderExisted && Directory.Exists(ConfigFolder))
            {
                Directory.Delete(ConfigFolder, true);
            }
        }

        [Fact]
        public void WithoutARecordTheStatusIsNotActivated()
        {
            var status = ActivateManager.Instance.CheckActivateStatus();
            Assert.False(status.IsVaild);
            Assert.Equal("未激活", status.Msg);
        }

        [Fact]
        public async Task ActivateReturnsTheServersRefusal_AndWritesNoActivationRecord()
        {
            var result = await ActivateManager.Instance.Activate("CODE-123", string.Empty);

            Assert.False(result.IsVaild);
            Assert.Equal(RefusingLicenceServer.RefusalMessage, result.ErrorMsg);
            Assert.Equal(1, _server.Requests);
            Assert.Null(ActivateManager.Instance.GetActivateInfo());
        }

        [Fact]
        public void ActivatingViewModelRaisesFailedOnRefusal_AndSendsNothingForABlankCode()
        {
            var viewModel = new ActivatingViewModel();
            var failed = new ManualResetEventSlim();
            viewModel.OnActivateFailed += () => failed.Set();
            viewModel.OnActivteSuccess += () => throw new InvalidOperationException("refused code activated");

            viewModel.ActivateCode = "  ";
            viewModel.Activate();
            Assert.False(failed.Wait(500));
            Assert.Equal(0, _server.Requests);

            viewModel.ActivateCode = "CODE-123";
            viewModel.Activate();
            Assert.True(failed.Wait(5000));
        }

        [Fact]
        public async Task AClosedPortGivesANetworkFailure()
        {
            var url = GlobalConfigConstant.SoftwareBindUrl;
            GlobalConfigConstant.SoftwareBindUrl = "http://127.0.0.1:1/v1/group/binding";
            try
            {
                var result = await ActivateManager.Instance.Activate("CODE-123", string.Empty);
                Assert.Equal(ServerVerifyResult.ErrorType.Network, result.Type);
                Assert.False(result.IsVaild);
            }
            finally
            {
                GlobalConfigConstant.SoftwareBindUrl = url;
            }
        }
    }
}
