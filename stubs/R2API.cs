// Stand-in for R2API's language module: loads the .language files in its plugin folder.
using System.Collections.Generic;
using System.IO;
using BepInEx;
using Newtonsoft.Json;
using RoR2;

namespace R2API
{
	[BepInPlugin("com.bepis.r2api.language", "R2API.Language", "1.0.0")]
	public class LanguageAPI : BaseUnityPlugin
	{
		// Each file maps a language name to its tokens and their text.
		public void Awake()
		{
			foreach (string file in Directory.GetFiles(Path.GetDirectoryName(Info.Location), "*.language", SearchOption.AllDirectories))
				foreach ((string language, Dictionary<string, string> strings) in JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, string>>>(File.ReadAllText(file)))
					foreach ((string token, string text) in strings)
						Language.GetOrCreateLanguage(language).SetStringByToken(token, text);
		}
	}
}
