using System;
using System.IO;
using System.Threading.Tasks;
using PCLStorage;
using Xunit;
using ZXing;
using ZXing.Common;
using ZXing.Net.Mobile.Forms;

namespace SwitchApp.Tests
{
	// In the app's collection: the app's own storage setting is borrowed for a moment, then given back.
	[Collection("app")]
	public class ScannerAndStorageTests
	{
		[Fact]
		public void TheScannerDecodesAQrCodeFrameAndReportsItsText()
		{
			// network "12345678", its byte-sum checksum A4, the admin mark
			var writer = new BarcodeWriterPixelData { Format = BarcodeFormat.QR_CODE, Options = new EncodingOptions { Width = 240, Height = 240 } };
			var frame = writer.Write("12345678-A4;admin");
			var scanner = new ZXingScannerView { IsScanning = true };
			string scanned = null;
			scanner.OnScanResult += result => scanned = result.Text;

			scanner.SendFrame(frame.Pixels, frame.Width, frame.Height);

			Assert.Equal("12345678-A4;admin", scanned);
		}

		[Fact]
		public async Task GroupsXmlWrittenToLocalStorageIsReadBackThenDeleted()
		{
			string folder = Path.Combine(Path.GetTempPath(), "switchapp-storage-" + Guid.NewGuid().ToString("N"));
			string before = Environment.GetEnvironmentVariable("SWITCHAPP_STORAGE");
			Environment.SetEnvironmentVariable("SWITCHAPP_STORAGE", folder);
			try
			{
				IFolder storage = FileSystem.Current.LocalStorage;
				const string groups = "<xmlItems><xmlItem name=\"Groupe n°1\" value=\"Cuisine\" /></xmlItems>";
				await (await storage.CreateFileAsync("groups.xml", CreationCollisionOption.ReplaceExisting)).WriteAllTextAsync(groups);

				Assert.Equal(ExistenceCheckResult.FileExists, await storage.CheckExistsAsync("groups.xml"));
				IFile file = await storage.GetFileAsync("groups.xml");
				Assert.Equal(groups, await file.ReadAllTextAsync());
				await file.DeleteAsync();
				Assert.Equal(ExistenceCheckResult.NotFound, await storage.CheckExistsAsync("groups.xml"));
			}
			finally
			{
				Environment.SetEnvironmentVariable("SWITCHAPP_STORAGE", before);
				Directory.Delete(folder, true);
			}
		}
	}
}
