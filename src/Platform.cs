/*
 * Static platform layer: settings come lazily from a PlatformSettings resource unless
 * SetPlatformSettings supplied them, and the platform type is detected once and cached. Most
 * getters switch on that platform to pick virtual screen sizes and per-device scene names, where
 * XperiaPlay and OUYA share one variant and iPhone and AndroidPhone another, while the publisher
 * setting chooses the intro movie and credit strings.
 */
using UnityEngine;

/// <summary>
/// Platform families the game distinguishes; Unknown marks a platform not yet detected.
/// </summary>
public enum PlatformType {
    iPad,
    Unknown,
    iPhone,
    AndroidPhone,
    XperiaPlay,
    OUYA
}

public static class Platform {
		
	/// <summary>
	/// Publisher taken from the settings asset; None means no publisher credit and no
	/// publisher-only button.
	/// </summary>
	public enum Publisher {
        None,
		LorriTec,
		Mellara
    }
	
	/// <summary>
	/// Store link opened by the demo buy button.
	/// </summary>
	public const string appStoreURL = "itms-apps://itunes.com/apps/pocketrpg";

	// see SetPlatformSettings()
	private static PlatformSettings _platformSettings = null;
    /// <summary>
    /// Public so it can be assigned directly; the currentPlatform getter only runs detection while
    /// this is still Unknown, so any other stored value is used as is.
    /// </summary>
    public static PlatformType _currentPlatform = PlatformType.Unknown;
	
	// truths based on platform settings
	public static bool isDemo { get { return platformSettings.isDemo; } }

    // call this before accessing any platform specific information (should just be placed in an awake function)
    public static void SetPlatformSettings(PlatformSettings settings) { _platformSettings = settings; }
    /// <summary>
    /// Loads the settings asset on first use. If it is missing, the error is logged and quit is
    /// requested, but Application.Quit returns, so this getter still yields null and the caller's
    /// member access throws.
    /// </summary>
    private static PlatformSettings platformSettings {
        get {
            if (_platformSettings == null) {
                _platformSettings = Resources.Load("PlatformSettings", typeof(PlatformSettings)) as PlatformSettings;
                if (_platformSettings == null) {
                    Debug.LogError("Platform settings were not found! Quitting!");
                    Application.Quit();
                }
            }
            return _platformSettings;
        }
    }
	
	public static string appStoreReviewURL {
        get {
                return string.Empty;
        }
    }

    /// <summary>
    /// Like the other settings-backed getters, this reads the settings asset and so triggers its
    /// lazy load.
    /// </summary>
    public static bool requiresExtraDownload { get { return platformSettings.requiresExtraDownload; } }
	
	public static Publisher publisher { get { return platformSettings.publisher; } }

    public static string version { get { return platformSettings.versionNumber; } }

    public static LanguageCode language { get { return platformSettings.language; } }

    /// <summary>
    /// Detection runs on the first read and is logged; the result is cached in _currentPlatform.
    /// </summary>
    public static PlatformType currentPlatform {
        get {
            if (_currentPlatform == PlatformType.Unknown) {
                _currentPlatform = DetectPlatform();
                Debug.Log("Detected platform was " + _currentPlatform);
            }

            return _currentPlatform;
        }
    }

    /// <summary>
    /// Gamepad platforms; ButtonCharacter uses this to preselect a hero.
    /// </summary>
    public static bool usesGamepad {
        get { return (currentPlatform == PlatformType.OUYA) || (currentPlatform == PlatformType.XperiaPlay); }
    }
		
    /// <summary>
    /// Detection yields only XperiaPlay or AndroidPhone: XperiaPlay when the settings mark an
    /// Xperia-exclusive build, or when the device reports itself as one and the build supports it;
    /// every other device is treated as an Android phone. The iPhone, iPad and OUYA branches
    /// elsewhere apply only when _currentPlatform is assigned directly.
    /// </summary>
    static PlatformType DetectPlatform() {
        if (platformSettings.isXperiaPlayExclusive || (XperiaPlay.IsXperiaPlay() && platformSettings.isXperiaPlayBuild))
            return PlatformType.XperiaPlay;
        return PlatformType.AndroidPhone;
    }
	
	
	//
	// screen dimentions are not the actual screen dimentions, but dimentions of the screen
	// used by the platform settings script. This way we can use the camera we want
	//
	public static int screenWidth {
		// Virtual width per platform: 854 for XperiaPlay and OUYA, 960 for phones, 1024 for iPad.
		get { 
			switch (currentPlatform) {
			case PlatformType.XperiaPlay:
			case PlatformType.OUYA:
				return 854;
			case PlatformType.iPhone:
			case PlatformType.AndroidPhone:
				return 960;
			case PlatformType.iPad:
				return 1024;
			default:
				return Screen.width;
			}
		}
	}
	
	public static int screenHeight {
		// Heights pair with the widths above: 480, 640 and 768 respectively.
		get {
			switch (currentPlatform) {
			case PlatformType.XperiaPlay:
			case PlatformType.OUYA:
				return 480;
			case PlatformType.iPhone:
			case PlatformType.AndroidPhone:
				return 640;
			case PlatformType.iPad:
				return 768;
			default:
				return Screen.height;
			}
		}
	}
	
	// helper fuctions to get the appropriate device specific scene
	
	public static string DemoBuyScene {
		// Only iPad gets its own buy scene; every other platform uses the iPhone one.
		get {
			if (currentPlatform == PlatformType.iPad)
				return "Buy_iPad";
			else
				return "Buy_iPhone";
		}
	}
	
	/// <summary>
	/// The scene-name getters from here on follow one pattern: an _Xperia suffix for XperiaPlay and
	/// OUYA, _iPhone for iPhone and AndroidPhone, and the plain name for everything else, including
	/// iPad, with the two exceptions noted below.
	/// </summary>
	public static string MacroMapScene {
		get {
			switch (currentPlatform) {
			case PlatformType.XperiaPlay:
			case PlatformType.OUYA:
				return "MacroMap_Xperia";
			case PlatformType.iPhone:
			case PlatformType.AndroidPhone:
				return "MacroMap_iPhone";
			default:
				return "MacroMap";
			}
		}
	}
	
	/// <summary>
	/// These names end in an underscore, so each result is a prefix rather than a whole scene name.
	/// </summary>
	public static string UnlockControllerScene {
		get {
			switch (currentPlatform) {
			case PlatformType.XperiaPlay:
			case PlatformType.OUYA:
				return "UnlockController_Xperia_";
			case PlatformType.iPhone:
			case PlatformType.AndroidPhone:
				return "UnlockController_iPhone_";
			default:
				return "UnlockController_";
			}
		}
	}
	
	public static string LoaderScene {
		get {
			switch (currentPlatform) {
			case PlatformType.XperiaPlay:
			case PlatformType.OUYA:
				return "Loader_Xperia";
			case PlatformType.iPhone:
			case PlatformType.AndroidPhone:
				return "Loader_iPhone";
			default:
				return "Loader";
			}
		}
	}
	
	public static string MainMenuScene {
		get {
			switch (currentPlatform) {
			case PlatformType.XperiaPlay:
			case PlatformType.OUYA:
				return "MainMenu_Xperia";
			case PlatformType.iPhone:
			case PlatformType.AndroidPhone:
				return "MainMenu_iPhone";
			default:
				return "MainMenu";
			}
		}
	}
	
	public static string InterfaceScene {
		get {
			switch (currentPlatform) {
			case PlatformType.XperiaPlay:
			case PlatformType.OUYA:
				return "Interface_Xperia";
			case PlatformType.iPhone:
			case PlatformType.AndroidPhone:
				return "Interface_iPhone";
			default:
				return "Interface";
			}
		}
	}
	
	/// <summary>
	/// Unlike the other scene getters, gamepad platforms get the ordinary Xperia interface scene
	/// here, so both interface getters return the same scene on those platforms.
	/// </summary>
	public static string InterfaceAdvancedScene {
		get {
			switch (currentPlatform) {
			case PlatformType.iPhone:
			case PlatformType.AndroidPhone:
				return "InterfaceAdvanced_iPhone";
            case PlatformType.XperiaPlay:
            case PlatformType.OUYA:
                return "Interface_Xperia";
			default:
				return "InterfaceAdvanced";
			}
		}
	}
	
	public static string LoadScoringScene {
		get {
			switch (currentPlatform) {
			case PlatformType.XperiaPlay:
			case PlatformType.OUYA:
				return "LoadScoring_Xperia";
			case PlatformType.iPhone:
			case PlatformType.AndroidPhone:
				return "LoadScoring_iPhone";
			default:
				return "LoadScoring";
			}
		}
	}
	
	public static string ScoringScene {
		get {
			switch (currentPlatform) {
			case PlatformType.XperiaPlay:
			case PlatformType.OUYA:
				return "Scoring_Xperia";
			case PlatformType.iPhone:
			case PlatformType.AndroidPhone:
				return "Scoring_iPhone";
			default:
				return "Scoring";
			}
		}
	}
	
	public static string DefeatScene {
		get {
			switch (currentPlatform) {
			case PlatformType.XperiaPlay:
			case PlatformType.OUYA:
				return "Defeat_Xperia";
			case PlatformType.iPhone:
			case PlatformType.AndroidPhone:
				return "Defeat_iPhone";
			default:
				return "Defeat";
			}
		}
	}

    public static string CompletedDungeonAdventureScene {
        get {
            switch (currentPlatform) {
                case PlatformType.XperiaPlay:
                case PlatformType.OUYA:
                    return "CompletedDungeonAdventure_Xperia";
                case PlatformType.iPhone:
                case PlatformType.AndroidPhone:
                    return "CompletedDungeonAdventure_iPhone";
                default:
                    return "CompletedDungeonAdventure";
            }
        }
    }

    public static string FirstAdventureCompleteScene {
        get {
            switch (currentPlatform) {
                case PlatformType.XperiaPlay:
                case PlatformType.OUYA:
                    return "FirstAdventureComplete_Xperia";
                case PlatformType.iPhone:
                case PlatformType.AndroidPhone:
                    return "FirstAdventureComplete_iPhone";
                default:
                    return "FirstAdventureComplete";
            }
        }
    }

    public static string FirstAdventureLostScene {
        get {
            switch (currentPlatform) {
                case PlatformType.XperiaPlay:
                case PlatformType.OUYA:
                    return "FirstAdventureLost_Xperia";
                case PlatformType.iPhone:
                case PlatformType.AndroidPhone:
                    return "FirstAdventureLost_iPhone";
                default:
                    return "FirstAdventureLost";
            }
        }
    }

    public static string StartSecondAdventureScene {
        get {
            switch (currentPlatform) {
                case PlatformType.XperiaPlay:
                case PlatformType.OUYA:
                    return "StartSecondAdventure_Xperia";
                case PlatformType.iPhone:
                case PlatformType.AndroidPhone:
                    return "StartSecondAdventure_iPhone";
                default:
                    return "StartSecondAdventure";
            }
        }
    }

    public static string VictoryScene {
        get {
            switch (currentPlatform) {
                case PlatformType.XperiaPlay:
                case PlatformType.OUYA:
                    return "Victory_Xperia";
                case PlatformType.iPhone:
                case PlatformType.AndroidPhone:
                    return "Victory_iPhone";
                default:
                    return "Victory";
            }
        }
    }
	
    public static string LogoMovie {
        get {
            // The intro movie is chosen by publisher first; only LorriTec picks one per device.
            switch (publisher) {
            // Example for the per-device branch: a 1136 x 640 screen has aspect 1.775, 0.003 from
            // 16:9 and 0.275 from 3:2, so the 16:9 movie is chosen; 960 x 640 gives exactly 1.5
            // and the 3:2 movie.
            case Publisher.LorriTec:
                {
                    if (currentPlatform == PlatformType.iPad)
                        return "SYVOLIA_VALNOLIA_Logo_01.mp4";
                    //determine if iPhone 5
                    //get aspect ratio
                    float aspect = ((float)Screen.width) / ((float)Screen.height);
                    //determine if it's different form 3:2
                    if (Mathf.Abs(aspect - (16f/9f)) < Mathf.Abs(aspect - 1.5f))
                        return "CM_VALNOLIA_Logo_Uncompressed_iPhone5_01.mp4";
                    else
                        return "SYVOLIA_VALNOLIA_Logo_960x640.mp4";
                }
			case Publisher.Mellara:
				return "Mellara_VALNOLIA_Intro.mp4";
            // Builds without a publisher use this default movie as well.
            default:
                return "VALNOLIA_Xperia_01.mp4";
            }
        }
    }

    /// <summary>
    /// Review prompts apply only to iPhone and iPad builds whose settings language is English.
    /// </summary>
    public static bool asksForReview {
        get { return (currentPlatform == PlatformType.iPhone || currentPlatform == PlatformType.iPad) && language == LanguageCode.EN; }
    }

	// string which gets appended to achievement names
	public static string achievementSuffix { get { return string.Empty; } }
	
    /// <summary>
    /// Plays full screen on a black background, scaled to fit without cropping, and any input
    /// cancels it.
    /// </summary>
    public static void PlayMovie(string moviePath) {
        Handheld.PlayFullScreenMovie(moviePath, Color.black, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.AspectFit);
    }

    /// <summary>
    /// Every listed platform returns the same credit name, with the default as an empty fallback.
    /// </summary>
    public static string PortingCreditsName {
        get {
            switch (currentPlatform) {
                case PlatformType.iPad:
                case PlatformType.iPhone:
                case PlatformType.XperiaPlay:
                case PlatformType.AndroidPhone:
                case PlatformType.OUYA:
                    return "Sam Porter";
                default:
                    return string.Empty;
            }
        }
    }

    /// <summary>
    /// Credit line naming the port for each platform; iPad is labelled as the universal build.
    /// </summary>
    public static string PortingCreditsPosition {
        get {
            switch (currentPlatform) {
                case PlatformType.OUYA:
                    return "OUYA port";
                case PlatformType.XperiaPlay:
                    return "Xperia Play port";
                case PlatformType.iPhone:
                    return "iPhone port";
                case PlatformType.iPad:
                    return "Universal build";
                case PlatformType.AndroidPhone:
                    return "Android port";
                default:
                    return string.Empty;
            }
        }
    }
	
	/// <summary>
	/// True whenever the settings name a publisher.
	/// </summary>
	public static bool hasPublisher
	{
		get { return publisher != Publisher.None; }
	}
	
	/// <summary>
	/// Display name for the publisher credit, empty when there is none.
	/// </summary>
	public static string publisherString
	{
		get
		{
			switch (publisher)
			{
			case Publisher.LorriTec:
				return "LorriTec Games";
			case Publisher.Mellara:
				return "Mellara";
			default:
				return string.Empty;
			}
		}
	}

	// used for determining the back button. Why i figured the system button was unexposed, i don't know.
    // it's just VBACK anyway
    public static KeyCode BackButton {
        // Unity reports the Android back key as Escape, so one key code serves as back on every
        // platform.
        get { return KeyCode.Escape; }
    }
}
