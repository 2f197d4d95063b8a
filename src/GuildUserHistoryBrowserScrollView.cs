/*
 * Declares the OSA parameter set for history lists, adding the two row heights that the history
 * scroll view switches between.
 */
using System;
using Com.TheFallenGames.OSA.Core;
using Com.TheFallenGames.OSA.Core.Data.Animations;
using Com.TheFallenGames.OSA.Util.Animations;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

[Serializable]
public class CustomParams : Com.TheFallenGames.OSA.CustomParams.BaseParamsWithPrefab
	{
		public float normalSize;
		public float expandSize;
	}
