using System.Linq;
using SwitchApp.Bluetooth;
using SwitchApp.Page.CommandSwitch;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xunit;

namespace SwitchApp.Tests
{
	[Collection("app")]
	public class StartJobsTests
	{
		[Fact]
		public void TheDemoOpensTheMainPageWithItsGroups()
		{
			OnOffPage onOff = AppHost.StartDemo();

			Assert.True(AppHost.Wait(() => onOff.FindByName<SfListView>("lvGroupes").ItemsSource?.Cast<object>().Count() > 1));
		}

		[Fact]
		public void AnAdminQrCodeInitialisesTheNetworkAndAssociatesTheLamps()
		{
			AppHost.StartBluetooth(3);

			Assert.Equal(3, BluetoothService.GetInstance().GetIlluminations().Count(l => l.IsAssociated));
		}
	}
}
