/*
 * Collects static helpers and extension methods used across the game: searches of the transform
 * hierarchy, 2D segment geometry, easing, formatting of times, ordinals and names, UI and camera
 * fitting for wide screens, and lookups into game singletons. The methods do not depend on each
 * other, except that ResetUI uses GetXScaleOnResetUI, which, like NeedResetUI, measures against
 * the shared maxScreenRate. Several methods find scene objects by type, so they only reach objects
 * that are active when called.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Weldarix.JSON;

public static class Utility
{
	/// <summary>
	/// The widest aspect ratio the view is laid out for. NeedResetUI and GetXScaleOnResetUI both
	/// measure the screen against it, so changing it moves the point where the side bars begin.
	/// </summary>
	const float maxScreenRate = 16.0f/9.0f;

	/// <summary>
	/// Searches t itself and its active descendants depth first, and returns the first one whose
	/// GameObject name matches exactly, or null when none does.
	/// </summary>
	public static Transform FindInChildren(this Transform t, string name) {
		var transforms = t.GetComponentsInChildren<Transform>().Where(x => x.gameObject.name == name);
		return transforms.Count() > 0 ? transforms.First() : null;
	}

	/// <summary>
	/// Walks upward starting at the parent, so a component on t's own object is never returned. It
	/// stops at the first ancestor that has a T, and returns default (null) after reaching the
	/// root.
	/// </summary>
	public static T GetComponentInParents<T>(this Component t) where T : Component {
		while (t.transform.parent != null) {
			t = t.transform.parent;
			var comp = t.GetComponent<T>();
			if (comp != null)
				return comp;
		}
		return default(T);
	}

	/// <summary>
	/// Collects every T on every ancestor, ordered from the nearest parent up to the root. t's own
	/// object is excluded, and an object with no parent gives an empty list.
	/// </summary>
	public static List<T> GetComponentsInParents<T>(this Component t) where T : Component {
		var list = new List<T>();
		while (t.transform.parent != null) {
			t = t.transform.parent;
			var comps = t.GetComponents<T>();
			foreach (var comp in comps) {
				list.Add(comp);
			}
		}

		return list;
	}

	/// <summary>
	/// Projects point onto segment AB with the parameter t = dot(P−A, B−A)/|AB|², clamps to the
	/// nearer endpoint outside 0..1, and measures to that closest point. With A(0,0), B(2,0) and
	/// P(3,1), t is 1.5, so the distance is to B and equals √2. A zero-length segment falls back to
	/// the distance to A.
	/// </summary>
	public static float DistanceToLine(this Vector2 point, Vector2 linePointA, Vector2 linePointB) {
		var l2 = Mathf.Pow(linePointB.x - linePointA.x, 2) + Mathf.Pow(linePointB.y - linePointA.y, 2);
		if (Mathf.Approximately(l2, 0.0f))
			return Vector2.Distance(point, linePointA);
		var t = Vector2.Dot(point - linePointA, linePointB - linePointA) / l2;
		if (t < 0.0f)
			return Vector2.Distance(point, linePointA);
		if (t > 1.0f)
			return Vector2.Distance(point, linePointB);
		var projection = linePointA + t * (linePointB - linePointA);
		
		return Vector2.Distance(point, projection);
	}

	/// <summary>
	/// Returns the closest point on segment AB, using the same parameter and clamping as
	/// DistanceToLine. For A(0,0), B(2,0) and P(1,5), that point is (1,0).
	/// </summary>
	public static Vector2 Projection(this Vector2 point, Vector2 linePointA, Vector2 linePointB) {
		var l2 = Mathf.Pow(linePointB.x - linePointA.x, 2) + Mathf.Pow(linePointB.y - linePointA.y, 2);
		if (Mathf.Approximately(l2, 0.0f))
			return linePointA;
		var t = Vector2.Dot(point - linePointA, linePointB - linePointA) / l2;
		if (t < 0.0f)
			return linePointA;
		if (t > 1.0f)
			return linePointB;
		return linePointA + t * (linePointB - linePointA);
	}

	/// <summary>
	/// Quadratic ease-out from start to start+delta, with time clamped to 0..1. At time 0.5 it
	/// gives start+0.75·delta, so it moves fast first and slows near the end.
	/// </summary>
	public static float EaseOutQuad(float time, float start, float delta) {
		time = Mathf.Clamp(time, 0.0f, 1.0f);
		return -delta * time * (time - 2) + start;
	}

	/// <summary>
	/// Quadratic ease-in with the same clamping. At time 0.5 it gives start+0.25·delta, so it
	/// starts slow and speeds up.
	/// </summary>
	public static float EaseInQuad(float time, float start, float delta) {
		time = Mathf.Clamp(time, 0.0f, 1.0f);
		return delta * time * time + start;
	}

	/// <summary>
	/// Encodes the texture first, then writes the bytes to fileName, replacing any existing file.
	/// An empty name skips the write.
	/// </summary>
	public static void SaveTextureAsPNG(Texture2D texture, string fileName) {
		var bytes = texture.EncodeToPNG();
		if (fileName.Length > 0) {
			var file = new FileStream(fileName, FileMode.Create, FileAccess.Write);
			var binary = new BinaryWriter(file);
			for (int i = 0; i < bytes.Length; ++i)
				binary.Write(bytes[ i ]);
			binary.Close();
		}
	}

	public static float DistanceSquared(float x1, float y1, float x2, float y2) {
		return Mathf.Sqrt(Mathf.Pow(x2 - x1, 2) + Mathf.Pow(y2 - y1, 2));
	}

	/// <summary>
	/// Builds the per-axis factor that cancels every ancestor's localScale by dividing by each one
	/// in turn. A parent scale of 2 under a root scale of 0.5 gives 1 on that axis.
	/// </summary>
	public static Vector3 GetNormalScaleRelativeToParents(this Transform t) {
		Vector3 scale = Vector3.one;

		while (t.parent != null) {
			t = t.parent;
			scale = new Vector3(scale.x / t.localScale.x, scale.y / t.localScale.y, scale.z / t.localScale.z);
		}

		return scale;
	}

	/// <summary>
	/// Splits seconds into m:ss.hh. For example, 125.5 gives 2 minutes, 5 seconds and 50
	/// hundredths, shown as "2:05.50". Minutes are not padded and can exceed 59.
	/// </summary>
	public static string GetTimeString(float time)
	{
		var minutes = Mathf.FloorToInt(time/60);
		time -= minutes*60;

		var seconds = Mathf.FloorToInt(time);
		time -= seconds;

		var hundredths = Mathf.FloorToInt(time*100);

		return minutes + ":" + (seconds < 10 ? "0" + seconds : seconds.ToString()) + "." + (hundredths < 10 ? "0" + hundredths : hundredths.ToString());
	}

	/// <summary>
	/// Chooses the English suffix from the last decimal digit, with 11, 12 and 13 in every hundred
	/// taking "th". So 21 gives "st", 111 gives "th", 112 gives "th" and 103 gives "rd".
	/// </summary>
	public static string GetOrdinalSuffix(int ordinal) {
		string numberString = ordinal.ToString();
		int ordinalDigit = 0;
		// Reads only the final character of the decimal string, so a negative number still yields
		// its last digit.
		if (!Int32.TryParse(numberString[numberString.Length - 1].ToString(), out ordinalDigit)) {
			DebugUtil.Error("(GetOrdinalSuffix)Failed to parse '" + numberString + "' as an int.");
			return string.Empty;
		}

		switch(ordinalDigit) {
		case 1:
			return (ordinal % 100 == 11) ? "th" : "st";
		case 2:
			return (ordinal % 100 == 12) ? "th" : "nd";
		case 3:
			return (ordinal % 100 == 13) ? "th" : "rd";
		case 0:
		case 4:
		case 5:
		case 6:
		case 7:
		case 8:
		case 9:
			return "th";
		default:
			DebugUtil.Warn("Requested suffix for " + ordinal + ", returning empty string.");
			return string.Empty;
		}
	}

	/// <summary>
	/// Exchanges the two elements in place. a and b must both be valid indices.
	/// </summary>
	public static void Swap<T>(this IList<T> list, int a, int b)
	{
		T tmp = list[ a ];
		list[ a ] = list[ b ];
		list[ b ] = tmp;
	}

	/// <summary>
	/// Tries to get the component of type `T` on `obj`. If that fails,
	/// tries to get it on the children transforms of `obj`.
	/// </summary>
	/// <typeparam name="T">The type of component we want to get.</typeparam>
	/// <param name="obj">The gameobject that should contain the component we wish to get.</param>
	public static T TryGetComponent_InObjAndChildren<T>(GameObject obj) where T : Component
	{
		T comp = obj.GetComponent<T>();
		if (comp == null) {
			// GetComponentInChildren checks obj itself again before its children. When both
			// lookups fail, an error is logged and null is returned.
			comp = obj.GetComponentInChildren<T>();
			if (comp == null)  {
				Logger.Error(typeof(T) + "Can't Get in " + obj.name);
			}
		}
		return comp;
	}

	// only get the components in next floor, dont look down recursively
	public static T GetComponent_InNextFloor<T>(this Component t) where T : Component{
		T comp = null;
		// Enumerating a Transform yields only its direct children, in sibling order. The first
		// child holding a T wins, and grandchildren are never searched.
		foreach (Transform tran in t.transform) {
			comp = tran.GetComponent<T> ();
			if (comp != null) {
				break;
			}
		}
		return comp;
	}

	/// <summary>
	/// Generates a unique order id from UserID, system ticks, and a random number.
	/// UserID must be present, as IAP requires that it be unique w.r.t accounts that can purchase items.
	/// </summary>
	public static string generateUniqueOrderId()
	{
		// The random part comes from Random.Range(0, 1000), so it is 0 to 999, padded by "D4" to
		// four digits: 42 becomes "0042".
		return Singleton<GameController>.Instance.UserID + "-" +
			Singleton<TimeManager>.Instance.GetCurrentTime().Ticks + "-" +
			UnityEngine.Random.Range(0, 1000).ToString("D4");
	}
	public static float TotalCoinsAddUp(){
		// Reads the game state's summed total for the Coin skill effect.
		return Singleton<GameState>.Instance.GetTotalAddup(SkillEffectDefinition.EffectType.Coin);
	}

	public static float TotalPointsAddUp(){
		var distanceScore = Singleton<GameState>.Instance.GetTotalAddup(SkillEffectDefinition.EffectType.DistanceScore);
		var destructingScore = Singleton<GameState>.Instance.GetTotalAddup(SkillEffectDefinition.EffectType.DestructScore);
		var killingScore = Singleton<GameState>.Instance.GetTotalAddup(SkillEffectDefinition.EffectType.KillingScore);
		var diamondScore = Singleton<GameState>.Instance.GetTotalAddup(SkillEffectDefinition.EffectType.DiamondScore);
		var feverCharge = Singleton<GameState>.Instance.GetTotalAddup(SkillEffectDefinition.EffectType.FeverCharge);
		// The five weights add up to 1.0, so totals of 100 in every effect give 100 points.
		var sumpoints =(diamondScore * 0.2f) +(killingScore * 0.20f) +(destructingScore * 0.15f) +(distanceScore * 0.20f) +(feverCharge * 0.25f);
		return sumpoints;
	}

    public static void ResetRectTransform(this GameObject obj)
    {
        // Zero offsets make the rect fill its anchors exactly, and rotation, position and scale
        // are then reset. The object must have a RectTransform.
        var rect = obj.GetComponent<RectTransform>();
        rect.offsetMax = Vector2.zero;
        rect.offsetMin = Vector2.zero;
        rect.localEulerAngles = Vector3.zero;
        rect.localPosition = Vector3.zero;
        rect.localScale = Vector3.one;
    }

    public static void ResetLocalTransform(this Transform obj)
    {
        // All three values are relative to the parent, so the world result still follows the
        // parent's transform.
        obj.localPosition = Vector3.zero;
        obj.localScale = Vector3.one;
        obj.localEulerAngles = Vector3.zero;
    }

    public static void RefreshTopBar()
    {
        // FindObjectsOfType returns only active UI_SetTopBar instances, and each one is told to
        // ReNew.
        UI_SetTopBar[] uiSetTopBar = GameObject.FindObjectsOfType<UI_SetTopBar>();
        if (uiSetTopBar != null)
        {
            foreach (var script in uiSetTopBar)
            {
                script.ReNew();
            }
        }
    }

    public static void RefreshRedPoint() {
        // The pending flag is cleared before the views refresh, whether or not either view is
        // found.
        Singleton<GameState>.Instance.NeedResetRedPoint = false;
        UI_MainMenu UIMain = GameObject.FindObjectOfType<UI_MainMenu>();
        // Only a main menu or task view whose own object is active gets refreshed.
        if (UIMain != null && UIMain.gameObject.activeSelf) {
            UIMain.SetRedPoint();
        }

        TaskUI UITasks = GameObject.FindObjectOfType<TaskUI>();
        if (UITasks != null && UITasks.gameObject.activeSelf) {
            UITasks.SetDailyTaskRedPoint();
        }
    }

    public static string checkName(string name) {
        string checkResult = "CORRECT";

        if (string.IsNullOrEmpty(name)) {
            checkResult = "EMPTY";
        }
        else {
            // The pattern matches any single or double quote anywhere in the name.
            System.Text.RegularExpressions.Regex reg = new System.Text.RegularExpressions.Regex("[\'\"]");
            if (reg.IsMatch(name)) {
                checkResult = "BLACKWORD";
            }
            else {
                // Measures width in UTF-16. Each character's low byte adds 1, and its high byte
                // adds 1 more when non-zero. So ASCII characters count 1, and characters above
                // 0xFF, such as CJK ideographs, count 2. Sixteen ASCII letters pass, while nine
                // CJK characters count 18 and give "LENGTHOVER".
                byte[] sarr = System.Text.Encoding.Unicode.GetBytes(name);
                int length = 0;
                for (int i = 0; i < sarr.GetLength(0); ++i) {
                    if (i % 2 == 0)
                        length += 1;
                    else if (sarr[ i ] > 0)
                        length += 1;
                }
                if (length > 16) {
                    checkResult = "LENGTHOVER";
                }
            }
        }
       
        return checkResult;
    }

    /// <summary>
    /// Maps a ladder rating to a group from 1 to 6 using the thresholds 800, 1300, 1750 and 2200.
    /// Only at 2200 or above does king matter, giving 6 instead of 5. A rating of 1749 gives 3.
    /// </summary>
    public static int checkPVPGroup(int ladder, bool king) {

        if (ladder >= 2200) {
            if (king)
                return 6;
            else
                return 5;
        }
        else if (ladder >= 1750)
            return 4;
        else if (ladder >= 1300)
            return 3;
        else if (ladder >= 800)
            return 2;
        else
            return 1;
    }

    public static void checkAddBar(string key) {
        // Any key other than the booster tag is ignored.
        if (key != BoosterModifier.tag) {
            return;
        }
        UI_AddBar uiAddBar = GameObject.FindObjectOfType<UI_AddBar>();
        if (uiAddBar != null)
        {
            uiAddBar.ReNew();
        }
    }
    /// <summary>
    /// Sorts array in place between the inclusive indices first and last, using array[first] as the
    /// pivot.
    /// </summary>
    public static void QuickSort(List<int> array, int first, int last) {
        if (first >= last)
            return;
        var start = first;
        var end = last;
        // The pivot's slot becomes a hole. The scan from the right moves the first smaller value
        // into it, then the scan from the left moves the first larger value into the slot just
        // vacated. This repeats until the two indices meet.
        int splitPoint = array[ first ];
        while (first < last) {
            while (array[ last ] >= splitPoint && last > first) {
                last--;
            }
            array[ first ] = array[ last ];
            while (array[ first ] <= splitPoint && last > first) {
                first++;
            }
            array[ last ] = array[ first ];
        }
        // The meeting point is the pivot's final place, since first and last are equal here. The
        // parts on either side of it are then sorted recursively.
        array[ first ] = splitPoint;
        QuickSort(array, start, first - 1);
        QuickSort(array, last + 1, end);
    }
	/// <summary>
	/// Returns a localization key for a level's goal. Event levels are keyed by the event listened
	/// for, while distance, score and boss levels each have one fixed key. Any other level type
	/// gives an empty string.
	/// </summary>
	public static string GetLevelLocalizationId(LevelType type, GameEvent eventToListen) {
		if (type == LevelType.Event) {
			switch (eventToListen) {
			case GameEvent.BuildingKilled:
				return "Task.Toll-gate.Destroy_the_buildings";
			case GameEvent.GoldDiamondCollected:
				return "Task.Toll-gate.Collect_energy_crystals";
			case GameEvent.PowerupCollected:
				return "Task.Toll-gate.Collect_gain_props";
			case GameEvent.SpeedBoostPowerupCollected:
				return "Task.Toll-gate.Collect_birds";
			case GameEvent.MagnetPowerupCollected:
				return "Task.Toll-gate.Collect_magnet";
			case GameEvent.InvinciblePowerupCollected:
				return "Task.Toll-gate.Collect_shield";
			case GameEvent.FeverStartedEvent:
				return "Task.Toll-gate.Enter_Fever";
			case GameEvent.MagicBerryCollected:
				return "Task.Toll-gate.Collect_Berry";
			case GameEvent.PlayerKilledWithShield:
				return "Task.Toll-gate.Shield_Kill";
			case GameEvent.StompableKilled:
				return "Task.Toll-gate.Emeny_Kill";
			case GameEvent.PlayerJumpedTwice:
				return "Task.Toll-gate.Jump_Twice";
			case GameEvent.PlayerJumpedOnce:
				return "Task.Toll-gate.Jump_Once";
			case GameEvent.ProjectileKilled:
				return "Task.Toll-gate.Projectile_Killed";

			// Events without a key of their own, including these two, map to the not-found key.
			case GameEvent.BeardyKilled:
			case GameEvent.SpikeyKilled:
			default:
				return "Task.Error.Not_found";
			}
		}
		else if (type == LevelType.Distance_Alt) {
			return "Task.Toll-gate.Run_distance";
		}
		else if (type == LevelType.Score) {
			return "Task.Toll-gate.Score_higher_than_the_specified_points";
		}
		else if (type == LevelType.Boss) {
			return "Task.Toll-gate.Kill_Boss_";
		}
		return string.Empty;
	}

	/// <summary>
	/// Helper to convert from a JSONArray to a list of ResourceContent.
	/// If the json array is null, the returned list will be empty.
	/// Entries missing "type" or "amount", or with an unknown type, are skipped;
	/// the id is only set when the entry has one.
	/// </summary>
	/// <returns>The resource contents.</returns>
	/// <param name="resourceArray">Resource array.</param>
	public static List<ResourceContent> LoadResourceContents(JSONArray resourceArray)
	{
		List<ResourceContent> contents = new List<ResourceContent>();
		if(resourceArray == null)
		{
			return contents;
		}

		string ID = "id";
		for(int i = 0; i < resourceArray.Length; ++i)
		{
			JSONObject rewardObj = resourceArray[i].Obj;
			bool validType = rewardObj.ContainsKey("type");
			bool validAmount = rewardObj.ContainsKey("amount");
			if(validType && validAmount)
			{
				bool  isType = false;
				ResourceType type = rewardObj.GetString("type").StringToEnum<ResourceType>(out isType);
				if(isType)
				{
					// The amount is read as a number and truncated toward zero by the int cast, so
					// 2.9 becomes 2.
					int amount = (int)rewardObj.GetNumber("amount");
					ResourceContent content = new ResourceContent{ type = type, amount = amount };
					if(rewardObj.ContainsKey(ID))
					{
						content.id = rewardObj.GetString(ID);
					}
					contents.Add(content);
				}
			}
		}
		return contents;
	}

    /// <summary>
    /// Whether the screen is wider than 16:9.
    /// </summary>
    public static bool NeedResetUI() {
        float screenWidth = Screen.width;
        float screenHeight = Screen.height;
        // Both sizes are floats here, so the ratio is not cut to an integer. A 2560×1080 screen
        // gives about 2.37, above 16/9, which is about 1.78.
        float screenRate = screenWidth / screenHeight;
        return screenRate > maxScreenRate;
    }

    public static float GetXScaleOnResetUI() {
        float screenWidth = Screen.width;
        float screenHeight = Screen.height;
        // Gives the fraction of the screen width that a 16:9 view takes at the current height. At
        // 2560×1080 that view is 1920 wide, so the result is 0.75.
        float width = maxScreenRate * screenHeight;
        return width / screenWidth;
    }

    /// <summary>
    /// Util's function for all cameras rate.  Force the game screen rate under 16:9
    /// </summary>
    public static void ResetUI() {
        float show = Utility.GetXScaleOnResetUI();
        // Half of the unused width goes to each side to centre the view. With 0.75 shown, each
        // camera starts at x 0.125.
        float hide = (1f - show) / 2f;
        Camera[] cameras = GameObject.FindObjectsOfType<Camera>();
        foreach (Camera camera in cameras) {
            var cameraRect = camera.rect;
            cameraRect.width = show;
            cameraRect.x = hide;
            camera.rect = cameraRect;
        }

        CanvasScaler[] cs = GameObject.FindObjectsOfType<CanvasScaler>();
        foreach(CanvasScaler script in cs) {
            // Matching height (1) sizes the UI by screen height, which stays the same while the
            // width is cut.
            script.matchWidthOrHeight = 1;
        }


        // Created after the loop so that this camera keeps its full-screen rect. It clears to
        // black at depth −10, so it renders before cameras with higher depth and the uncovered
        // sides show black.
        GameObject blackBG = new GameObject("bg_camera");
        Camera camBG = blackBG.AddComponent<Camera>();
		camBG.clearFlags = CameraClearFlags.SolidColor;
		camBG.backgroundColor = Color.black;
		camBG.depth = -10;
    }

}
