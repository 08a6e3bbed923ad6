/*
 * Defines integer codes for stage map object types and trigger types, and string keys for
 * per-object feature data. StageMapMarker holds the identifier, name, type code and position of
 * one placed object, and can copy itself into another marker. FeatureData pairs a key with a type
 * code and text content, and can parse "x,y" text into a Unity vector. StageMapIntro and
 * MapEventIntro only hold fields and have no behaviour.
 */
using System;
using System.Globalization;

public static class StageMapObjectConfigs
{
	/// <summary>
	/// Object type codes run from 0 to 20 with no gaps, and markerClass holds one of them.
	/// </summary>
	public const int ENUM_OBJECT_TYPE_PLAYER_SPAWNER = 0;
	public const int ENUM_OBJECT_TYPE_ENEMY_SPAWNER = 1;
	public const int ENUM_OBJECT_TYPE_CONTACT_TRAP = 2;
	public const int ENUM_OBJECT_TYPE_EXPLOSIVE_TRAP = 3;
	public const int ENUM_OBJECT_TYPE_DURATIVE_TRAP = 4;
	public const int ENUM_OBJECT_TYPE_MANIPULATE_TRAP = 5;
	public const int ENUM_OBJECT_TYPE_FALLDOWN_TRAP = 6;
	public const int ENUM_OBJECT_TYPE_ELEMENT_SPRAYER = 7;
	public const int ENUM_OBJECT_TYPE_ELEMENT_BOMB = 8;
	public const int ENUM_OBJECT_TYPE_MAGIC_DEVICE = 9;
	public const int ENUM_OBJECT_TYPE_EXPLOSIVE_DEVICE = 10;
	public const int ENUM_OBJECT_TYPE_TELEPORT_DEVICE = 11;
	public const int ENUM_OBJECT_TYPE_REINFORCE_TRIGGER = 12;
	public const int ENUM_OBJECT_TYPE_WARNING_TRIGGER = 13;
	public const int ENUM_OBJECT_TYPE_STAGE_EXIT = 14;
	public const int ENUM_OBJECT_TYPE_DUMMY_SPAWNER = 15;
	public const int ENUM_OBJECT_TYPE_NOTICE_TRIGGER = 16;
	public const int ENUM_OBJECT_TYPE_EVENT_TRIGGER = 17;
	public const int ENUM_OBJECT_TYPE_DUMMY_OBJECT = 18;
	public const int ENUM_OBJECT_TYPE_STAGE_ICON = 19;
	public const int ENUM_OBJECT_TYPE_STAGE_CAMP_FIRE = 20;

	/// <summary>
	/// Trigger type codes run from 0 to 2.
	/// </summary>
	public const int ENUM_TRIGGER_TYPE_PLAYER_ONLY = 0;
	public const int ENUM_TRIGGER_TYPE_ENEMY_ONLY = 1;
	public const int ENUM_TRIGGER_TYPE_BOTH = 2;

	public const string FEATURE_KEY_DAMAGE_LEVEL = "DamageLevel";
	public const string FEATURE_KEY_DAMAGE_ELEMENT = "DamageElement";
	public const string FEATURE_KEY_DAMAGE_RADIUS = "DamageRadius";

	public const string FEATURE_KEY_COOLDOWN_TIME = "CooldownTime";

	public const string FEATURE_KEY_FIELD_RADIUS = "FieldRadius";
	public const string FEATURE_KEY_EFFECT_DURATION = "EffectDuration";
	public const string FEATURE_KEY_MANIPULATE_TYPE = "ManipulateType";

	public const string FEATURE_KEY_DEVICE_STATE = "DeviceState";
	public const string FEATURE_KEY_DEPLOY_RADIUS = "DeployRadius";
	public const string FEATURE_KEY_EXPLODE_COUNT = "ExplodeCount";
	public const string FEATURE_KEY_TELEPORT_TARGET = "TeleportTarget";

	public const string FEATURE_KEY_SPAWN_COUNT = "SpawnCount";
	public const string FEATURE_KEY_SPAWN_SPEED = "SpawnSpeed";
	public const string FEATURE_KEY_SPAWN_TIME = "SpawnTime";
	public const string FEATURE_KEY_SPAWN_MONSTER = "SpawnMonster";
	public const string FEATURE_KEY_SPAWN_LEVEL = "SpawnLevel";
	public const string FEATURE_KEY_SPAWN_LEVEL_DYNAMIC = "SpawnLevelDynamic";
	public const string FEATURE_KEY_SPAWN_PERSIST = "SpawnPersist";

	public const string FEATURE_KEY_MONSTER_STRATEGY = "MonsterStrategy";
	public const string FEATURE_KEY_MONSTER_ACTIVE = "MonsterActive";
	public const string FEATURE_KEY_MONSTER_ELEMENT = "MonsterElement";
	public const string FEATURE_KEY_MONSTER_SHIELD = "MonsterShield";

	public const string FEATURE_KEY_PATROL_START = "PatrolStart";
	public const string FEATURE_KEY_PATROL_FINISH = "PatrolFinish";

	public const string FEATURE_KEY_NOTICE_CONTENT = "NoticeContent";

	public const string FEATURE_KEY_EVENT_NAME = "EventName";

	public const string FEATURE_KEY_OBJECT_TYPE = "ObjectType";
	public const string FEATURE_KEY_TRIGGER_TYPE = "TriggerType";
	public const string FEATURE_KEY_TRIGGER_SCRIPT = "TriggerScript";

	public const string FEATURE_KEY_EFFECT_RANGE = "EffectRange";
	public const string FEATURE_KEY_HIT_COUNT = "HitCount";
	public const string FEATURE_KEY_HIT_DELAY = "HitDelay";
	public const string FEATURE_KEY_SINGLE_USE = "SingleUse";

	public const string FEATURE_KEY_ICON_TYPE = "IconType";
	public const string FEATURE_KEY_POPUP_TYPE = "PopupType";

	/// <summary>
	/// Returns true for every code except the six listed, including codes outside 0 to 20. For
	/// example, 2 (contact trap) gives true, 3 (explosive trap) gives false, and -1 gives true.
	/// </summary>
	public static bool CheckBlockObject(int type)
	{
		return type != ENUM_OBJECT_TYPE_PLAYER_SPAWNER &&
				type != ENUM_OBJECT_TYPE_ENEMY_SPAWNER &&
				type != ENUM_OBJECT_TYPE_ELEMENT_SPRAYER &&
				type != ENUM_OBJECT_TYPE_EXPLOSIVE_TRAP &&
				type != ENUM_OBJECT_TYPE_STAGE_EXIT &&
				type != ENUM_OBJECT_TYPE_TELEPORT_DEVICE;
	}
}

public class StageMapMarker
{
	public int markerIdentifier;
	public string markerName;
	public int markerClass;
	public JsonVector2 markerPosition;

	public StageMapMarker()
	{
		// Only the low 31 bits of Ticks are kept, so the identifier is never negative. Two markers
		// made within the same tick get the same identifier.
		markerIdentifier = (int)(DateTime.Now.Ticks & int.MaxValue);
		markerName = "NewObject";
		markerClass = StageMapObjectConfigs.ENUM_OBJECT_TYPE_PLAYER_SPAWNER;
		markerPosition = new JsonVector2(0f, 0f);
	}

	/// <summary>
	/// Copies into an existing instance instead of returning a new one. markerIdentifier is not
	/// copied, so the target keeps its own identifier.
	/// </summary>
	public void DeepClone(StageMapMarker other)
	{
		// The suffix is added on every copy, so "Gate" becomes "Gate_Copy" and copying that again
		// gives "Gate_Copy_Copy".
		other.markerName = markerName + "_Copy";
		other.markerClass = markerClass;

		// Coordinates are copied field by field into other's own markerPosition rather than
		// assigning the position object.
		other.markerPosition.x = markerPosition.x;
		other.markerPosition.y = markerPosition.y;
	}
}

public class FeatureData
{
	public string dataKey;
	public int dataType;
	public string dataContent;

	/// <summary>
	/// Only the key is set, so dataType stays 0 and dataContent stays null until assigned.
	/// </summary>
	public FeatureData(string key)
	{
		dataKey = key;
	}

	/// <summary>
	/// Null or empty input gives (0, 0). Otherwise the text must be "x,y", and any parts after the
	/// second are ignored. For example, "1.5,-2" gives (1.5, -2).
	/// </summary>
	public static UnityEngine.Vector2 Tuple2ToVector2(string data)
	{
		if (!string.IsNullOrEmpty(data))
		{
			// Text with no comma leaves one element, so reading dataList[1] throws
			// IndexOutOfRangeException. Non-numeric parts make float.Parse throw FormatException.
			string[] dataList = data.Split(',');
			// The decimal separator is always "." (the invariant culture), whatever the machine's
			// locale, as the split on "," needs.
			float x = float.Parse(dataList[0], CultureInfo.InvariantCulture);
			float y = float.Parse(dataList[1], CultureInfo.InvariantCulture);
			return new UnityEngine.Vector2(x, y);
		}

		return UnityEngine.Vector2.zero;
	}
}

public class StageMapIntro
{
	/// <summary>
	/// Holds the identifiers, title, type and file name of one map.
	/// </summary>
	public string introIdentifier;
	public int mapIdentifier;
	public string mapTitle; // 地图名称
	public string mapType;
	public string mapFileName;
}

public class MapEventIntro
{
	/// <summary>
	/// Links an event name to the file name and type of its script.
	/// </summary>
	public string eventName;
	public string scriptFileName;
	public string scriptType;
}
