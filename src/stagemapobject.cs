/*
 * Holds one map object's name, class, layer, image, scale, position and a string-keyed set of
 * feature entries. Both constructors set the same defaults and differ only in where the identifier
 * comes from. DeepClone copies contents into another, already constructed object.
 */
using UnityEngine;
using System.Collections.Generic;

public class StageMapObject {
	public	int		objectIdentifier;
	public	string	objectName;
	public	JsonVector2	objectScale;
	public	JsonVector2	objectPosition;
	public	int		objectClass;
	public	int		objectLayer;
	public	string	objectImage;

	public	Dictionary<string, FeatureData>	featureData;
	
	
	public StageMapObject ()	{
		// The identifier comes from the low 31 bits of the current clock ticks, so it is never
		// negative.
		objectIdentifier	= (int)( System.DateTime.Now.Ticks & int.MaxValue ) ;
		objectName		= "NewObject";
		objectClass		= 0;
		objectLayer		= 0;
		objectImage		= string.Empty;

		featureData	= new Dictionary<string, FeatureData>();
		
		objectScale		= new JsonVector2 ( 1f, 1f );
		objectPosition	= new JsonVector2 ( 0f, 0f );
	}
	/// <summary>
	/// Takes the identifier as given, with no range check, so unlike the clock-based one it may be
	/// negative.
	/// </summary>
	public StageMapObject ( int id )	{
		objectIdentifier	= id;
		objectName		= "NewObject";
		objectClass		= 0;
		objectLayer		= 0;
		objectImage		= string.Empty;
		
		featureData	= new Dictionary<string, FeatureData>();
		objectScale		= new JsonVector2 ( 1f, 1f );
		objectPosition	= new JsonVector2 ( 0f, 0f );
	}

	/// <summary>
	/// Writes into an existing object rather than returning a new one; the target keeps its own
	/// identifier, and the name gains a suffix, so "Door" becomes "Door_Copy".
	/// </summary>
	public	void	DeepClone ( StageMapObject other )	{
		other.objectName	= objectName + "_Copy";
		other.objectClass	= objectClass;
		other.objectLayer	= objectLayer;
		other.objectImage	= objectImage;


		// Each entry gets a fresh FeatureData, so the two objects share no feature instances; keys
		// already in the target but absent here stay in place.
		foreach ( string key in featureData.Keys )	{
			FeatureData obj	= featureData[key];
			other.featureData[key] = new FeatureData ( key );
			other.featureData[key].dataKey	= obj.dataKey;
			other.featureData[key].dataType	= obj.dataType;
			other.featureData[key].dataContent	= obj.dataContent;
		}

		// Copies components into the target's existing vectors, which both constructors create,
		// instead of sharing vector instances.
		other.objectScale.x	= objectScale.x;
		other.objectScale.y	= objectScale.y;
		other.objectPosition.x	= objectPosition.x;
		other.objectPosition.y	= objectPosition.y;
	}
}
