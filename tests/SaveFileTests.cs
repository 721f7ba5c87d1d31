using System.IO;
using Xunit;

public class SaveFileTests
{
	[Fact]
	public void EncryptedSaveReadsBackThroughXmlHelpers()
	{
		string path = Path.GetTempFileName();
		string xml = "<section><version value=\"0.1.02\"/><world><main date=\"06/01/2016 08:00:00\" loc=\"l2_forest\"/></world></section>";
		File.WriteAllText(path, ProtectionManager.Encrypt(xml));

		Assert.DoesNotContain("l2_forest", File.ReadAllText(path));
		Assert.Equal("0.1.02", XML.GetValueFromXML(path, "version", "value"));
		Assert.Equal("l2_forest", XML.getValueFromSingleNode(path, "world", "main", "loc"));
	}
}
