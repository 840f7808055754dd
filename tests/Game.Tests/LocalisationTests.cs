using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// J22: localisation (Language.Get/SwitchLanguage through the game's callers, LanguagePrefetch,
// TextSheet). The localisation library reads <code>.txt files from GAME_LOCALIZATION_DIR; each test
// writes its own files there and puts the folder and the language back afterwards.
public class LocalisationTests : GameTest
{
	sealed class LanguageFiles : IDisposable
	{
		readonly string folder = Path.Combine(Path.GetTempPath(), "game-languages-" + Guid.NewGuid().ToString("N"));
		readonly string previousFolder = Environment.GetEnvironmentVariable("GAME_LOCALIZATION_DIR");
		readonly LanguageCode previousLanguage = Language.CurrentLanguage();

		public LanguageFiles(Dictionary<string, string[]> files)
		{
			Directory.CreateDirectory(folder);
			foreach (KeyValuePair<string, string[]> file in files)
				File.WriteAllLines(Path.Combine(folder, file.Key + ".txt"), file.Value);
			Environment.SetEnvironmentVariable("GAME_LOCALIZATION_DIR", folder);
			// A new run: no language chosen yet.
			Language.SwitchLanguage(LanguageCode.NONE);
		}

		public void Dispose()
		{
			Environment.SetEnvironmentVariable("GAME_LOCALIZATION_DIR", previousFolder);
			Language.SwitchLanguage(previousLanguage);
			Directory.Delete(folder, true);
		}
	}

	static readonly Dictionary<string, string[]> Files = new Dictionary<string, string[]> {
		{ "EN", new[] { "LOADING=Loading...", "FAT CAT I=Fat Cat I", "FAT CAT I D=Find 1000 gold",
			"EXTERNAL_STORAGE_NOT_AVAILABLE=External storage not available" } },
		{ "KO", new[] { "LOADING=로딩 중", "FAT CAT I=살찐 고양이 I", "FAT CAT I D=금화 1000개 찾기",
			"EXTERNAL_STORAGE_NOT_AVAILABLE=외부 저장소를 사용할 수 없음" } }
	};

	static void Settings(LanguageCode language)
	{
		PlatformSettings settings = ScriptableObject.CreateInstance<PlatformSettings>();
		settings.language = language;
		Platform.SetPlatformSettings(settings);
	}

	// J22: on a run where no language was chosen yet, the loading screen picks the platform's
	// language and shows its "LOADING" text (LoadingSprite.cs:29-35).
	[Fact]
	public void LoadingScreen_ShowsItsTextInThePlatformLanguage()
	{
		using (new LanguageFiles(Files))
		{
			Settings(LanguageCode.EN);
			TextSheet sheet = new GameObject("TextSheet").AddComponent<TextSheet>();
			GameObject go = new GameObject("LoadingSprite");
			go.active = false;
			LoadingSprite loading = go.AddComponent<LoadingSprite>();
			loading.loadingText = MenuTests.Text(sheet, "LoadingText");
			go.active = true;

			EngineHost.Step();

			Assert.Equal(LanguageCode.EN, Language.CurrentLanguage());
			Assert.Equal("Loading...", loading.loadingText.Text);
		}
	}

	// Rule "localisation lookups" (SpriteText.cs:94-105): a scene label with a text code shows that
	// code's text in the platform's language.
	[Fact]
	public void SceneLabel_TextCodeShowsTheTranslatedText()
	{
		using (new LanguageFiles(Files))
		{
			Settings(LanguageCode.EN);
			TextSheet sheet = new GameObject("TextSheet").AddComponent<TextSheet>();
			GameObject go = new GameObject("Label", typeof(MeshFilter), typeof(MeshRenderer));
			go.active = false;
			SpriteText label = go.AddComponent<SpriteText>();
			label.textSheet = sheet;
			label.textCode = "FAT CAT I";
			go.active = true;

			EngineHost.Step();

			Assert.Equal("Fat Cat I", label.Text);
		}
	}

	// Rule "localisation lookups" (Achievement.cs:48-72): an achievement's name and description are
	// looked up with its untranslated name ("X" and "X D"), and its record slot comes from that
	// name too, whatever the language.
	[Fact]
	public void Achievement_NameAndDescriptionComeFromTheUntranslatedName()
	{
		using (new LanguageFiles(Files))
		{
			Language.SwitchLanguage(LanguageCode.KO);

			Achievement a = new Achievement("FAT CAT I", "FIND 1000 GOLD", false, false, false, true, null, null, 5, 1);

			Assert.Equal("살찐 고양이 I", a.name);
			Assert.Equal("금화 1000개 찾기", a.description);
			Assert.Equal((int)AchievementNames.FAT_CAT_I, a.index);
		}
	}

	// Rule (LanguagePrefetch.cs:16-37): the prefetch keeps each key's text in the language current
	// when it was cached, so the boot's error texts are ready whatever the language library does
	// later; a key that was not prefetched answers itself.
	[Fact]
	public void LanguagePrefetch_KeepsTheCachedTexts()
	{
		using (new LanguageFiles(Files))
		{
			Language.SwitchLanguage(LanguageCode.KO);
			LanguagePrefetch prefetch = ScriptableObject.CreateInstance<LanguagePrefetch>();
			prefetch.prefetchKeys = new[] { "EXTERNAL_STORAGE_NOT_AVAILABLE", "LOADING" };

			prefetch.Cache();
			Language.SwitchLanguage(LanguageCode.EN);

			Assert.Equal("외부 저장소를 사용할 수 없음", prefetch.Get("EXTERNAL_STORAGE_NOT_AVAILABLE"));
			Assert.Equal("로딩 중", prefetch.Get("LOADING"));
			Assert.Equal("FETCHING_DATA_FROM_GOOGLE_PLAY", prefetch.Get("FETCHING_DATA_FROM_GOOGLE_PLAY"));
		}
	}

	// J22 (TextSheet.cs:43-57, 121-142, TextFont.SetupForeignCells): a Korean text sheet lays the
	// foreign glyph cells (24.5 x 35 of a 1024 sheet) on the gold fonts from glyph sheet 1 and on the
	// white font from sheet 3, and becomes the sheet the game looks up.
	[Fact]
	public void TextSheet_KoreanSetupLaysOutTheForeignGlyphCells()
	{
		TextSheet sheet = new GameObject("TextSheet").AddComponent<TextSheet>();
		sheet.fonts = new TextFont[] {
			new TextFont { name = "gold_large", lineSpacing = 4 },
			new TextFont { name = "gold_small" },
			new TextFont { name = "white_small" } };
		try
		{
			sheet.SetupLanguage(LanguageCode.KO, true);

			TextFont gold = sheet.GetFont("gold_large");
			TextFont white = sheet.GetFont("white_small");
			Assert.Equal(41, gold.foreignCellCollumns);
			Assert.Equal(29, gold.foreignCellRows);
			Assert.Equal(1, gold.foreignSheetStart);
			Assert.Equal(0f, gold.lineSpacing);
			Assert.Equal(34, white.foreignCellRows);
			Assert.Equal(3, white.foreignSheetStart);
			Assert.Same(sheet, SingletonLoader.GetTextSheet());
		}
		finally
		{
			sheet.SetupLanguage(LanguageCode.EN, true);
		}
	}
}
