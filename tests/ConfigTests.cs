/*
 * Loads Config from XML written as a resource and checks its typed lookups. LoadConfig wraps the
 * given elements in a Config root, adds a Config component and requires Load to succeed. The tests
 * cover entries, lists and dictionaries per type, the input that parsing rejects, and which of two
 * Config components survives.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using Xunit;

public class ConfigTests : WorldTest
{
	private Config LoadConfig(string body)
	{
		WriteResource("XML/GameConfig.xml", "<Config>" + body + "</Config>");
		Config config = new GameObject("Config").AddComponent<Config>();
		Assert.True(config.Load());
		return config;
	}

	[Fact]
	public void ReadsTypedValuesListsAndDictionaries()
	{
		// A German culture writes decimals with a comma, so reading 2.5 and 0.5 correctly shows
		// the values parse regardless of culture.
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		Config config = LoadConfig(
			"<Entry type='int' name='lives' value='3'/><Entry type='float' name='speed' value='2.5'/>" +
			"<List type='float' name='rates'><item value='0.5'/></List>" +
			"<Entry type='bool' name='fast' value='True'/><Entry type='string' name='title' value='go'/>" +
			"<List type='int' name='steps'><item value='1'/><item value='2'/></List>" +
			"<Dict type='string' name='names'><entry key='a' value='x'/></Dict>");
		Assert.Same(config, Config.Instance);
		Assert.Equal(3, config.GetValue<int>("lives"));
		Assert.Equal(2.5f, config.GetValue<float>("speed"));
		Assert.Equal(new List<float> { 0.5f }, config.GetList<float>("rates"));
		Assert.True(config.GetValue<bool>("fast"));
		Assert.Equal("go", config.GetValue<string>("title"));
		Assert.Equal(new List<int> { 1, 2 }, config.GetList<int>("steps"));
		Assert.Equal("x", config.GetDictionary<string>("names")["a"]);
		// A missing name gives the supplied default. Asking for a name under another type than it
		// was stored with gives that type's default or null, as with speed read as a double and
		// the int list steps read as floats.
		Assert.Equal(7, config.GetValue("missing", 7));
		Assert.Equal(0.0, config.GetValue<double>("speed"));
		Assert.Null(config.GetList<float>("steps"));
	}

	[Fact]
	public void SkipsIncompleteUnparsableUnknownAndRepeatedEntries()
	{
		Config config = LoadConfig(
			"<Entry type='int' name='a' value='1'/><Entry type='int' name='a' value='2'/>" +
			"<Entry type='int' name='b' value=''/><Entry type='bool' name='c' value='yes'/>" +
			"<Entry type='long' name='d' value='4'/><Entry name='e' value='5'/>" +
			"<List type='int' name='bad'><item value='1'/><item value='x'/></List>" +
			"<Dict type='int' name='dup'><entry key='k' value='1'/><entry key='k' value='2'/></Dict>");
		// Of two entries named a, the first is kept. An empty value, an unparsable bool and an
		// unknown type such as long leave no entry. One bad item drops the whole list, and a
		// repeated key drops the whole dictionary.
		Assert.Equal(1, config.GetValue<int>("a"));
		Assert.Equal(-1, config.GetValue("b", -1));
		Assert.False(config.GetValue<bool>("c"));
		Assert.Equal(-1, config.GetValue("d", -1));
		Assert.Null(config.GetList<int>("bad"));
		Assert.Null(config.GetDictionary<int>("dup"));
	}

	[Fact]
	public void ASecondConfigGivesWayToTheFirst()
	{
		Config first = LoadConfig("<Entry type='int' name='a' value='1'/>");
		GameObject second = new GameObject("Second");
		second.AddComponent<Config>();
		// After one Step the second Config has been destroyed, so its GameObject tests false, and
		// the first remains Instance.
		Player.Step();
		Assert.False(second);
		Assert.Same(first, Config.Instance);
	}
}
