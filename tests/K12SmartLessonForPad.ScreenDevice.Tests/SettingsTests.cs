using K12SmartLessonForPad.ScreenDevice.Managers;
using K12SmartLessonForPad.ScreenDevice.Models;
using K12SmartLessonForPad.ScreenDevice.Models.Constants;
using K12SmartLessonForPad.ScreenDevice.Utilities;
using K12SmartLessonForPad.ScreenDevice.ViewModels.Login;
using System;
using System.IO;
using System.Net.NetworkInformation;
using System.Text;
using Xunit;

namespace K12SmartLessonForPad.ScreenDevice.Tests
{
    /// <summary>
    /// Group number and network card settings in Config/CustomerSetting.xml, and GZip.
    /// </summary>
    [Collection("PadNetwork")]
    public class SettingsTests : IDisposable
    {
        private static readonly string SettingFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config", "CustomerSetting.xml");

        public void Dispose()
        {
            File.Delete(SettingFile);
        }

        [Fact]
        public void GroupNumberIsSavedAndReadBack_AndANonNumberReadsAsNull()
        {
            CustomerSettingManager.SetGroupNumber(7);
            Assert.Equal(7, CustomerSettingManager.GetGroupNumber());

            CustomerSettingManager.WriteNode("Group", "Number", "seven");
            Assert.Null(CustomerSettingManager.GetGroupNumber());
        }

        [Fact]
        public void NetworkInterfaceIdIsSavedAndReadBack_AndBlankReadsAsNull()
        {
            CustomerSettingManager.SetSelectedNetworkInterfaceInfoId("{ADAPTER-1}");
            Assert.Equal("{ADAPTER-1}", CustomerSettingManager.GetSelectedNetworkInterfaceInfoId());

            CustomerSettingManager.SetSelectedNetworkInterfaceInfoId("  ");
            Assert.Null(CustomerSettingManager.GetSelectedNetworkInterfaceInfoId());
        }

        [Fact]
        public void ChoosingANetworkCardSavesItsIdAndMakesItCurrent()
        {
            var previous = CacheData.CurrentNetwork;
            var card = new NetworkInterfaceInfo("测试网卡", "127.0.0.1", NetworkInterfaceType.Ethernet, "{TEST-CARD}");
            var viewModel = new NetworkSelectViewModel { SelectedNetworkViewModel = new NetworkSelectViewModel.NetworkViewModel(card) };
            try
            {
                viewModel.WifiSelectionChanged();

                Assert.Same(card, CacheData.CurrentNetwork);
                Assert.Equal("{TEST-CARD}", CustomerSettingManager.GetSelectedNetworkInterfaceInfoId());
            }
            finally
            {
                CacheData.CurrentNetwork = previous;
            }
        }

        [Fact]
        public void GZipRoundTrip_AndBadInputGivesNull()
        {
            var data = Encoding.UTF8.GetBytes(new string('帧', 5000));
            Assert.Equal(data, GZipHelper.DecompressByte(GZipHelper.CompressByte(data)));
            Assert.Null(GZipHelper.DecompressByte(new byte[] { 1, 2, 3, 4 }));
        }
    }
}
