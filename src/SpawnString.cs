/*
 * Maps spawn kinds to pool prefab names and spawns or despawns pooled objects through
 * PathologicalGames pools. Rows and long-tile sound spots come from the tile pool, other kinds
 * from the object pool; every despawn overload goes to the object pool.
 */
using UnityEngine;
using System.Collections.Generic;

public static class SpawnString 
{
	/// <summary>
	/// Keyed by the enum's int value; a kind missing here makes Get log a message and return an
	/// empty name.
	/// </summary>
	private static Dictionary<int,string> dicSpawnStringType = new Dictionary<int, string>{
		{(int)SpawnStringType.Row, "TileRow"},
		{(int)SpawnStringType.FaceEff, "face_eff"},
		{(int)SpawnStringType.SoundSpot, "sound_spot"},
		{(int)SpawnStringType.LongTileSoundSpot, "BonusTile_eff"}
	};

	private static string Get(SpawnStringType spawnStringType)
	{
		if(!dicSpawnStringType.ContainsKey((int)spawnStringType))
		{
			Debug.Log("not set string type");
			return string.Empty;
		}
		else
		{
			return dicSpawnStringType[(int)spawnStringType];
		}
		 
	}

	public static GameObject Spawn(SpawnStringType spawnStringType)
	
	{
		if( spawnStringType == SpawnStringType.Row || spawnStringType == SpawnStringType.LongTileSoundSpot )
		{
			return PathologicalGames.PoolManager.TilePool.Spawn (Get (spawnStringType)).gameObject;
		}
		else
		{
			return PathologicalGames.PoolManager.ObjectPool.Spawn (Get (spawnStringType)).gameObject;
		}
	}

	public static void Despawn(Transform instance)
	{
		PathologicalGames.PoolManager.ObjectPool.Despawn (instance);
	}

	/// <summary>
	/// GameObject overloads forward their transform to the matching Transform overloads.
	/// </summary>
	public static void Despawn(GameObject instance)
	{
		Despawn (instance.transform);
	}

	public static void Despawn(Transform instance, float delay)
	{
		PathologicalGames.PoolManager.ObjectPool.Despawn (instance, delay);
	}
	
	public static void Despawn(GameObject instance, float delay)
	{
		Despawn (instance.transform, delay);
	}
	
}
