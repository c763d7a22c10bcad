using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A part of the level the player can neither tap nor send an operator to: the ground plan (x, z)
/// of the collider on the same object.
/// </summary>
public class CUnclickableArea : MonoBehaviour
{
	private static List<CUnclickableArea> s_Areas = new List<CUnclickableArea>();

	public static void ResetStaticVars()
	{
		s_Areas.Clear();
	}

	void OnEnable()
	{
		s_Areas.Add(this);
	}

	void OnDisable()
	{
		s_Areas.Remove(this);
	}

	//-------------------------------------------------------------------------------------//
	public static bool IsInArea(Vector3 pos)
	{
		foreach (CUnclickableArea area in s_Areas)
		{
			Bounds bounds = area.GetComponent<Collider>().bounds;
			if (pos.x >= bounds.min.x && pos.x <= bounds.max.x
				&& pos.z >= bounds.min.z && pos.z <= bounds.max.z)
			{
				return true;
			}
		}

		return false;
	}
}
