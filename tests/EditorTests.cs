/*
 * Runs the editor holder for the hero configs, then reloads the file it saved.
 */
using System.IO;
using System.Linq;
using GamePlayer;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class EditorTests : EngineTest
	{
		[Fact]
		public void HolderLoadsValidatesAndSavesItsConfig()
		{
			var output = new StringWriter();

			// Exit code 0; the writer receives a validation line and then the saved path.
			Assert.Equal(0, Editor.Run("HeroConfigsEditable", output));

			string[] lines = output.ToString().Split('\n').Select(l => l.TrimEnd('\r')).ToArray();
			Assert.Equal("Validate: ok; message: ", lines[0]);
			string path = lines[1].Substring("Saved: ".Length);
			Assert.Equal(Path.Combine(Application.dataPath, "Resources", "XML", "HeroConfigs.xml"), Path.GetFullPath(path));
			// An empty root lets XML.Load open the saved path as given.
			XML.RootDirectory = string.Empty;
			HeroConfigs saved = XML.Load<HeroConfigs>(path, false);
			// The saved file must keep the same hero types, in the same order.
			Assert.Equal(DataBase.Load<HeroConfigs>().Configs.Select(c => c.HeroType), saved.Configs.Select(c => c.HeroType));
		}
	}
}
