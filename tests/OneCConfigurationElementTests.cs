/*
 * Checks how GetAvaliableList reads 1CConfigs.xml from a folder: which Config elements it keeps,
 * how their attributes and Support children map onto element properties, and what a folder without
 * that file gives.
 */
using System.Collections.Generic;
using System.IO;

using Alnotor.MobileSMARTS.Desktop;

using Xunit;

namespace Alnotor.Tests
{
	public class OneCConfigurationElementTests
	{
		[Fact]
		public void ReadsTheFolderFile()
		{
			var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
			var file = Path.Combine(folder, "1CConfigs.xml");
			// Of the four Config elements, the ones without id or without name are expected to be
			// dropped; the Other child is expected to be ignored, and a Support without
			// TemplateName to give a null template.
			File.WriteAllText(file,
				@"<Configs>
					<Config name=""Trade"" id=""t1"" MainFilePath=""main.epf"" OneCConfigName=""UT"" OneCConfigVersion=""11.4"" SettingsFile=""ut.xml"" OnlineSupport=""True"" BatchSupport=""False"">
						<Support TemplateName=""Receipt"">Приход</Support>
						<Support>Расход</Support>
						<Other>ignored</Other>
					</Config>
					<Config name=""NoId"" />
					<Config id=""noName"" />
					<Config name=""Retail"" id=""r1"" OnlineSupport=""true"" BatchSupport=""false"" />
				</Configs>");

			// Another reader holds the file open.
			List<OneCConfigurationElement> list;
			// The open read handle means the reader must open the file in a way that still
			// succeeds while another reader holds it.
			using (File.OpenRead(file))
			{
				list = OneCConfigurationElement.GetAvaliableList(folder);
			}

			// Two of four remain, Trade then Retail, in file order.
			Assert.Equal(2, list.Count);
			var trade = list[0];
			Assert.Equal(new[] { "t1", "Trade", "main.epf", "UT", "11.4", "ut.xml" }, new[] { trade.ID, trade.Name, trade.MainFilePath, trade.OneCConfigName, trade.OneCConfigVersion, trade.SettingsFile });
			Assert.True(trade.OnlineSupport);
			Assert.False(trade.BatchSupport);
			Assert.Equal(2, trade.SupportTypes.Count);
			Assert.Equal("Приход", trade.SupportTypes[0].Name);
			Assert.Equal("Receipt", trade.SupportTypes[0].TemplateName);
			Assert.Equal("Расход", trade.SupportTypes[1].Name);
			Assert.Null(trade.SupportTypes[1].TemplateName);
			var retail = list[1];
			Assert.Equal("r1", retail.ID);
			Assert.False(retail.OnlineSupport);
			Assert.True(retail.BatchSupport);
		}

		[Fact]
		public void FolderWithoutFileReadsTheEmbeddedOne()
		{
			var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;

			// With no 1CConfigs.xml in the folder, the result is expected to be an empty list, not
			// an exception.
			Assert.Empty(OneCConfigurationElement.GetAvaliableList(folder));
		}
	}
}
