/*
 * Holds the level-generation settings edited in the Inspector and forwards editor commands through
 * Action delegates, so the edit scene can subscribe its handlers and have them run when a trigger
 * method is called. Each trigger method only invokes its matching delegate, passing its arguments
 * on unchanged.
 */
using System;
using UnityEngine;


public class EditLevelConditions : MonoBehaviour {

	[HideInInspector] public int levelIndex;
	/// <summary>
	/// Set by the edit scene to the number of levels in the package it last loaded.
	/// </summary>
	[HideInInspector] public int levelLength;

	public bool isCustom = false;
	public bool isFake = false;
	[HideInInspector] public bool isDouble = false;
	public bool isRotate = false;

	[HideInInspector] public string prevPackageName;
	public string packageName;
	[HideInInspector] public string packageTextName;
	public string portingPackage;
	public string porting;
	/// <summary>
	/// When a fake level is loaded for drawing, the edit scene overwrites this with the level's row
	/// count minus blockCount, and overwrites blockCount and isFake as well.
	/// </summary>
	public int fakeCount = 1;
	public int levelCount = 1;

	/// <summary>
	/// These size ranges reach only the board generator; the random generator receives just the
	/// tile range, blockCount, fakeCount and overlapBlockCount.
	/// </summary>
	[HideInInspector][SerializeField] public int widthMin = 5;
	[HideInInspector][SerializeField] public int widthMax = 5;
	[HideInInspector][SerializeField] public int heightMin = 5;
	[HideInInspector][SerializeField] public int heightMax = 5;
	[HideInInspector][SerializeField] public int minBlockTile = 4;
	[HideInInspector][SerializeField] public int maxBlockTile = 6;
	[HideInInspector][SerializeField] public int blockCount = 6;
	[HideInInspector][SerializeField] public int overlapBlockCount = 999;

	/// <summary>
	/// Handlers in the edit scene read most of these int arguments as one-based level numbers and
	/// subtract one, while the plain generator handler uses its argument as a zero-based position
	/// in the reloaded package.
	/// </summary>
	public Action<int> OnLevelLoad;
	public Action<int> OnDeleteLevel;
	public Action<int, int> OnChangeLevel;


	public Action<int> OnGeneratorLevel;
	public Action<int> OnAddGeneratorLevel;
	public Action<int> OnUpdateLevel;
	public Action<int> OnRandomGeneratorLevel;
	public Action<int> OnRandomAddGeneratorLevel;
	public Action<int> OnRandomUpdateLevel;
	public Action<int> OnLoadLevelDraw;
	public Action OnLoadRandomDraw;
	public Action<int> OnShuppleIndex;
	public Action OnOverlapCheck;
	public Action OnBackUp;
	public Action OnSortNumber;
	public Action OnTwoOverlapPackage;
	public Action OnPackageOverlapBlockCheck;
	public Action OnPorting;

	public void LoadLevel(int index)
	{
		// The null check skips the call when nothing is subscribed, since invoking a null Action
		// throws a NullReferenceException; every trigger method below follows this pattern.
		if (OnLevelLoad != null)
			OnLevelLoad (index);
	}

	public void ChangeLevel(int index,int index2)
	{
		if (OnChangeLevel != null)
			OnChangeLevel (index,index2);
	}

	public void DeleteLevel(int index)
	{
		if (OnDeleteLevel != null)
			OnDeleteLevel (index);
	}

	public void ShuppleIndex(int index)
	{
		if (OnShuppleIndex != null)
			OnShuppleIndex (index);
	}

	public void GeneratorLevel(int index)
	{
		if (OnGeneratorLevel != null)
			OnGeneratorLevel (index);
	}

	public void AddGeneratorLevel(int index)
	{
		if (OnAddGeneratorLevel != null)
			OnAddGeneratorLevel (index);
	}

	public void UpdateLevel(int index)
	{
		if (OnUpdateLevel != null)
			OnUpdateLevel (index);
	}

	public void RandomGeneratorLevel(int index)
	{
		if (OnRandomGeneratorLevel != null)
			OnRandomGeneratorLevel (index);
	}

	public void RandomAddGeneratorLevel(int index)
	{
		if (OnRandomAddGeneratorLevel != null)
			OnRandomAddGeneratorLevel (index);
	}

	public void RandomUpdateLevel(int index)
	{
		if (OnRandomUpdateLevel != null)
			OnRandomUpdateLevel (index);
	}

	public void LoadLevelDraw(int index)
	{
		if (OnLoadLevelDraw != null)
			OnLoadLevelDraw (index);
	}

	public void LoadRandomDraw()
	{
		if (OnLoadRandomDraw != null)
			OnLoadRandomDraw ();
	}

	public void OverlapCheck()
	{
		if (OnOverlapCheck != null)
			OnOverlapCheck ();
	}

	public void SortNumber()
	{
		if (OnSortNumber != null)
			OnSortNumber ();
	}

	public void TwoOverlapPackage()
	{
		if (OnTwoOverlapPackage != null)
			OnTwoOverlapPackage ();
	}

	public void PackageOverlapBlockCheck()
	{
		if (OnPackageOverlapBlockCheck != null)
			OnPackageOverlapBlockCheck ();
	}

	public void Porting()
	{
		if (OnPorting != null)
			OnPorting ();
	}
}
